/*
 * Builds dental arch curves from per-tooth feature points and keeps optional sphere markers in
 * step with the curve. ResolveArchString parses a comma-separated arch string into a map from
 * tooth number to point type, plus a curve degree. ArchCurveWithFeaturePoint then looks up each
 * tooth, picks the requested point, optionally maps it back into the tooth's local frame, flattens
 * all points to one Z and builds the curve. For real-time curves, DrawStepPoint adds small sphere
 * meshes at the unflattened points, and the overridden viewport and Visible members carry those
 * meshes along with the curve.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cymeTo.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace cyleLio.Model.Curves
{
    public class ArchCurve : CurveBase
    {
        //Low Char color
        private static readonly System.Drawing.Color LowCharColor = System.Drawing.Color.Black;

        /// <summary>
        /// Used both for the real-time sphere markers and, through the four-argument factory, as
        /// the color of real-time curves.
        /// </summary>
        private static readonly System.Drawing.Color RealTimeColor = System.Drawing.Color.FromArgb(255, 0, 230, 255);

        /// <summary>
        /// Sphere meshes marking the control points of real-time curves. Stays null for original
        /// curves, since only DrawStepPoint creates it, on the first sphere it adds.
        /// </summary>
        private List<Mesh> StepData { get; set; }

        /// <summary>
        /// Hides the base property, so the mesh propagation below runs only when Visible is set
        /// through an ArchCurve-typed reference.
        /// </summary>
        public new bool Visible
        {
            get => base.Visible;
            set
            {
                // Returning on an unchanged value avoids touching every step mesh again.
                if (base.Visible == value)
                    return;
                base.Visible = value;
                if (StepData == null || StepData.Count <= 0)
                    return;
                StepData.ForEach(item => item.Visible = base.Visible);
            }
        }


        public ArchCurve(CurveTypes curveType, int degree, IList<Point3D> ctrlPoints) : base(curveType, degree, ctrlPoints)
        {
            // Reassigns DentalType because the base constructor's SetDentalType maps only the
            // original arch types and leaves real-time ones as Anterior. Any non-arch curve type
            // is rejected here.
            if (curveType == CurveTypes.OriginalArchCurveUpper || curveType == CurveTypes.RealTimeArchCurveUpper)
            {
                DentalType = DentalType.Maxillary;
            }
            else if (CurveType == CurveTypes.OriginalArchCurveLower || curveType == CurveTypes.RealTimeArchCurveLower)
            {
                DentalType = DentalType.Mandibulary;
            }
            else
            {
                throw new Exception();
            }
        }
        public override void AddIntoViewportLayout(ViewportLayout viewportLayout)
        {
            base.AddIntoViewportLayout(viewportLayout);
            if (StepData == null) return;
            if (StepData.Count <= 0) return;
            // Spheres are added after the curve and take the curve's visibility, so a hidden curve
            // does not show its markers.
            viewportLayout.Entities.AddRange(StepData);
            StepData.ForEach(item => item.Visible = Visible);
        }
        public override void RemoveFromViewportLayout(ViewportLayout viewportLayout)
        {
            base.RemoveFromViewportLayout(viewportLayout);
            if (StepData == null) return;
            if (StepData.Count <= 0) return;
            foreach (var mesh in StepData)
            {
                viewportLayout.Entities.Remove(mesh);
            }
        }
        /// <summary>
        /// Parses entries such as "P3,T11.1,T21.2". An entry containing P sets degree from the text
        /// after its first character (3). Any other entry is split at its first dot, the first
        /// character of the tooth part is dropped, and the digits after the dot become the point
        /// type, so "T11.1" gives "11"→(FeaturePointType)1. A repeated tooth keeps its last point
        /// type, and degree stays 0 if no P entry appears.
        /// </summary>
        public static Dictionary<string, FeaturePointType> ResolveArchString(string archString, out int degree)
        {
            var toothRelations = archString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, FeaturePointType> result = new Dictionary<string, FeaturePointType>();
            degree = 0;
            foreach (var relation in toothRelations)
            {
                if (relation.Contains("P"))
                {
                    degree = relation.Substring(1, relation.Length - 1).ToInt32();
                }
                else
                {
                    var toothString = relation.Substring(0, relation.IndexOf("."));
                    var pointString = relation.Substring(relation.IndexOf("."));
                    var toothNumString = toothString.Substring(1);
                    var pointType = (FeaturePointType)pointString.Substring(1).ToInt32();
                    result[toothNumString] = pointType;
                }
            }
            return result;
        }

        /// <summary>
        /// Control points follow the enumeration order of dataDic, and each key must match exactly
        /// one tooth number in toothList. Tooth numbers up to 16 count as upper, and mixing upper
        /// and lower teeth throws.
        /// </summary>
        public static ArchCurve ArchCurveWithFeaturePoint(Dictionary<string, FeaturePointType> dataDic, IList<ToothBaseBlockReference> toothList, int degree, Color archColor, bool isOriginal = false)
        {
            List<Point3D> ctrlPoints = new List<Point3D>();
            List<Point3D> sphereCtrlPoins = new List<Point3D>();
            bool? isUpper = null;
            CurveTypes curveType;
            foreach (KeyValuePair<string, FeaturePointType> kvp in dataDic)
            {
                ToothBaseBlockReference tooth = toothList.SingleOrDefault(x => x.Num.ToInt32() == kvp.Key.ToInt32());
                int toothNum = tooth.Num.ToInt32();
                // The first tooth fixes the jaw, and every later tooth must agree with it.
                if (isUpper == null)
                {
                    isUpper = toothNum <= 16;
                }
                else
                {
                    if (isUpper != toothNum <= 16)
                    {
                        throw new Exception("上下牙列需要单独处理");
                    }
                }

                Point3D point = null;
                // Each supported point type reads the matching property of the tooth; any other
                // type throws.
                switch (kvp.Value)
                {
                    case FeaturePointType.FacialAxisPoint:
                        point = tooth.FacialAxisPoint.DeepClone();
                        break;
                    case FeaturePointType.MesialPoint:
                        point = tooth.MesialPoint.DeepClone();
                        break;
                    case FeaturePointType.DistalPoint:
                        point = tooth.DistalPoint.DeepClone();
                        break;
                    case FeaturePointType.CutEdgeCenterPoint:
                        point = tooth.CutEdgeCenterPoint.DeepClone();
                        break;
                    case FeaturePointType.GingivaEdgeCenterPoint:
                        point = tooth.GingivaEdgeCenterPoint.DeepClone();
                        break;
                    case FeaturePointType.RootResistanceCenterPoint:
                        point = tooth.RootResistanceCenter.DeepClone();
                        break;
                    case FeaturePointType.MolarMesialCuspPoint:
                        point = tooth.MalorMesialCuspPoint.DeepClone();
                        break;
                    case FeaturePointType.MolarDistalCuspPoint:
                        point = tooth.MalorDistalCuspPoint.DeepClone();
                        break;
                    default:
                        throw new Exception("点类型不对");
                }

                if (point == null)
                {
                    throw new Exception("没有特征点" + tooth.Num);
                }
                if (isOriginal)
                {
                    //如果是原始数据则需要将点位移动到坐标系原点跟原始牙齿的Mesh重叠位置
                    Transformation inverseTransForm = new Transformation(tooth.Transformation.MatrixAsVectorByRow, true);
                    Transformation identityTransFrom = new Identity();
                    inverseTransForm.Invert();
                    var transformation = inverseTransForm * identityTransFrom;
                    point.TransformBy(transformation);
                }

                ctrlPoints.Add(point);
                // A separate copy is kept before flattening, so the sphere markers stay at the
                // feature points' own heights.
                sphereCtrlPoins.Add(new Point3D(point.X, point.Y, point.Z));

            }
            curveType = isUpper == true
                ? isOriginal ? CurveTypes.OriginalArchCurveUpper : CurveTypes.RealTimeArchCurveUpper
                : isOriginal ? CurveTypes.OriginalArchCurveLower : CurveTypes.RealTimeArchCurveLower;

            // The flattening height starts at 0. Upper curves take the lowest Z and lower curves
            // the highest, with 0 also competing. For upper Zs 2, -1 and -3 the result is -3; for
            // upper Zs 2 and 5 it stays 0.
            double minZ = 0;
            foreach (var ctrlPoint in ctrlPoints)
            {
                if (curveType == CurveTypes.OriginalArchCurveUpper || curveType == CurveTypes.RealTimeArchCurveUpper)
                {
                    if (ctrlPoint.Z < minZ)
                    {
                        minZ = ctrlPoint.Z;
                        continue;
                    }
                }
                if (curveType == CurveTypes.OriginalArchCurveLower || curveType == CurveTypes.RealTimeArchCurveLower)
                {
                    if (ctrlPoint.Z > minZ)
                    {
                        minZ = ctrlPoint.Z;
                    }
                }
            }
            // All control points now share one Z, so the curve lies in a horizontal plane.
            foreach (var ctrlPoint in ctrlPoints)
            {
                ctrlPoint.Z = minZ;
            }
            ArchCurve archCurvePolyline = new ArchCurve(curveType, degree, ctrlPoints)
            {
                Color = archColor
            };
            // Only real-time curve types get sphere markers; for original ones DrawStepPoint adds
            // nothing.
            archCurvePolyline.DrawStepPoint(curveType, sphereCtrlPoins);
            return archCurvePolyline;

        }

        private void DrawStepPoint(CurveTypes curveType, List<Point3D> ctrlPoints)
        {
            if (curveType == CurveTypes.RealTimeArchCurveLower || curveType == CurveTypes.RealTimeArchCurveUpper)
            {
                foreach (var ctrlPoint in ctrlPoints)
                {
                    // Sphere of radius 0.3 is built at the origin, then translated by the vector
                    // from the origin to the point.
                    Mesh item = Mesh.CreateSphere(0.3, 10, 50);
                    item.TransformBy(new Translation(new Vector3D(Point3D.Origin, ctrlPoint)));
                    item.ColorMethod = colorMethodType.byEntity;
                    item.Color = RealTimeColor; StepData = StepData ?? new List<Mesh>();
                    StepData.Add(item);
                }
            }
        }

        /// <summary>
        /// The color passed on is replaced right after: original curves become black, and real-time
        /// ones take RealTimeColor.
        /// </summary>
        public static ArchCurve ArchCurveWithFeaturePoint(Dictionary<string, FeaturePointType> dataDic, IList<ToothBaseBlockReference> toothList, int degree, bool isOringial)
        {
            var archCurvePolyline = ArchCurveWithFeaturePoint(dataDic, toothList, degree, Color.White, isOringial);
            archCurvePolyline.Color = isOringial ? LowCharColor : RealTimeColor;
            return archCurvePolyline;
        }

        /// <summary>
        /// Entry point from text: parses the arch string, then builds the curve with the degree
        /// that string carried.
        /// </summary>
        public static ArchCurve ArchCurveWithArchString(string archString, IList<ToothBaseBlockReference> toothList, bool isOringial)
        {
            int degree = 0;
            var dataDic = ResolveArchString(archString, out degree);
            return ArchCurveWithFeaturePoint(dataDic, toothList, degree, isOringial);
        }
    }
}
