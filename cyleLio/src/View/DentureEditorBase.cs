/*
 * Editable form of the denture viewer base: it adds IDentureEditor and reports IsEditable as true,
 * leaving the layout members abstract.
 */
using System.Windows;
using System.Windows.Controls;
using cyleLio.ViewModel;
using cyleLio.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// 义齿编辑界面的基类。
    /// </summary>
    public abstract class DentureEditorBase : DentureViewerBase, IDentureEditor
    {
        /// <inheritdoc />
        public override bool IsEditable
        {
            get
            {
                return true;
            }
        }
    }
}
