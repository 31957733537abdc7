/*
 * Wraps another ToothBase held in Ref so that this object reads and writes the wrapped tooth's
 * number, movement amounts, side and landmark geometry instead of copies of them. Each same-named
 * property here hides the inherited one without overriding it, so it forwards to Ref only when
 * reached through a ToothBaseRef-typed variable; through a ToothBase variable the base's own
 * values are used. Every forwarding accessor dereferences Ref, so Ref must be set before any of
 * them is touched. TransformBy moves the shared landmark objects in place and then raises change
 * notifications.
 */
using System;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Core.Model;

namespace cyleLio.Model
{
    /// <summary>
    /// 牙齿模型引用
    /// </summary>
    [Serializable]
    public class ToothBaseRef : ToothBase
    {
        /// <summary>
        /// 引用
        /// </summary>
        public ToothBase Ref { get; set; }
        /// <summary>
        /// 牙齿编号
        /// </summary>
        public string Num { get => Ref.Num; set => Ref.Num = value; }
        /// <summary>
        /// 伸长移动量
        /// </summary>
        public double IntrusionExtrusion { get => Ref.IntrusionExtrusion; set => Ref.IntrusionExtrusion = value; }
        /// <summary>
        /// 颊舌移动量
        /// </summary>
        public double TranslationBuccalLingual { get => Ref.TranslationBuccalLingual; set => Ref.TranslationBuccalLingual = value; }
        /// <summary>
        /// 近远中移动量
        /// </summary>
        public double TranslationMesialDistal { get => Ref.TranslationMesialDistal; set => Ref.TranslationMesialDistal = value; }
        /// <summary>
        /// 近远中旋转量
        /// </summary>
        public double RotationMesialDistal { get => Ref.RotationMesialDistal; set => Ref.RotationMesialDistal = value; }
        /// <summary>
        /// 近中远中倾角量
        /// </summary>
        public double AngulationMesialDistal { get => Ref.AngulationMesialDistal; set => Ref.AngulationMesialDistal = value; }
        /// <summary>
        /// 唇(颊)舌转矩(°):
        /// Crown(+),Root(-)
        /// </summary>
        public double OverturnRootTorqueAngle { get => Ref.OverturnRootTorqueAngle; set => Ref.OverturnRootTorqueAngle = value; }
        /// <summary>
        /// 唇(颊)舌扭转(°):
        /// Labial(+),Lingual(-)
        /// </summary>
        public double OverturnCrownTipAngle { get => Ref.OverturnCrownTipAngle; set => Ref.OverturnCrownTipAngle = value; }
        /// <summary>
        /// 上下牙弓
        /// </summary>
        public DentalUpperLowerKind Location { get => Ref.Location; set => Ref.Location = value; }
        /// <summary>
        /// 左右侧牙弓
        /// </summary>
        public DentalLeftRightKind Side { get => Ref.Side; set => Ref.Side = value; }
        /// <summary>
        /// 牙齿中心(各种计算点)
        /// </summary>
        public Point3D Position { get => Ref.Position; set => Ref.Position = value; }
        /// <summary>
        /// 伸长移动向量
        /// </summary>
        public Vector3D ExtrusionVector { get => Ref.ExtrusionVector; set => Ref.ExtrusionVector = value; }
        /// <summary>
        /// 颊舌移动向量
        /// </summary>
        public Vector3D BuccalVector { get => Ref.BuccalVector; set => Ref.BuccalVector = value; }
        /// <summary>
        /// 近远中移动向量
        /// </summary>
        public Vector3D DistalVector { get => Ref.DistalVector; set => Ref.DistalVector = value; }
        /// <summary>
        /// 近中接触点
        /// </summary>
        public Point3D MesialPoint { get => Ref.MesialPoint; set => Ref.MesialPoint = value; }
        /// <summary>
        /// 远中接触点
        /// </summary>
        public Point3D DistalPoint { get => Ref.DistalPoint; set => Ref.DistalPoint = value; }
        /// <summary>
        /// 颊侧轴点
        /// </summary>
        public Point3D FacialAxisPoint { get => Ref.FacialAxisPoint; set => Ref.FacialAxisPoint = value; }
        /// <summary>
        /// 颊侧咬合点
        /// </summary>
        public Point3D FacialOcclusalPoint { get => Ref.FacialOcclusalPoint; set => Ref.FacialOcclusalPoint = value; }
        /// <summary>
        /// 颊侧龈缘点
        /// </summary>
        public Point3D FacialGingivaPoint { get => Ref.FacialGingivaPoint; set => Ref.FacialGingivaPoint = value; }
        /// <summary>
        /// 中颈平面
        /// </summary>
        public Plane MpccPlane { get => Ref.MpccPlane; set => Ref.MpccPlane = value; }
        /// <summary>
        /// 颊侧轴矢量
        /// </summary>
        public Vector3D FacialAxisVector { get => Ref.FacialAxisVector; set => Ref.FacialAxisVector = value; }
        /// <summary>
        /// 颊侧平面
        /// </summary>
        public Plane FpccPlane { get => Ref.FpccPlane; set => Ref.FpccPlane = value; }
        /// <summary>
        /// 颊侧法线矢量
        /// </summary>
        public Vector3D FacialNormalVector { get => Ref.FacialNormalVector; set => Ref.FacialNormalVector = value; }
        /// <summary>
        /// 切缘中心点
        /// </summary>
        public Point3D CutEdgeCenterPoint { get => Ref.CutEdgeCenterPoint; set => Ref.CutEdgeCenterPoint = value; }
        /// <summary>
        /// 牙根阻力中心
        /// </summary>
        public Point3D RootResistanceCenter { get => Ref.RootResistanceCenter; set => Ref.RootResistanceCenter = value; }
        /// <summary>
        /// 磨牙远中颊尖点
        /// </summary>
        public Point3D MolarDistalCuspPoint { get => Ref.MolarDistalCuspPoint; set => Ref.MolarDistalCuspPoint = value; }
        /// <summary>
        /// 磨牙近中颊尖点
        /// </summary>
        public Point3D MolarMesialCuspPoint { get => Ref.MolarMesialCuspPoint; set => Ref.MolarMesialCuspPoint = value; }

        /// <summary>
        /// Applies one transformation to this tooth and its landmarks. Because the getters return
        /// Ref's objects and nothing is assigned back, the transform changes the wrapped tooth's
        /// geometry itself, and anything else holding those objects sees the move. Calling it twice
        /// moves the landmarks twice. For example, a translation by (0, 0, 1) shifts Position,
        /// MesialPoint and the other set points of Ref up by one unit.
        /// </summary>
        public override void TransformBy(Transformation transform)
        {
            // The base implementation runs first, before any landmark is moved here.
            base.TransformBy(transform);

            // Centroid and GingivaEdgeCenterPoint are not redeclared in this class, so they are
            // this instance's inherited members, not Ref's.
            if (Centroid != null)
            {
                Centroid.TransformBy(transform);
            }
            // Each landmark is optional, and a null one is skipped so that a partly measured tooth
            // can still be transformed. Position, like the members after it, goes through a
            // forwarding getter, so a null Ref throws here.
            if (Position != null)
            {
                Position.TransformBy(transform);
            }
            if (ExtrusionVector != null)
            {
                ExtrusionVector.TransformBy(transform);
            }
            if (BuccalVector != null)
            {
                BuccalVector.TransformBy(transform);
            }
            if (DistalVector != null)
            {
                DistalVector.TransformBy(transform);
            }
            if (FacialAxisPoint != null)
            {
                FacialAxisPoint.TransformBy(transform);
            }
            if (MesialPoint != null)
            {
                MesialPoint.TransformBy(transform);
            }
            if (DistalPoint != null)
            {
                DistalPoint.TransformBy(transform);
            }
            if (CutEdgeCenterPoint != null)
            {
                CutEdgeCenterPoint.TransformBy(transform);
            }
            if (GingivaEdgeCenterPoint != null)
            {
                GingivaEdgeCenterPoint.TransformBy(transform);
            }
            if (MolarDistalCuspPoint != null)
            {
                MolarDistalCuspPoint.TransformBy(transform);
            }
            if (MolarMesialCuspPoint != null)
            {
                MolarMesialCuspPoint.TransformBy(transform);
            }
            if (RootResistanceCenter != null)
            {
                RootResistanceCenter.TransformBy(transform);
            }
            if (FacialOcclusalPoint != null)
            {
                FacialOcclusalPoint.TransformBy(transform);
            }
            if (FacialGingivaPoint != null)
            {
                FacialGingivaPoint.TransformBy(transform);
            }
            // Planes are moved with the same transform as the points, which keeps MpccPlane and
            // FpccPlane lined up with the contact and axis points after the move.
            if (MpccPlane != null)
            {
                MpccPlane.TransformBy(transform);
            }
            if (FacialAxisVector != null)
            {
                FacialAxisVector.TransformBy(transform);
            }
            if (FpccPlane != null)
            {
                FpccPlane.TransformBy(transform);
            }
            if (FacialNormalVector != null)
            {
                FacialNormalVector.TransformBy(transform);
            }

            // Observers are notified once, after every landmark has moved, so a handler never sees
            // half-transformed geometry. The names go through nameof on this class's members, and
            // the list is fixed by hand: a landmark added to the steps above also needs its name
            // here before listeners hear about its change.
            OnPropertyChanged(nameof(Centroid), nameof(Position), nameof(ExtrusionVector), nameof(BuccalVector),
                nameof(DistalVector), nameof(MesialPoint), nameof(DistalPoint), nameof(FacialAxisPoint),
                nameof(CutEdgeCenterPoint), nameof(GingivaEdgeCenterPoint), nameof(MolarDistalCuspPoint), nameof(MolarMesialCuspPoint),
                nameof(FacialOcclusalPoint), nameof(FacialGingivaPoint), nameof(MpccPlane), nameof(FacialAxisVector),
                nameof(FpccPlane), nameof(FacialNormalVector));
        }
    }
}
