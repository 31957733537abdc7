/*
 * Declares a nested struct grouping a tooth id, its transformation, a manipulator mode, and old
 * and new values.
 */
using devDept.Geometry;
using cyleLio.Common;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 义齿编辑界面
    /// </summary>
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region 嵌套类型

        /// <summary>
        /// A struct, so assignment copies all fields.
        /// </summary>
        public struct TransObj
        {
            public string ToothId;
            public Transformation Trans;
            public ToothManipulatorType ManipulatingMode;
            public double OldValue;
            public double NewValue;
        }

        #endregion
    }
}
