/*
 * Defines an attachment that counters a tooth's mesial or distal rotation, and works out whether,
 * at what size and with what placement it fits a canine or premolar. The sign of the tooth's
 * TraverseAngle drives the choices: AttachedConditionsJudgment needs a turn of at least 5 degrees,
 * GetMesialDistalType calls positive angles mesial, and GetAutoFittingTransformation picks the
 * mesial or distal fitting from that sign. GetTypeFormat separates canines (format A) from other
 * teeth (format B). Format A fitting builds a frame from the tooth mesh tilted 30 degrees, while
 * format B hands the work to UnformAttachmentMethod.
 */
using System;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Model.Attachments.Traditional.Linear;
using cymeTo.MethodAlgorithm;
using cymeTo.MeshAlgorithm;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Color = System.Drawing.Color;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;


namespace cyleLio.Model.Attachments.Optimization
{
    //次旋转附件类
    public class MesialDistalRotationAttachmentBlockReference:OptimizedAttachmentBlockRef
    {
        /// <summary>
        /// Placed with the given transformation under the block name, on the tooth with the tooth's number as TargetNum.
        /// </summary>
        public MesialDistalRotationAttachmentBlockReference(Transformation t, string blockName, ToothBlockReference tooth) : base(t, blockName, tooth.Num)
        {
        }


        /// <summary>
        /// Direction stored for this instance through MesialDistalType; the constructor does not
        /// set it, so it stays Mesial (the enum's first value) until assigned.
        /// </summary>
        private OptimiziedMesialDistalType _mesialDistalType;
        /// <summary>
        /// Static, so every instance shares one format; TypeFormat and TargetToothTypes read it
        /// rather than the format of any particular tooth.
        /// </summary>
        private static AttachmentTypeFormat _typeFormat;  //附件转配方式
        private AttachmentSizeType _currentSizeType;
        /// <summary>
        /// Tooth groups are tested with bitwise AND below, so a tooth matches a group when it
        /// shares any flag with it; group A is canines only.
        /// </summary>
        private static ToothType _typeA = ToothType.Canine;
        /// <summary>
        /// Group B combines both premolar flags, so either premolar matches.
        /// </summary>
        private static ToothType _typeB = ToothType.FirstPremolar | ToothType.SecondPremolar;
        private List<AttachmentSizeType> _sizeMode ;

        public OptimiziedMesialDistalType MesialDistalType
        {
            get => _mesialDistalType;
            set => _mesialDistalType = value;
        }

        public AttachmentTypeFormat TypeFormat => _typeFormat;

        /// <summary>
        /// Setting the size raises a change notification so bound views refresh.
        /// </summary>
        public override AttachmentSizeType CurrentSizeType
        {
            get => _currentSizeType;
            set
            {
                _currentSizeType = value;
                OnPropertyChanged("CurrentSizeType");
            }
        }
        public override List<AttachmentSizeType> SizeMode => _sizeMode;

        /// <summary>
        /// Returns the canine group under format A; any other format, including the default, yields
        /// the premolar group.
        /// </summary>
        public override ToothType TargetToothTypes
        {
            get
            {
                if (TypeFormat == AttachmentTypeFormat.FormatA)
                    return _typeA;
                return _typeB;
            }
        }

        /// <summary>
        /// Passes only when the tooth has turned at least 5 degrees. For example, a TraverseAngle
        /// of 0.1 rad gives 0.1/π = 0.0318310 after rounding to seven places, times 180 = 5.73
        /// degrees, which passes; 0.08 rad gives about 4.58 degrees and fails.
        /// </summary>
        public override bool AttachedConditionsJudgment(ToothBlockReference tooth)
        {
            double angle;
            // A null tooth throws rather than returning false.
            if (tooth!=null)
                angle = Math.Round(tooth.TraverseAngle /Math.PI ,7) *180;
            else
                throw new ArgumentNullException();
            if (Math.Abs(angle) < 5) return false;
            // Rejects the tooth when the mesial or distal direction from GetMesialDistalType does
            // not agree with the sign of the angle in degrees.
            if ((GetMesialDistalType(tooth) == OptimiziedMesialDistalType.Mesial) != angle >0) return false;
            return true;
        }

        /// <summary>
        /// 吸附条件判断器：
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        public override bool IsAttachableChecker(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("IsAttachableChecker 的tooth参数为空");

            #region  不允许放置附件的情形

            // Only canines and first or second premolars may take this attachment.
            if ((tooth.Type & _typeA) == 0 && (tooth.Type & _typeB) == 0)  // 非A、B类牙 不允许此附件
                return false;

            if (tooth.AttachmentSet.Count > 0)    //判断一个同级别的附件是否已经存在于tooth中。
            {
                // One attachment of any standard, optimized (this class included) or cutout kind
                // already on the tooth blocks another, so each tooth carries at most one of them.
                if( tooth.AttachmentSet.Count(item => item is StandardAttachmentBlockRef ||item is OptimizedAttachmentBlockRef ||item is CutoutBlockReference)>0)
                return false;  //一个同类型附件已存在于tooth中
            }

            #endregion

            return true;
        }


        /// <summary>
        /// 获取附件尺寸
        /// </summary>
        /// <param name="targetTooth"></param>
        /// <returns></returns>
        public override AttachmentSizeType GetAttachmentSizeType(ToothBlockReference targetTooth)
        {
            Axis axis;

            // Measures the tooth in its own frame, built from its position and its buccal, distal
            // and extrusion axes.
            if(targetTooth!=null)
                axis = new Axis(targetTooth.Position, targetTooth.BuccalVectorAxisX, targetTooth.DistalVectorAxisY, targetTooth.ExtrusionVectorAxisZ);
            else
                throw new ArgumentNullException("GetAttachmentSizeType的tooth参数为空");
            // A length of 8 or less gets the 3 mm size; anything longer gets 4 mm.
            if (AttachmentBaseBlockRef.GetTeethLength(targetTooth.EntityRefed, axis) <= 8)
                return AttachmentSizeType.ThreeMillimeter;
            return AttachmentSizeType.FourMillimeter;
        }

        public static OptimiziedMesialDistalType GetMesialDistalType(ToothBlockReference tooth)
        {
            if (tooth == null)
                throw new ArgumentNullException("GetMesialDistalType的tooth参数为空");
            // An angle of exactly zero counts as distal, matching the default branch in
            // GetAutoFittingTransformation.
            return tooth.TraverseAngle > 0 ? OptimiziedMesialDistalType.Mesial : OptimiziedMesialDistalType.Distal;

        }

        /// <summary>
        /// 根据牙齿类型获取附件适配方式
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        public static AttachmentTypeFormat GetTypeFormat(ToothBlockReference tooth)
        {
            if (tooth==null )
                throw new ArgumentNullException("GetTypeFormat的tooth参数为空");
            switch (tooth.Type)
            {
                // Any tooth carrying the canine flag is format A; every other tooth, including
                // types this attachment does not target, falls through to format B.
                case var a when (a & MesialDistalRotationAttachmentBlockReference._typeA) != 0: return AttachmentTypeFormat.FormatA;
                default: return AttachmentTypeFormat.FormatB;
            }
        }

        /// <summary>
        /// Fits an attachment whose frame is the world origin and axes.
        /// </summary>
        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth) //适配矩阵生成
        {
            //先生成不带轴的适配矩阵
            return GetAutoFittingTransformation(tooth, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY,
                Vector3D.AxisZ);
        }

        public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth, Point3D attachmentOriginalPoint, Vector3D attachmentAxisX, Vector3D attachmentAxisY, Vector3D attachmentAxisZ)
        {
            // 生成定向移动轴
            var directionMoveAxis = new Axis(attachmentOriginalPoint, attachmentAxisX, attachmentAxisY, attachmentAxisZ);
            Transformation myTransformation = null;
          
            // The choice between the type A and type B fitting depends on this tooth's own format.
            var typeFormat = GetTypeFormat(tooth);
            // Positive angles use the mesial fittings; zero and negative use the distal ones. A
            // null tooth has already thrown in GetTypeFormat before this switch.
            switch (tooth.TraverseAngle)
            {
                case var x when x > 0:
                    myTransformation = typeFormat == AttachmentTypeFormat.FormatA ? FitOptimizedMesialRotationAccessoryTypeA(tooth, directionMoveAxis) : FitOptimizedMesialRotationAccessoryTypeB(tooth, directionMoveAxis);
                    break;
                default:
                    myTransformation = typeFormat == AttachmentTypeFormat.FormatA ? FitOptimizedDistalRotationAccessoryTypeA(tooth, directionMoveAxis) : FitOptimizedDistalRotationAccessoryTypeB(tooth, directionMoveAxis);
                    break;
            }

            if (myTransformation == null)
                throw new Exception("myTransformation null");
            return myTransformation;
        }


        /// <summary>
        /// Places the format A attachment for a distal turn. It aims a ray 30 degrees toward distal
        /// off the facial direction to find a surface point, then builds a frame there from the
        /// tooth's buccal and extrusion axes. A viewport, when given, also draws the construction
        /// planes.
        /// </summary>
        public static Transformation FitOptimizedDistalRotationAccessoryTypeA(ToothBlockReference tooth,
                                Axis accessoryAxis, ViewportLayout eyeshot = null)
        {
            try
            {
                ComputableMesh sufaceMesh = new ComputableMesh((devDept.Eyeshot.Entities.Mesh)tooth.EntityRefed);ComputableMesh computableMesh = sufaceMesh;

                #region 再找30°倾斜特征的z向量
                Point3D point3Ds;   
                Point3D point = new Point3D(0, 0, 0);
                // Averages every mesh vertex to get the centroid that the projection uses.
                foreach (Point3D vertex in computableMesh.Vertices)
                    point += vertex;
                point /= computableMesh.Vertices.Length;  //网格顶点中心

                //以颊面和远中各作为第一方向和第二方向，偏30°
                //作为附件在定位齿位的模板平面，找与该平面处于垂直状态的顶点，可能存在误差
                Vector3D distal2Facial = new Vector3D(tooth.Position, tooth.FacialAxisPoint);
                distal2Facial.Normalize();
                Vector3D distal2Mesial = new Vector3D(tooth.Position, tooth.MesialPoint);
                distal2Mesial.Normalize();
                // Negated so the vector points distally; this sign is the only difference in the
                // ray from the mesial fitting.
                distal2Mesial *= -1;
                // Adding tan 30° ≈ 0.577 of the distal direction tilts the facial direction by 30
                // degrees when the two are perpendicular. For example, facial (1,0,0) and distal
                // (0,-1,0) give (1,-0.577,0), normalized to (0.866,-0.5,0).
                Vector3D zAxis = distal2Facial + Math.Tan(Math.PI/6) * distal2Mesial;
                zAxis.Normalize();

                // Flips the buccal axis when needed so it points to the same side as the facial
                // point.
                Vector3D buccalSide = Vector3D.Dot(tooth.BuccalVectorAxisX, distal2Facial) > 0 ? tooth.BuccalVectorAxisX : -1 * tooth.BuccalVectorAxisX;
                Vector3D xAxis = tooth.ExtrusionVectorAxisZ;

                // Failing to find a surface point along the tilted direction aborts the fitting
                // with an exception.
                if (!ProjectPointToMeshVertex(tooth.Position, computableMesh, point,
                     zAxis, out point3Ds))
                {
                    throw new Exception("特征化定位失败");
                }
                #endregion

                #region 获取附件空间矩阵，附件第一方向，第二方向 第三方向 全部是垂直的
                Axis posAccessotyAxis;

                var axisX = buccalSide;
                var axisY = xAxis;
                // The cross product of extrusion and buccal gives the third direction,
                // perpendicular to both, so the frame is right-handed with extrusion as its Z.
                var axisZ = Vector3D.Cross(axisY, axisX);
                // The vectors are passed as X, Y, Z in the order buccal, cross product, extrusion,
                // so the variable names axisY and axisZ are swapped in their roles here.
                posAccessotyAxis = new Axis(point3Ds, axisX, axisZ, axisY);

                #endregion

                // Debug display only; it does not change the returned transformation.
                if (eyeshot != null)
                {
                    Color planeColor = Color.FromArgb(170, Color.ForestGreen);
                    Plane plane1;           
                    // The plane's normal is perpendicular to the extrusion axis and to the line
                    // from the tooth position to the found point, so the plane contains both.
                    plane1 = new Plane(tooth.Position, Vector3D.Cross(new Vector3D(tooth.Position, point3Ds), tooth.ExtrusionVectorAxisZ));//tooth 位置点建立平面
                    ShowPlane(plane1, eyeshot, planeColor, 5);
                    ShowPlane(new Plane(tooth.Position, tooth.ExtrusionVectorAxisZ), eyeshot, planeColor, 5);
                }

                // Maps the supplied attachment frame onto the frame built at the surface point.
                return Axis.AxisTransformation(accessoryAxis, posAccessotyAxis);
            }

            catch (Exception)
            {
                // Exceptions reach the caller unchanged.
                throw;
            }
        }


        public static Transformation FitOptimizedDistalRotationAccessoryTypeB(ToothBlockReference tooth,
                            Axis accessoryAxis)
        {
            // This ignores the direction, so the distal and mesial format B fittings give the same
            // result.
            return UnformAttachmentMethod(tooth, accessoryAxis); //返回不带轴的附件矩阵
        }

        /// <summary>
        /// Mirrors the distal format A fitting, except that the ray tilts toward mesial and the
        /// second debug plane uses the distal axis as its normal.
        /// </summary>
        public static Transformation FitOptimizedMesialRotationAccessoryTypeA(ToothBlockReference tooth,
                                Axis accessoryAxis, ViewportLayout eyeshot = null)
        {
            try
            {
                ComputableMesh sufaceMesh = new ComputableMesh((devDept.Eyeshot.Entities.Mesh)tooth.EntityRefed);
                ComputableMesh computableMesh = sufaceMesh;

                #region  再找30°倾斜特征的z向量

                Point3D point3Ds;
                Point3D point = new Point3D(0, 0, 0);
                foreach (Point3D vertex in computableMesh.Vertices)
                    point += vertex;
                point /= computableMesh.Vertices.Length;  //网格顶点中心

                //以颊面和近中各作为第一方向和第二方向，偏30°
                //作为附件在定位齿位的模板平面，找与该平面处于垂直状态的顶点，可能存在误差
                Vector3D distal2Facial = new Vector3D(tooth.Position, tooth.FacialAxisPoint);
                distal2Facial.Normalize();
                Vector3D distal2Mesial = new Vector3D(tooth.Position, tooth.MesialPoint);
                // Not negated, so the 30 degree tilt leans toward the mesial point.
                distal2Mesial.Normalize();

                Vector3D zAxis = distal2Facial + Math.Tan(Math.PI/6) * distal2Mesial;
                zAxis.Normalize();

                Vector3D buccalSide = Vector3D.Dot(tooth.BuccalVectorAxisX, distal2Facial) > 0 ? tooth.BuccalVectorAxisX : -1 * tooth.BuccalVectorAxisX;

                if (!ProjectPointToMeshVertex(tooth.Position, computableMesh, point,
                    zAxis, out point3Ds))
                {
                    throw new Exception("特征化定位失败");
                }

                #endregion

                #region 获取附件空间矩阵

                Axis posAccessotyAxis;

                var axisX = buccalSide;
                var axisY = tooth.ExtrusionVectorAxisZ;
                var axisZ = Vector3D.Cross(axisY, axisX);
                // Same frame as in the distal fitting: X buccal, Y the cross product, Z extrusion.
                posAccessotyAxis = new Axis(point3Ds, axisX, axisZ, axisY);
                #endregion

                if (eyeshot != null)
                {
                    Color planeColor = Color.FromArgb(170, Color.ForestGreen);
                    Plane plane1;
                    plane1 = new Plane(tooth.Position, Vector3D.Cross(new Vector3D(tooth.Position, point3Ds), tooth.ExtrusionVectorAxisZ));
                    ShowPlane(plane1, eyeshot, planeColor, 5);
                    // The plane normal to the distal axis is drawn here, where the distal fitting
                    // draws the occlusal plane.
                    ShowPlane(new Plane(tooth.Position, tooth.DistalVectorAxisY), eyeshot, planeColor, 5);
                }

                return Axis.AxisTransformation(accessoryAxis, posAccessotyAxis);
            }

            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// typeB在两种轴线转换中是一样的 不为0有无轴算法相同
        /// </summary>
        /// <param name="tooth"></param>
        /// <param name="accessoryAxis"></param>
        /// <returns></returns>
        public static Transformation FitOptimizedMesialRotationAccessoryTypeB(ToothBlockReference tooth,
                    Axis accessoryAxis)
        {
            // Same result as FitOptimizedDistalRotationAccessoryTypeB for the same tooth and axis.
            return UnformAttachmentMethod(tooth, accessoryAxis);
        }

        /// <summary>
        /// 近远中旋转类型
        /// </summary>
        public enum OptimiziedMesialDistalType
        {
            /// <summary>
            /// Mesial corresponds to a positive TraverseAngle and Distal to zero or negative, as
            /// set by GetMesialDistalType.
            /// </summary>
            Mesial,
            Distal,

        }



    }
}
