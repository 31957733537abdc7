using System;
using devDept.Geometry;
using cyleLio.Core.Model;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;

namespace cyleLio.ViewModel
{
    /// <summary>
    ///     牙齿视图 ViewModel
    /// </summary>
    public partial class DentureViewerViewModel : ViewModelBase
    {


    }

    /// <summary>
    ///     步骤切换事件参数
    /// </summary>
    public class StepChangedEventArgs : EventArgs
    {
        #region 公共属性

        /// <summary>
        ///     老步骤，为 null 表示没有老步骤
        /// </summary>
        public StepBase OldStep { get; set; }

        /// <summary>
        ///     新步骤
        /// </summary>
        public StepBase NewStep { get; set; }
        #endregion

        #region 构造方法

        /// <summary>
        ///     构造方法
        /// </summary>
        /// <param name="oldStep">老步骤</param>
        /// <param name="newStep">新步骤</param>
        public StepChangedEventArgs(StepBase oldStep, StepBase newStep)
        {
            // Both steps are stored as given, with no null check. A null old step marks the first
            // step shown.
            OldStep = oldStep;
            NewStep = newStep;
        }
        #endregion

    }

    /// <summary>
    /// 牙齿坐标系
    /// </summary>
    public class TeethAxis
    {
        #region 方法
        /// <summary>
        /// 构造方法，四个坐标值赋值
        /// </summary>
        public TeethAxis(Point3D p, Vector3D x, Vector3D y, Vector3D z)
        {
            // The origin is stored as given. Only the three direction vectors are normalised.
            OriginalPoint = p;
            // Each axis is normalised before it is stored, so the frame holds unit-length
            // directions only when built through this constructor. The public setters store
            // whatever vector they are given without normalising it. Nothing here checks that the
            // three axes are perpendicular to each other.
            x.Normalize();
            AxisX = x;
            y.Normalize();
            AxisY = y;
            z.Normalize();
            AxisZ = z;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 牙齿的描述的原始点
        /// </summary>
        public Point3D OriginalPoint { get; set; }

        /// <summary>
        /// 牙齿 x 值坐标轴
        /// </summary>
        public Vector3D AxisX { get; set; }

        /// <summary>
        /// 牙齿 y 值坐标轴
        /// </summary>
        public Vector3D AxisY { get; set; }

        /// <summary>
        /// 牙齿 z 值坐标轴
        /// </summary>
        public Vector3D AxisZ { get; set; }
        #endregion

    }
}
