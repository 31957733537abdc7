/*
 * Decides whether a tooth needs this attachment and whether one may be added, then computes where
 * to put it on the tooth mesh. A tooth needs it when its crown tip angle or its mesial delta
 * reaches 3 in magnitude. The attachment may be added when the tooth type matches the target
 * flags, the tooth is not a lower incisor, and the tooth carries no standard, optimized or cutout
 * attachment yet. GetAutoFittingTransformation builds the tooth frame and sends the tooth to the
 * incisor, canine or premolar fitting method. Each fitting method picks two start points around
 * the projected FA point, and ComputeMovementTransformationMatrix projects each one onto the tooth
 * surface and builds a frame there. The second placement is dropped when the moved accessory comes
 * within 1 unit of the tooth boundary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using cymeTo.MeshAlgorithm;
using cymeTo.MethodAlgorithm;
using cyleLio.Common;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Model.Attachments.Traditional.Linear;
using System.Runtime.CompilerServices;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;
namespace cyleLio.Model.Attachments.Optimization
{
    /// <summary>
    /// 表示角度矫治根控附件块引用
    /// </summary>
    public class AngulationRootControlAttachmentBlockReference : OptimizedAttachmentBlockRef
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth number as TargetNum.
        /// </summary>
        public AngulationRootControlAttachmentBlockReference(Transformation t, string blockName, string num) : base(t, blockName, num)
        {
        }

        /// <summary>
        /// Backing list of allowed size types; SizeMode returns it and the CurrentSizeType setter
        /// accepts only values found in it.
        /// </summary>
        List<AttachmentSizeType> sizeMode;
        /// <summary>
        /// Bit flags tested with a bitwise AND in IsAttachableChecker; a tooth passes when its Type
        /// shares at least one bit with this value.
        /// </summary>
        ToothType targetToothTypes;
        /// <summary>
        /// Changed only through the CurrentSizeType setter, which checks it against SizeMode and
        /// raises a change notification.
        /// </summary>
        AttachmentSizeType currentSizeType;

        /// <summary>
        /// Returns the field's list reference itself, so callers see and share the same instance
        /// that the setter checks against.
        /// </summary>
        public override List<AttachmentSizeType> SizeMode
        { [MethodImpl(MethodImplOptions.NoInlining)] get { return sizeMode; } }

        /// <summary>
        /// 获取或者设置角度矫治根控附件目标使用牙齿类型
        /// </summary>
        public override ToothType TargetToothTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return targetToothTypes; }
        }
        /// <summary>
        /// 获取或者设置配件的规格类型
        /// </summary>
        public override AttachmentSizeType CurrentSizeType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return currentSizeType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning the current value returns at once, so no notification fires and the
                // SizeMode check is skipped for that value.
                if (currentSizeType == value) return;
                // A value outside SizeMode throws a plain Exception before the assignment, so the
                // field and listeners stay unchanged.
                if (!SizeMode.Contains(value))
                    throw new Exception("输入的规格类型错误");
                currentSizeType = value;
                // Raised only after the field has been updated, so handlers reading
                // CurrentSizeType see the new value.
                OnPropertyChanged("CurrentSizeType");
            }
        }
        /// <summary>
        /// 附件所依附的牙齿判定
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AttachedConditionsJudgment(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("tooth");
            // CrownTipAngle is turned from radians into degrees before the comparison; MesialDelta
            // is compared as it is. Both limits are inclusive at 3 and use absolute values. For
            // example, 0.06 rad is about 3.44° and qualifies, and a MesialDelta of -3.5 qualifies
            // on its own.
            return (Math.Abs(tooth.CrownTipAngle / Math.PI * 180) >= 3 || Math.Abs(tooth.MesialDelta) >= 3);
        }
        /// <summary>
        /// 在指定的牙齿上，判断附件是否可以添加
        /// </summary>
        /// <param name="tooth">牙齿块引用</param>
        /// <returns>true表示可附加，false表示不可以附加</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsAttachableChecker(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("tooth");

            // No shared bit between the target flags and the tooth type rejects the tooth before
            // any other test.
            if ((this.TargetToothTypes & tooth.Type) == 0)
                return false;
            // Lower central and lateral incisors are refused even when their type bits match the
            // target flags.
            if (tooth.Location == DentalUpperLowerKind.Lower)
            {
                if (tooth.Type == ToothType.CentralIncisor)
                    return false;
                if (tooth.Type == ToothType.LiteralIncisor)
                    return false;
            }
            // Any existing standard, optimized or cutout attachment blocks a new one. That
            // includes another instance of this class, because it derives from
            // OptimizedAttachmentBlockRef. Attachments of other kinds do not block.
            if (tooth.AttachmentSet.Where(item => item is StandardAttachmentBlockRef || item is OptimizedAttachmentBlockRef || item is CutoutBlockReference).Count() > 0)
                return false;
            return true;
        }
        /// <summary>
        /// 自动吸附点计算
        /// </summary>
        /// <param name="tooth">牙齿块引用</param>
        /// <param name="attachmentMesh">附件本体网格（注意，该网格必须是将几何原点移动至网格中心，同时坐标轴朝向与牙齿保持一致</param>
        /// <returns>自动吸附变换</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] GetAutoFittingTransformation(ToothBlockReference tooth, Mesh attachmentMesh)
        {
            // Uses the world origin and unit axes as the accessory frame, so the mesh must already
            // be centred and aligned with the tooth axes.
            return GetAutoFittingTransformation(tooth, attachmentMesh, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
        }
        /// <summary>
        /// 自动吸附点计算
        /// </summary>
        /// <param name="tooth">牙齿块引用</param>
        /// <param name="attachmentMesh">附件本体网格（注意，该网格必须是将几何原点移动至网格中心，同时坐标轴朝向与牙齿保持一致</param>
        /// <param name="localOriginal">(主要用于固定片）附件几何原点，该点相对于其子对象的局部坐标</param>
        /// <param name="localAxisX">(主要用于固定片）附件X坐标轴，相对于其子对象的局部坐标</param>
        /// <param name="localAxisY">(主要用于固定片）附件Y坐标轴，相对于其子对象的局部坐标</param>
        /// <param name="localAxisZ">(主要用于固定片）附件Z坐标轴，相对于其子对象的局部坐标</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] GetAutoFittingTransformation(ToothBlockReference tooth, Mesh attachmentMesh, Point3D localOriginal, Vector3D localAxisX, Vector3D localAxisY, Vector3D localAxisZ)
        {
            #region 参数
            Transformation[] m;
            Axis toothAxis;
            // Only the mesh is checked here; tooth is dereferenced directly on the following
            // lines.
            if (attachmentMesh == null)
                throw new Exception("辅助网格attachmentMesh为空！");
            // This frame is the source frame that ComputeMovementTransformationMatrix maps onto
            // the frame built on the tooth surface.
            Axis attachmentAxis = new Axis(localOriginal, localAxisX, localAxisY, localAxisZ);
            bool isListToFarMid;
            bool isMoveToNearMid;
            #endregion
            #region 围绕当前附件本体槽口布尔曲面的中点（过程中发现是槽口矫治器底面的中点）进行旋转，以及贴合上牙体
            // The fitting methods receive these flags as (!list, move, list, !move), so either the
            // first or the third flag is always true and the all-false null return is never
            // reached from here. The fitting branch test (first OR second) is false only when
            // TraverseAngle > 0 and MesialDelta <= 0. For example, 2 and -1 give (false, false,
            // true, true) and take the else branch, while 2 and 1 take the first branch.
            isListToFarMid = tooth.TraverseAngle > 0 ? true : false;
            isMoveToNearMid = tooth.MesialDelta > 0;
            // Tooth frame: the origin is the tooth position, X comes from BuccalVectorAxisX, Y
            // from DistalVectorAxisY and Z from ExtrusionVectorAxisZ; the fitting methods use its
            // Origin, AxisX, AxisY and AxisZ.
            toothAxis = new Axis(tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ);
            // Only incisors, canines and premolars are handled; any other type throws, even if
            // IsAttachableChecker accepted it.
            switch (tooth.Type)
            {
                case ToothType.CentralIncisor: //中切牙
                case ToothType.LiteralIncisor: //侧切牙
                    // EntityRefed is passed as the tooth mesh that is both projected onto and
                    // measured for distance.
                    m = FitOptimizedLateroversionRootControlAccessoryOnIncisor(tooth.EntityRefed, toothAxis, attachmentMesh, attachmentAxis, tooth.FacialAxisPoint, tooth.MesialPoint, !isListToFarMid,
                        isMoveToNearMid, isListToFarMid, !isMoveToNearMid);
                    break;
                case ToothType.Canine: //犬齿
                    m = FitOptimizedLateroversionRootControlAccessoryOnCuspid(tooth.EntityRefed, toothAxis, attachmentMesh, attachmentAxis, tooth.FacialAxisPoint, tooth.MesialPoint, !isListToFarMid,
                        isMoveToNearMid, isListToFarMid, !isMoveToNearMid);
                    break;
                case ToothType.FirstPremolar: //第一前磨牙
                case ToothType.SecondPremolar: //第二前磨牙
                    m = FitOptimizedLateroversionRootControlAccessoryOnPremolar(tooth.EntityRefed, toothAxis, attachmentMesh, attachmentAxis, tooth.FacialAxisPoint, tooth.MesialPoint, !isListToFarMid,
                        isMoveToNearMid, isListToFarMid, !isMoveToNearMid);
                    break;
                default:
                    throw new ArgumentException("错误的牙类型!");
            }
            #endregion
            // A two-entry array; either entry may be null when projection fails, and the second is
            // also nulled by the clearance test.
            return m;
        }
        /// <summary>
        /// 布置控根辅助片（门牙）
        /// </summary>
        /// <param name="teethMesh">包含牙冠、牙龈组成的网格</param>
        /// <param name="teethAxis">牙体坐标轴</param>
        /// <param name="accessory">附件本体网格（（注意，该网格必须是将几何原点移动至网格中心，同时坐标轴朝向与牙齿保持一致</param>
        /// <param name="accessoryAxis">附件本体坐标轴</param>
        /// <param name="faPoint">面弓架唇舌轴点</param>
        /// <param name="nearMidPoint">牙体近中中点</param>
        /// <param name="isListToFarMid">控根辅助片是否往颌方向移动（接近牙龈端）（目的是为了牙冠更加的舌倾或者唇倾）</param>
        /// <param name="isMoveToNearMid">控根辅助片是否往近中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的近中舌倾）</param>
        /// <param name="isListToNearMid">控根辅助片是否往切方向移动（接近牙冠端）（目的是为了牙冠更加的唇倾或者舌倾）</param>
        /// <param name="isMoveToFarMid">控根辅助片是否往远中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的远中舌倾）</param>
        /// <param name="eyeshot">UI;辅助信息展示</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] FitOptimizedLateroversionRootControlAccessoryOnIncisor(Mesh teethMesh, Axis teethAxis, Mesh accessory, Axis accessoryAxis, Point3D faPoint, Point3D nearMidPoint,
           bool isListToFarMid, bool isMoveToNearMid, bool isListToNearMid, bool isMoveToFarMid, devDept.Eyeshot.ViewportLayout eyeshot = null)
        {
            try
            {
                Transformation[] m;
                // With all four flags false the result is null, not an empty array.
                if (!(isListToFarMid || isMoveToNearMid || isListToNearMid || isMoveToFarMid))
                    return null;
                // Slot 0 holds the placement above the projected FA point (+Z offset) and slot 1
                // the one below it (-Z offset), on opposite mesial/distal sides.
                m = new Transformation[2];
                ComputableMesh tM = new ComputableMesh(teethMesh);
                Point3D nm = Point3D.Origin; //牙体中心点 
                // The vertex average serves as the tooth centre that ProjectPointToMeshVertex
                // receives with each start point.
                foreach (var p in tM.Vertices)
                    nm = nm + p;
                nm = nm / tM.Vertices.Length;
                double toothWidth = AttachmentBaseBlockRef.GetTeethWidth(teethMesh, teethAxis);    //牙体宽度
                double toothLength = AttachmentBaseBlockRef.GetTeethLength(teethMesh, teethAxis);
                // Unit direction from the tooth origin toward the mesial point; start points are
                // shifted along it and it becomes the in-plane rotation direction.
                Vector3D nCMid2ToothCMid = new Vector3D(teethAxis.Origin, nearMidPoint);
                nCMid2ToothCMid.Normalize();
                // Projecting onto the plane through the origin with normal AxisX removes the FA
                // point's X component; the start points are built from this projected point.
                Point3D projectCMidPoint = AttachmentBaseBlockRef.ProjectToPlane(faPoint, new Plane(teethAxis.Origin, teethAxis.AxisX));
                Vector3D n1 = teethAxis.AxisZ;
                n1.Normalize();
                Vector3D faVector = new Vector3D(teethAxis.Origin, faPoint);
                faVector.Normalize();
                Point3D start;
                if (isListToFarMid || isMoveToNearMid)
                {
                    // Incisor offsets are 3/8 of the width sideways, plus 1/5 of the length along
                    // Z for slot 0 and minus 1/6 for slot 1. For width 8 and length 10, slot 0
                    // starts 3 toward mesial and 2 up, and slot 1 starts 3 toward distal and about
                    // 1.67 down.
                    start = projectCMidPoint + nCMid2ToothCMid * 3 * toothWidth / 8 + n1 * toothLength / 5;
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                    start = projectCMidPoint - nCMid2ToothCMid * 3 * toothWidth / 8 - n1 * toothLength / 6;
                    // The rotation direction is negated together with the side offset, so each
                    // placement's in-plane axis points away from the tooth centre line.
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                }
                else
                {
                    // Mirror of the first branch: slot 0 moves to the distal side and slot 1 to
                    // the mesial side, with the same magnitudes.
                    start = projectCMidPoint - nCMid2ToothCMid * 3 * toothWidth / 8 + n1 * toothLength / 5;
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                    start = projectCMidPoint + nCMid2ToothCMid * 3 * toothWidth / 8 - n1 * toothLength / 6;
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                }
                // Only slot 1 is tested. The accessory is cloned so the caller's mesh is not
                // moved, and the placement is discarded when any edge vertex comes within 1 unit
                // of a tooth boundary point.
                if (m[1] != null)
                {
                    Mesh accessoryT = (Mesh)accessory.Clone();
                    accessoryT.TransformBy(m[1]);
                    if (Distance(accessoryT, tM) < 1)
                        m[1] = null;
                }
                // Only draws the two tooth planes through the origin for display; the returned
                // transforms do not depend on it.
                if (eyeshot != null)
                {
                    Plane p1 = new Plane(teethAxis.Origin, teethAxis.AxisX);
                    Plane p2 = new Plane(teethAxis.Origin, teethAxis.AxisY);
                    ShowPlane(p1, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                    ShowPlane(p2, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                }
                return m;
            }
            catch (Exception e)
            {
                // Only rethrows, so any failure in projection or mesh math reaches the caller.
                throw e;
            }
        }

        /// <summary>
        /// 布置控根辅助片（犬齿）
        /// </summary>
        /// <param name="teethMesh">包含牙冠、牙龈组成的网格</param>
        /// <param name="teethAxis">牙体坐标轴</param>
        /// <param name="accessory">附件本体网格（（注意，该网格必须是将几何原点移动至网格中心，同时坐标轴朝向与牙齿保持一致</param>
        /// <param name="accessoryAxis">附件本体坐标轴</param>
        /// <param name="faPoint">面弓架唇舌轴点</param>
        /// <param name="nearMidPoint">牙体近中中点</param>
        /// <param name="isListToFarMid">控根辅助片是否往颌方向移动（接近牙龈端）（目的是为了牙冠更加的舌倾或者唇倾）</param>
        /// <param name="isMoveToNearMid">控根辅助片是否往近中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的近中舌倾）</param>
        /// <param name="isListToNearMid">控根辅助片是否往切方向移动（接近牙冠端）（目的是为了牙冠更加的唇倾或者舌倾）</param>
        /// <param name="isMoveToFarMid">控根辅助片是否往远中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的远中舌倾）</param>
        /// <param name="eyeshot">UI;辅助信息展示</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] FitOptimizedLateroversionRootControlAccessoryOnCuspid(Mesh teethMesh, Axis teethAxis, Mesh accessory, Axis accessoryAxis, Point3D faPoint, Point3D nearMidPoint,
           bool isListToFarMid, bool isMoveToNearMid, bool isListToNearMid, bool isMoveToFarMid, devDept.Eyeshot.ViewportLayout eyeshot = null)
        {
            try
            {
                Transformation[] m;
                // Same guard as the incisor method: all four flags false returns null.
                if (!(isListToFarMid || isMoveToNearMid || isListToNearMid || isMoveToFarMid))
                    return null;
                m = new Transformation[2];
                ComputableMesh tM = new ComputableMesh(teethMesh);
                Point3D nm = Point3D.Origin; //牙体中心点 
                foreach (var p in tM.Vertices)
                    nm = nm + p;
                nm = nm / tM.Vertices.Length;
                double toothWidth = AttachmentBaseBlockRef.GetTeethWidth(teethMesh, teethAxis);    //牙体宽度
                double toothLength = AttachmentBaseBlockRef.GetTeethLength(teethMesh, teethAxis);
                Vector3D nCMid2ToothCMid = new Vector3D(teethAxis.Origin, nearMidPoint);
                nCMid2ToothCMid.Normalize();
                Point3D projectCMidPoint = AttachmentBaseBlockRef.ProjectToPlane(faPoint, new Plane(teethAxis.Origin, teethAxis.AxisX));
                Vector3D n1 = teethAxis.AxisZ;
                n1.Normalize();
                Vector3D faVector = new Vector3D(teethAxis.Origin, faPoint);
                faVector.Normalize();
                Point3D start;
                if (isListToFarMid || isMoveToNearMid)
                {
                    // Canine offsets are narrower than on incisors: 1/3 of the width for slot 0
                    // and 1/4 for slot 1. For width 9 these are 3 and 2.25; the Z offsets of +1/5
                    // and -1/6 of the length are unchanged.
                    start = projectCMidPoint + nCMid2ToothCMid * 1 * toothWidth / 3 + n1 * toothLength / 5;
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                    start = projectCMidPoint - nCMid2ToothCMid * 1 * toothWidth / 4 - n1 * toothLength / 6;
                    // Slot 1 on the canine is tilted by π/12 (15°), so its direction is pulled by
                    // tan(15°) ≈ 0.268 along -AxisZ; slot 0 stays untilted.
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 12);
                }
                else
                {
                    // Mirrored sides for the else branch, keeping the 1/3 and 1/4 widths and the
                    // 15° tilt on slot 1 only.
                    start = projectCMidPoint - nCMid2ToothCMid * 1 * toothWidth / 3 + n1 * toothLength / 5;
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, 0);
                    start = projectCMidPoint + nCMid2ToothCMid * 1 * toothWidth / 4 - n1 * toothLength / 6;
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 12);
                }
                // The same 1-unit clearance test as on incisors; only slot 1 can be dropped here.
                if (m[1] != null)
                {
                    Mesh accessoryT = (Mesh)accessory.Clone();
                    accessoryT.TransformBy(m[1]);
                    if (Distance(accessoryT, tM) < 1)
                        m[1] = null;
                }
                // Display of the two tooth planes only; it has no effect on the returned
                // transforms.
                if (eyeshot != null)
                {
                    Plane p1 = new Plane(teethAxis.Origin, teethAxis.AxisX);
                    Plane p2 = new Plane(teethAxis.Origin, teethAxis.AxisY);
                    ShowPlane(p1, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                    ShowPlane(p2, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                }
                return m;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 布置控根辅助片（前磨牙）
        /// </summary>
        /// <param name="teethMesh">包含牙冠、牙龈组成的网格</param>
        /// <param name="teethAxis">牙体坐标轴</param>
        /// <param name="accessory">附件本体网格（（注意，该网格必须是将几何原点移动至网格中心，同时坐标轴朝向与牙齿保持一致</param>
        /// <param name="accessoryAxis">附件本体坐标轴</param>
        /// <param name="faPoint">面弓架唇舌轴点</param>
        /// <param name="nearMidPoint">牙体近中中点</param>
        /// <param name="isListToFarMid">控根辅助片是否往颌方向移动（接近牙龈端）（目的是为了牙冠更加的舌倾或者唇倾）</param>
        /// <param name="isMoveToNearMid">控根辅助片是否往近中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的近中舌倾）</param>
        /// <param name="isListToNearMid">控根辅助片是否往切方向移动（接近牙冠端）（目的是为了牙冠更加的唇倾或者舌倾）</param>
        /// <param name="isMoveToFarMid">控根辅助片是否往远中面方向移动（移动动力比较靠近近中牙面）（目的是为了缓解牙冠的远中舌倾）</param>
        /// <param name="eyeshot">UI;辅助信息展示</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] FitOptimizedLateroversionRootControlAccessoryOnPremolar(Mesh teethMesh, Axis teethAxis, Mesh accessory, Axis accessoryAxis, Point3D faPoint, Point3D nearMidPoint,
          bool isListToFarMid, bool isMoveToNearMid, bool isListToNearMid, bool isMoveToFarMid, devDept.Eyeshot.ViewportLayout eyeshot = null)
        {
            try
            {
                Transformation[] m;
                // Same guard: all four flags false returns null.
                if (!(isListToFarMid || isMoveToNearMid || isListToNearMid || isMoveToFarMid))
                    return null;
                m = new Transformation[2];
                ComputableMesh tM = new ComputableMesh(teethMesh);
                Point3D nm = Point3D.Origin; //牙体中心点 
                foreach (var p in tM.Vertices)
                    nm = nm + p;
                nm = nm / tM.Vertices.Length;
                double toothWidth = AttachmentBaseBlockRef.GetTeethWidth(teethMesh, teethAxis);    //牙体宽度
                double toothLength = AttachmentBaseBlockRef.GetTeethLength(teethMesh, teethAxis);
                Vector3D nCMid2ToothCMid = new Vector3D(teethAxis.Origin, nearMidPoint);
                nCMid2ToothCMid.Normalize();
                Point3D projectCMidPoint = AttachmentBaseBlockRef.ProjectToPlane(faPoint, new Plane(teethAxis.Origin, teethAxis.AxisX));
                Vector3D n1 = teethAxis.AxisZ;
                n1.Normalize();
                Vector3D faVector = new Vector3D(teethAxis.Origin, faPoint);
                faVector.Normalize();
                Point3D start;
                if (isListToFarMid || isMoveToNearMid)
                {
                    // Premolars use the canine offsets, 1/3 and 1/4 of the width.
                    start = projectCMidPoint + nCMid2ToothCMid * 1 * toothWidth / 3 + n1 * toothLength / 5;
                    // Both premolar slots are tilted by π/6 (30°); tan(30°) ≈ 0.577 of -AxisZ is
                    // added to the direction before it is projected onto the tangent plane.
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 6);
                    start = projectCMidPoint - nCMid2ToothCMid * 1 * toothWidth / 4 - n1 * toothLength / 6;
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 6);
                }
                else
                {
                    // Mirrored sides; both slots keep the 30° tilt.
                    start = projectCMidPoint - nCMid2ToothCMid * 1 * toothWidth / 3 + n1 * toothLength / 5;
                    m[0] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, -1 * nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 6);
                    start = projectCMidPoint + nCMid2ToothCMid * 1 * toothWidth / 4 - n1 * toothLength / 6;
                    m[1] = ComputeMovementTransformationMatrix(start, tM, nm, faVector, nCMid2ToothCMid, teethAxis, accessoryAxis, Math.PI / 6);
                }
                // The same clearance test on slot 1; a placement closer than 1 unit is removed and
                // slot 0 is kept.
                if (m[1] != null)
                {
                    Mesh accessoryT = (Mesh)accessory.Clone();
                    accessoryT.TransformBy(m[1]);
                    if (Distance(accessoryT, tM) < 1)
                        m[1] = null;
                }
                if (eyeshot != null)
                {
                    Plane p1 = new Plane(teethAxis.Origin, teethAxis.AxisX);
                    Plane p2 = new Plane(teethAxis.Origin, teethAxis.AxisY);
                    ShowPlane(p1, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                    ShowPlane(p2, eyeshot, Color.FromArgb(170, Color.ForestGreen), 5);
                }
                return m;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        #region 辅助方法
        /// <summary>
        /// 计算两个附件的最小间距
        /// </summary>
        /// <param name="a">附件a</param>
        /// <param name="b">附件b</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double Distance(object a, object b)
        {
            // Starts at MaxValue, so if either point set is empty that value is returned; it is
            // above 1, and the caller keeps the placement.
            double minValue = double.MaxValue;
            #region 筛选出计算所需的附件的点的集合(数据过滤)
            // b must be a ComputableMesh and a must be a Mesh; the casts throw for any other type.
            // Only b's boundary points are compared.
            List<Point3D> bPoints = ((ComputableMesh)b).GetBoundaryPoints();
            // Used as a set, so vertices shared by several edges are added once; vertices not
            // referenced by any edge are never measured.
            Dictionary<Point3D, int> aPointsDic = new Dictionary<Point3D, int>();
            foreach (var line in ((Mesh)a).Edges)
            {
                if (!aPointsDic.ContainsKey(((Mesh)a).Vertices[line.V1]))
                    aPointsDic.Add(((Mesh)a).Vertices[line.V1], 0);
                if (!aPointsDic.ContainsKey(((Mesh)a).Vertices[line.V2]))
                    aPointsDic.Add(((Mesh)a).Vertices[line.V2], 0);
            }
            #endregion
            #region 计算a，b之间的距离
            // Brute-force comparison of every pair, so the cost grows with the product of the two
            // point counts.
            foreach (Point3D aPoint in aPointsDic.Keys)
            {
                foreach (var bPoint in bPoints)
                {
                    if (aPoint.DistanceTo(bPoint) < minValue)
                        minValue = aPoint.DistanceTo(bPoint);
                    // Returns as soon as the distance drops below 1, because the caller only
                    // compares against 1; the value returned is then not necessarily the true
                    // minimum.
                    if (minValue < 1)
                        return minValue;
                }
            }
            #endregion
            return minValue;
        }
        /// <summary>
        /// 计算运动变换矩阵
        /// </summary>
        /// <param name="v">当前点</param>
        /// <param name="tM">牙体网格</param>
        /// <param name="nmPoint">牙体网格的几何中心点</param>
        /// <param name="assistantAxis">投影方向矢量</param>
        /// <param name="rotationAxis">旋转轴,已经将尺寸限制为了1</param>
        /// <param name="tAxis">牙体坐标系（不是附件的）</param>
        /// <param name="aAxis">附件自己的坐标系</param>
        /// <param name="defaultAngle">初始化旋转角度</param>
        /// <returns>移动变换矩阵</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Transformation ComputeMovementTransformationMatrix(object v, object tM, object nmPoint, object assistantAxis, object rotationAxis, object tAxis, object aAxis, double defaultAngle = 0)
        {
            try
            {
                Vector3D axisX;
                Vector3D axisXInit;
                Plane plane;
                Vector3D axisZ;
                Axis rotationA;
                Transformation movemnet;
                #region 将矢量投影至平面
                Point3D p1;
                // A failed projection returns null, which ends up as a null array entry; a null
                // slot 1 also skips the clearance test.
                if (!ProjectPointToMeshVertex((Point3D)v, (ComputableMesh)tM, (Point3D)nmPoint, (Vector3D)assistantAxis, out p1))
                    return null;
                // The surface normal at the vertex matching p1 becomes the first axis of the
                // target frame, so the accessory's X axis is aligned with the tooth surface
                // normal.
                axisZ = ComputableMesh.PointNormal(ComputableMesh.PointIndex(p1, (ComputableMesh)tM), (ComputableMesh)tM);
                // The angle is compared exactly with 0. A nonzero angle leans the direction by
                // tan(angle) along -AxisZ. For π/6 this subtracts about 0.577 × AxisZ from the
                // unit rotation direction.
                if (defaultAngle == 0)
                    axisXInit = (Vector3D)rotationAxis;
                else
                    axisXInit = (Vector3D)rotationAxis + -1 * ((Axis)tAxis).AxisZ * Math.Tan(defaultAngle);
                // Tangent plane at the surface point; projecting both ends of the direction onto
                // it keeps the second axis perpendicular to the normal.
                plane = new Plane(p1, axisZ);
                Point3D p2 = AttachmentBaseBlockRef.ProjectToPlane(((Axis)tAxis).Origin, plane);
                Point3D p3 = AttachmentBaseBlockRef.ProjectToPlane(((Axis)tAxis).Origin + axisXInit, plane);
                // The difference of the two projected points is the in-plane direction; it is
                // normalized before being used as an axis.
                axisXInit = new Vector3D(p2, p3);
                axisXInit.Normalize();
                // The cross product of the normal and the in-plane direction completes the third
                // axis, perpendicular to both.
                axisX = Vector3D.Cross(axisZ, axisXInit);
                #endregion
                // Target frame: origin at the surface point, X along the normal, Y along the
                // in-plane direction and Z along the cross product.
                rotationA = new Axis(p1, axisZ, axisXInit, axisX);
                // Maps the accessory's own frame onto the surface frame; applying this transform
                // to the accessory mesh moves it into place on the tooth.
                movemnet = Axis.AxisTransformation((Axis)aAxis, rotationA);
                return movemnet;
            }
            catch (Exception e)
            {
                // Only rethrows; casting or projection errors reach the fitting method, which
                // rethrows them again.
                throw e;
            }
        }
        #endregion
    }
}
