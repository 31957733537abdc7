/*
 * Standard bulge attachment that defines which tooth types it may sit on, which four sizes it
 * offers and how it is placed on a tooth. IsAttachableChecker decides placement from the tooth's
 * type flags and the attachments already on it. AutoFittingAttachment gets a surface-aligned frame
 * from GetMatchTransformation and applies it to the block reference. That frame puts the
 * attachment's local X along the tooth surface normal and its Z along the tooth's extrusion axis.
 * Posterior and anterior teeth choose the anchor point differently.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Extensions;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments.Traditional.Linear;
using cymeTo.Core;
using cymeTo.MeshAlgorithm;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;

namespace cyleLio.Model.Attachments.Traditional.Standard
{
    public partial class StandardAttachmentBlockRef : TraditionalAttachmentBr
    {
        /// <summary>
        /// Flag set tested bitwise against a tooth's type; it is fixed in the constructor.
        /// </summary>
        ToothType targetToothTypes;
        public override ToothType TargetToothTypes { get { return targetToothTypes; } }

        public override List<AttachmentSizeType> SizeMode => sizes;
        List<AttachmentSizeType> sizes;

        AttachmentSizeType _CurrentSizeType;
        public override AttachmentSizeType CurrentSizeType 
        {
            get { return _CurrentSizeType; }
            set 
            {
                // The notification fires only when the size actually changes.
                if (_CurrentSizeType != value)
                {
                    _CurrentSizeType = value;
                    this.OnPropertyChanged(nameof(CurrentSizeType));
                }
            }
        }
        public override AttachmentType Type { get { return AttachmentType.StandardBulge; } }

        /// <summary>
        /// 标准附件：任何牙位，2–5 mm 四种尺寸，初始尺寸由调用者给出
        /// </summary>
        public StandardAttachmentBlockRef(Entity entityRefed, AttachmentSizeType size, Transformation t, string blockName) : base(entityRefed, t, blockName)
        {
            targetToothTypes = ToothType.Incisor | ToothType.Canine | ToothType.Molar;
            sizes = new List<AttachmentSizeType>() { AttachmentSizeType.TwoMillimeter, AttachmentSizeType.ThreeMillimeter, AttachmentSizeType.FourMillimeter, AttachmentSizeType.FiveMillimeter };
            _CurrentSizeType = size;
        }

        public override bool IsAttachableChecker(ToothBlockReference tbr)
        {
            // Any shared flag counts. For example, a Canine tooth matches because Canine is one of
            // the three target flags.
            bool isTargetTooth = (TargetToothTypes & tbr.Type) != 0;
            bool hasConflictAttachment = false;
            // Towing hooks may share the tooth with this attachment. Any other attachment already
            // on the tooth blocks placement, and an empty set blocks nothing.
            tbr.AttachmentSet.ForEach(item =>
            {
                if (!(item is TowingHookBlockReference))
                    hasConflictAttachment = true;
            });
            return isTargetTooth && hasConflictAttachment == false;
           
        }

        /// <summary>
        /// 计算附件贴合到牙齿上的变换, 无法计算时返回 null
        /// </summary>
        /// <param name="tooth"></param>
        private Transformation GetMatchTransformation(ToothBlockReference tooth)
        {
            devDept.Geometry.Transformation t = null;

            try
            {
                Point3D teeth_point_P = tooth.FacialAxisPoint;
                Point3D mesial_point = tooth.MesialPoint;
                // Premolars and molars use the rotated-direction search below; every other tooth
                // type uses the nearest-vertex search.
                bool isPosteriorTooth = (tooth.Type & ToothType.FirstPremolar) != 0
                    || (tooth.Type & ToothType.SecondPremolar) != 0
                    || (tooth.Type & ToothType.FirstMolar) != 0
                    || (tooth.Type & ToothType.SecondMolar) != 0;
                // Both landmarks are needed to build the frame, and missing either gives null
                // rather than an exception.
                if (teeth_point_P == null || mesial_point == null)
                {
                    return t;
                }
                ComputableMesh maxilla = new ComputableMesh((Mesh)tooth.EntityRefed);

                double dist = double.MaxValue;
                double maxdot = double.MinValue;
                int index = -1;

                if (isPosteriorTooth)
                {
                    //后牙: 将面部轴方向向近中点方向旋转后, 取方向最接近的顶点作为附件位置
                    Vector3D m = new Vector3D(tooth.Position, mesial_point);
                    Vector3D u = new Vector3D(tooth.Position, teeth_point_P);
                    m.Normalize();
                    u.Normalize();
                    // The rotation axis is u × m. Rotating u about it by the positive angle π/6
                    // turns it 30 degrees toward m, within the plane of the two landmark
                    // directions.
                    var n2 = Vector3D.Cross(u, m);
                    n2.Normalize();
                    var angel = Math.PI / 6;
                    Transformation tran1 = new Transformation();
                    tran1.Rotation(angel, n2, tooth.Position);
                    u.TransformBy(tran1);

                    var attachP = new Point3D();
                    var Vertices = maxilla.Vertices;
                    // Picks the vertex whose direction from the tooth position has the largest dot
                    // product with the rotated direction.
                    for (int j = 0; j < Vertices.Length; j++)
                    {
                        var vertexDir = new Vector3D(tooth.Position, Vertices[j]);
                        vertexDir.Normalize();
                        var dot = Vector3D.Dot(vertexDir, u);
                        if (dot > maxdot)
                        {
                            maxdot = dot;
                            attachP = Vertices[j];
                        }
                    }

                    // Recovers the index of the chosen vertex so its normal can be read. The first
                    // vertex at the minimum distance wins, and an empty vertex array leaves index
                    // at -1.
                    for (int i = 0; i < maxilla.Vertices.Length; i++)
                    {
                        if (attachP.DistanceTo(maxilla.Vertices[i]) < dist)
                        {
                            dist = attachP.DistanceTo(maxilla.Vertices[i]);
                            index = i;
                        }
                    }
                    if (index == -1)
                    {
                        return null;
                    }
                    Vector3D n = ComputableMesh.PointNormal(index, maxilla);
                    Vector3D K = tooth.ExtrusionVectorAxisZ;
                    // The frame has the chosen vertex as origin, the surface normal as X, K × n as
                    // Y and the extrusion axis as Z.
                    Vector3D r = Vector3D.Cross(K, n);
                    Axis xr = Axis.OrthogonalizeAxis(new Axis(attachP, n, r, K));
                    t = new Transformation();
                    // Maps the attachment's local frame onto the tooth surface frame, so the
                    // attachment's local X ends up along the surface normal.
                    t.Rotation(LocalOriginal, LocalAxisX, LocalAxisY, LocalAxisZ, xr.Origin, xr.AxisX, xr.AxisY, xr.AxisZ);
                }
                else
                {
                    //前牙: 直接以距离面部轴点最近的顶点定位
                    for (int i = 0; i < maxilla.Vertices.Length; i++)
                    {
                        if (teeth_point_P.DistanceTo(maxilla.Vertices[i]) < dist)
                        {
                            dist = teeth_point_P.DistanceTo(maxilla.Vertices[i]);
                            index = i;
                        }
                    }
                    // If the nearest vertex is more than 5 units from the facial axis point,
                    // fitting stops with an exception instead of returning null.
                    if (index == -1 || dist > 5)
                    {
                        throw new Exception("Failed to find the tooth surface point for the attachment.");
                    }
                    // Unlike posterior teeth, the origin here is the facial axis point itself, and
                    // the nearest vertex only supplies the normal.
                    var attachP = teeth_point_P;
                    Vector3D n = ComputableMesh.PointNormal(index, maxilla);
                    Vector3D K = tooth.ExtrusionVectorAxisZ;
                    Vector3D i_jqz = Vector3D.Cross(K, n);

                    var localFixed = Axis.OrthogonalizeAxis(new Axis(attachP, n, i_jqz, K));
                    t = new Transformation();
                    t.Rotation(LocalOriginal, LocalAxisX, LocalAxisY, LocalAxisZ, localFixed.Origin, localFixed.AxisX, localFixed.AxisY, localFixed.AxisZ);
                }
            }
            catch (Exception ex)
            {
                //这种犄角旮旯的情况难以模拟，最好的方法就是让用户自己摆放
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // After an optional debugger break, the original exception is rethrown and reaches
                // the caller of AutoFittingAttachment.
                throw;
            }

            return t;

        }

        /// <summary>
        /// 自动拟合附件的位置和方向
        /// 但注意 block 的 name , 需要在外部进行设置, 确保其是正常的
        /// </summary>
        /// <param name="tooth"></param>
        public void AutoFittingAttachment(ToothBlockReference tooth)
        {
            // A null result from the landmark check leaves the attachment where it is.
            var trans = this.GetMatchTransformation(tooth);
            if (trans != null)
                this.TransformBy(trans);
        }

    }
}
