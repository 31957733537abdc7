/*
 * Abstract UserControl base for denture views. Subclasses supply all viewport layouts and the one
 * now shown. IsEditable defaults to false, and editor subclasses override it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using cyleLio.ViewModel;
using cyleLio.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// 基础义齿视图界面基类。
    /// </summary>
    public abstract class DentureViewerBase : UserControl, IDentureViewer
    {
        /// <summary>
        /// 获取所有视角布局的切片集合。
        /// </summary>
        protected abstract IList<DentureControl> AllViewportLayouts { get; }

        /// <summary>
        /// 获取当前界面显示的视角布局切片变量。
        /// </summary>
        protected abstract DentureControl ActiveViewportLayout { get; }

        /// <summary>
        /// 是否可以进行编辑。
        /// </summary>
        public virtual bool IsEditable
        {
            // Read-only by default; DentureEditorBase overrides this to return true.
            get
            {
                return false;
            }
        }
    }
}
