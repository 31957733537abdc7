/*
 * Builds and edits the dental arch curves of the denture editing bar. GetCurvePoints turns tooth
 * landmarks into seven outline points on a base plane, and CreateCurve fits a degree-2 curve to
 * them. CreateArch adds a draggable manipulator for each interior point. Each drag rewrites that
 * point, rebuilds the curve and moves every tooth of the jaw from the previous curve onto the new
 * one. GetPlaneByToothPoint derives that base plane from incisor and molar landmarks through
 * GetPlaneByPoint. The per-jaw point lists and curves must be set before CreateArch reads them,
 * and ClearAll empties the manipulator list that CreateArch fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using cyleLio.Common;
using System.Drawing;
using System.Drawing.Imaging;
using devDept.Geometry;
using System.Windows.Threading;
using Newtonsoft.Json;
using devDept.Eyeshot.Translators;
using System.Diagnostics;
using cyleLio.Model;
using devDept.Eyeshot;
using cyleLio.Manipulation.Arch;
using cyleLio.Manipulation;
using cymeTo.Core;
using devDept.Eyeshot.Entities;
using cyleLio.Core.Model;
using cyleLio.Core.Utilities;
using cymeTo.MethodAlgorithm;
using cymeTo.Algorithm3D.Model;
using devDept.Graphics;
using Helper = cyleLio.Common.Helper;
using Arch = cymeTo.Algorithm3D.Model.Arch;
using ArchBlockReference = cyleLio.Core.Model.ArchBlockReference;
using ArchControlPointManipulator = cyleLio.Manipulation.Arch.ArchControlPointManipulator;

namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar.xaml 的交互逻辑
    /// </summary>
    public partial class DentureEditBar : UserControl
    {
        /// <summary>
        /// Created lazily by CreateArch and emptied by ClearAll, which also passes each manipulator
        /// to _deleteWhenPositionChanged first.
        /// </summary>
        private List<ArchControlPointManipulator> _archControlPointManipulatorList;
        /// <summary>
        /// Outline points of the upper jaw, indexed by manipulator Index; CreateArch uses this same
        /// list instance, so drags write straight into it.
        /// </summary>
        private List<devDept.Geometry.Point3D> _dicNumToPoint_upper; //< num,point >
        private List<devDept.Geometry.Point3D> _dicNumToPoint_lower; //< num,point >
        /// <summary>
        /// Starting curve that CreateArch hands to its drag handlers as the first "previous" curve.
        /// </summary>
        private Curve upperCurve; //上颌曲线
        private Curve lowerCurve; //下颌曲线
        /// <summary>
        /// Matches any character other than a digit, '.' or '-', so a match marks input to reject.
        /// </summary>
        private Regex _regex = new Regex("[^0-9.-]+");

        /// <summary>
        /// 根据牙列点和局部坐标系生成曲线的初始轮廓点
        /// </summary>
        public List<Point3D> GetCurvePoints(List<ToothBlockReference> list, Plane plane)
        {
            // Expects at least two teeth. The result has 7 points: the extended first tooth, four
            // offset middle teeth, the extended last tooth, and the incisor midpoint inserted at
            // index 3.
            List<Point3D> curvePoints = new List<Point3D>();
            // Holds the first two and last two teeth by position; only these are used to
            // extrapolate the two curve ends.
            List<ToothBlockReference> toothPosList = new List<ToothBlockReference>() { list[0], list[1], list[list.Count - 2], list[list.Count - 1] }; //上颌去头尾两颗牙齿 // 按牙齿数量选取目的（获取第一颗牙齿的特征点，用于构造曲线）
            int toothPosCount = toothPosList.Count;
            // Clone is needed because Move transforms the point in place and would otherwise shift
            // the tooth's own landmark.
            Point3D firstPoint = toothPosList[0].EntityRefed.FacialAxisPoint.Clone() as Point3D;
            Vector3D firstDirect = new Vector3D(toothPosList[1].EntityRefed.FacialAxisPoint, toothPosList[0].EntityRefed.FacialAxisPoint);
            // Extends past the first tooth by one full inter-tooth step. With FA points (10,0,0)
            // and (8,0,0), the direction is (2,0,0) and the end point is (12,0,0).
            firstPoint = Move(firstPoint, firstDirect, 1);
            curvePoints.Add(firstPoint);

         
            //开始获取中间曲线
            // The four teeth in the middle of the list (自动获取最中心的四颗牙齿).
            var middleList = list.Skip(Math.Max(0, list.Count / 2 - 2)).Take(4).ToList();
            //然后获取最中间的四颗牙齿，（两同样类型前后牙和两不同类型牙）用于生成弧度的点
            middleList = middleList.OrderBy(x => x.EntityRefed.Num).ToList();
            // With four teeth this picks the same four in Num order. With three teeth (Num-sorted
            // A,B,C) it picks A,B,B,C, so a point repeats.
            middleList = new List<ToothBlockReference> { middleList[0], middleList[1], middleList[middleList.Count - 2], middleList[middleList.Count - 1] };

            foreach (var item in middleList)
            {
                Point3D tempPoint = item.EntityRefed.FacialAxisPoint.Clone() as Point3D;
                // Cloned so that negating and scaling never alter the tooth's stored buccal
                // vector.
                Vector3D tempDirect = item.EntityRefed.BuccalVector.Clone() as Vector3D;
                //上颌 9-16为右侧牙 远中颊，25-32（-.-:排好序号的25-32）为右侧牙的近中颊
                if (Convert.ToInt32(item.EntityRefed.Num) < 9 ||
                    (Convert.ToInt32(item.EntityRefed.Num) > 16 && Convert.ToInt32(item.EntityRefed.Num) < 25))
                {
                    // Numbers below 9 and 17 to 24 get their buccal vector reversed, so both sides
                    // of the arch are offset the same way.
                    tempDirect *= -1;
                }
                // Uses Move's default factor 2, so the point moves twice the buccal vector length.
                tempPoint = Move(tempPoint, tempDirect);
                curvePoints.Add(tempPoint);
            }

            Point3D lastPoint = toothPosList[toothPosCount - 1].EntityRefed.FacialAxisPoint.Clone() as Point3D;
            // Vector from the second-last to the last tooth, mirroring the first end so the curve
            // extends past both ends.
            Vector3D lastDirect = new Vector3D(toothPosList[toothPosCount - 2].EntityRefed.FacialAxisPoint,
                toothPosList[toothPosCount - 1].EntityRefed.FacialAxisPoint);
            lastPoint = Move(lastPoint, lastDirect, 1);
            curvePoints.Add(lastPoint);
            
            // The two central incisors (8 and 9, or 24 and 25).
            var centralTeeth = list.Where(x => Convert.ToInt32(x.EntityRefed.Num) is 8 or 9 or 24 or 25).ToList();
            if (centralTeeth.Count < 2)
            {
                // Falls back to the two teeth around the middle position. For 14 teeth these are
                // indices 6 and 7.
                centralTeeth = new List<ToothBlockReference> { list[list.Count / 2 - 1], list[list.Count / 2] };
            }
            Point3D tempPoint3D = (centralTeeth[0].EntityRefed.FacialAxisPoint + centralTeeth[1].EntityRefed.FacialAxisPoint) / 2;

            Vector3D a = centralTeeth[0].EntityRefed.BuccalVector.Clone() as Vector3D;//8
            Vector3D b = centralTeeth[1].EntityRefed.BuccalVector.Clone() as Vector3D;//9
            // Applies the same sign rule as the middle-teeth loop: 8 and 24 fall in the reversed
            // ranges, 9 and 25 do not.
            if (Convert.ToInt32(centralTeeth[0].EntityRefed.Num) == 8 || Convert.ToInt32(centralTeeth[0].EntityRefed.Num) == 24)//第一颗为8或是24
            {
                a *= -1;
            }
            Vector3D tempVector3D = (a + b) / 2;
            tempPoint3D = Move(tempPoint3D, tempVector3D);
            // Count is 6 here, so the incisor point goes to index 3, between the second and third
            // middle-tooth points.
            curvePoints.Insert(curvePoints.Count / 2, tempPoint3D);
            //去Y坐标（将所有的点都投影到平面上面，否者可能会出现未投影）
            for (int i = 0; i < curvePoints.Count; i++)
            {
                // Projecting and lifting back drops any out-of-plane offset, leaving every point
                // on the plane.
                Point2D tempPoint2D = plane.Project(curvePoints[i]);
                curvePoints[i] = plane.PointAt(tempPoint2D);
            }
            return curvePoints;
        }
        /// <summary>
        /// 根据方向与大小移动某点
        /// </summary>
        /// <param name="point">要移动的点</param>
        /// <param name="direct">移动方向</param>
        /// <param name="lenght">移动长度</param>
        /// <returns></returns>
        private Point3D Move(Point3D point, Vector3D direct, int lenght = 2)
        {
            // Rescales the local copy of the reference only; the caller's vector keeps its length.
            direct *= lenght;

            Transformation trans = new Identity();
            trans.Translation(direct);
            // Mutates the passed instance and returns it, which is why callers pass clones.
            point.TransformBy(trans);
            return point;
        }

        /// <summary>
        /// 根据牙列点生成拓扑关系曲线
        /// </summary>
        public Curve CreateCurve(List<Point3D> points)
        {
            // Colour and weight come from the layer, so the blue and 3f values apply only under
            // other colour methods.
            return new Curve(2, points) { LineWeight = 3f, Color = System.Drawing.Color.Blue, ColorMethod = colorMethodType.byLayer, LineWeightMethod = colorMethodType.byLayer };
        }
        /// <summary>
        /// 清空牙弓与关键点
        /// </summary>
        private void ClearAll()
        {
            if (_archControlPointManipulatorList != null)
            {
                // Each manipulator is handed to the delegate before the list is emptied. A null
                // list means nothing was created and nothing happens.
                _archControlPointManipulatorList.ForEach(x => _deleteWhenPositionChanged?.Invoke(x));
                _archControlPointManipulatorList.Clear();
            }
        }
        private void CreateArch(bool isUpper, Curve curve, List<ToothBlockReference> toothPosList, ViewportLayout layout)
        {
            // The shared field list is taken, not a copy, so index edits below persist for later
            // curve builds.
            List<Point3D> curvePoints = isUpper ? _dicNumToPoint_upper : _dicNumToPoint_lower;
            // This local is captured by every handler made in this call. Any drag updates it for
            // all of them; the field itself is not written here.
            Curve lastCurve = isUpper ? upperCurve : lowerCurve;
            // With 7 outline points, manipulators are made for indices 1 to 5.
            for (int i = 1; i < curvePoints.Count - 1; i++)// 只生成中间点，曲线两端不需要控制点
            {
                //曲线上的控制点
                ArchControlPointManipulator oManipulate = new ArchControlPointManipulator(layout);//控制点
                Point3D oPoint = curvePoints[i];
                double parameter;
                // The normal at the closest curve parameter orients the manipulator perpendicular
                // to the arch.
                curve.ClosestPointTo(oPoint, out parameter);
                Vector3D oVector = curve.NormalAt(parameter);
                // The index passed here becomes oManipulate.Index, which the handler uses to
                // address curvePoints.
                oManipulate.Enable(oPoint, oVector,  i);
                oManipulate.TransformationChanged += (origin_, oldTrans_) =>
                 {//变更后触发
                     //鼠标移动过控制点
                     ///1、标记控制点坐标
                     ///2、依次根据控制点生成牙弓，牙弓上的牙齿一起编辑，并输出牙齿坐标到数据源
                     curvePoints[oManipulate.Index] = oManipulate.Location; //控制点Id 即为牙列中坐标数据在具体位置Id
                     // Local axes are rebuilt from each tooth's current position and vectors on
                     // every change, so earlier drags are taken into account.
                     var localAxes = new LocalAxis[toothPosList.Count];
                     for (int j = 0; j < toothPosList.Count; j++)
                     {
                         var tooth = toothPosList[j].EntityRefed;
                         localAxes[j] = new LocalAxis(tooth.Position, tooth.BuccalVector, tooth.DistalVector, tooth.ExtrusionVector);
                     }
                     // The transforms map the previous curve to the new one and move every tooth
                     // of the arch onto it; the new curve is the base of the next adjustment.
                     Curve newCurve = CreateCurve(curvePoints);
                     // Expects one transformation per tooth in toothPosList order; they are
                     // applied by index below.
                     Transformation[] transArr = ToothManager.Instance.ArchAdjustTeeth(lastCurve, newCurve, localAxes, cutMesh);
                     for (int j = 0; j < toothPosList.Count; j++)
                     {
                         toothPosList[j].TransformBy(transArr[j]);
                     }
                     // Storing the new curve makes the next drag an incremental move from this
                     // shape rather than from the original curve.
                     lastCurve = newCurve;

                     // IPR spacing, the measurement views and the gum (while roots are hidden)
                     // follow the moved teeth before one redraw.
                     DentureEditorVM.IPRSpaceManager.GetAllIPRSpaceValueWithDentalKind(DentureEditorVM.IPRSpaceManager.IPRSiteInfos, isUpper ? Core.DentalUpperLowerKind.Upper : Core.DentalUpperLowerKind.Lower, false);
                     if (DentureEditorVM.archWidthView != null)
                     {
                         // Refreshes when the view exists: true here for arch width, false below
                         // for overjet/overbite.
                         DentureEditorVM.RefreshCalcData(2, true);
                     }
                     if (DentureEditorVM.overjetAndOverbiteView != null)
                     {
                         DentureEditorVM.RefreshCalcData(2, false);
                     }
                     if (!DentureEditorVM.IsToothRootOn)
                     {
                         DentureEditorVM.UpdateGingivaByToothPositionChanged(true);
                     }
                     // One redraw after teeth, measurements and gum are all updated.
                     layout.Invalidate();

                 };
                // Mouse-up has no action; all updates happen in TransformationChanged.
                oManipulate.OnManipulatorMouseUp += () =>
                  {//鼠标放开事件

                  };
                if (_archControlPointManipulatorList == null)
                {
                    _archControlPointManipulatorList = new List<ArchControlPointManipulator>();
                }
                _archControlPointManipulatorList.Add(oManipulate);
            }
        }


        /// <summary>
        /// 清空牙弓和关键点
        /// </summary>
        public void ClearArchAndArchControlPoint()
        {
            // Clears the tooth list first, then removes the control-point manipulators.
            ClearToothList(null);
            ClearAll();
        }

        /// <summary>
        /// 获取牙列底板平面
        /// </summary>
        public Plane GetPlaneByToothPoint(List<ToothBlockReference> toothList)
        {
            // The first choice is the jaw's pairs of tooth numbers. When either pair is incomplete,
            // the positional fallback below is used.
            // C points are the central incisors, M points the first molars of the list's jaw, as
            // in the ToothBase overload below.
            bool isUpper = toothList.Count > 0 && toothList[0].EntityRefed.Location == Core.DentalUpperLowerKind.Upper;
            // Tooth numbers are compared as two-digit strings, so Num must be zero-padded (e.g.
            // "08") to match.
            string c1 = isUpper ? "08" : "24", c2 = isUpper ? "09" : "25";
            string m1 = isUpper ? "03" : "19", m2 = isUpper ? "14" : "30";
            var points_C = toothList.Where(x => x.Num == c1 || x.Num == c2).OrderBy(x => x.Num);//C点
            var points_M = toothList.Where(x => x.Num == m1 || x.Num == m2).OrderBy(x => x.Num);//M点
            // Either landmark pair being incomplete sends the whole plane to the positional
            // fallback.
            if (points_C.Count() < 2 || points_M.Count() < 2)
            {
                // Averages the cut-edge centres of the two middle-position teeth; with 14 teeth
                // these are indices 6 and 7.
                Point3D head_C = (toothList[toothList.Count() / 2 - 1].CutEdgeCenterPoint + toothList[toothList.Count() / 2].CutEdgeCenterPoint) / 2;
                // Uses the first tooth's mesial cusp point, or the mesial/distal midpoint when
                // that point is null.
                Point3D head_M = toothList[0].MalorMesialCuspPoint == null ?
                    (toothList[0].MesialPoint + toothList[0].DistalPoint) / 2
                    : toothList[0].MalorMesialCuspPoint;
                //最后一颗牙齿如果有M、没有M点的处理
                Point3D last_M = toothList[toothList.Count() - 1].MalorMesialCuspPoint == null ?
                    (toothList[toothList.Count() - 1].MesialPoint + toothList[toothList.Count() - 1].DistalPoint) / 2 //获取平面。2点确定直线，3点（1点+直线）确定平面
                    : toothList[toothList.Count() - 1].MalorMesialCuspPoint;
                return GetPlaneByPoint(head_C, head_M, last_M);
            }

            var head = (points_C.First().CutEdgeCenterPoint + points_C.Last().CutEdgeCenterPoint) / 2; ; //（(Cr+Cl）/2）
            // String ordering puts "03" before "14" and "19" before "30", so the two molars keep a
            // fixed order.
            var head_direct = points_M.First().MalorMesialCuspPoint; ;
            var last_direct = points_M.Last().MalorMesialCuspPoint; ;
            return GetPlaneByPoint(head, head_direct, last_direct);
        }

        public Plane GetPlaneByToothPoint(List<ToothBase> toothList, bool isUpper)
        {
            int c1; //C点
            int c2;
            int m1; //M点
            int m2;
            if (isUpper)
            {
                c1 = 8;
                c2 = 9;
                m1 = 3;
                m2 = 14;
            }
            else
            {
                c1 = 24;
                c2 = 25;
                m1 = 19;
                m2 = 30;
            }
            // Unlike the string overload, matches are not sorted here, so landmark order follows
            // toothList order.
            var points_C = toothList.Where(x => Convert.ToInt32(x.Num) == c1 || Convert.ToInt32(x.Num) == c2).ToList();   //C点 8、9
            var points_M = toothList.Where(x => Convert.ToInt32(x.Num) == m1 || Convert.ToInt32(x.Num) == m2).ToList();   //M点 3、14
            Point3D head;
            if (points_C.Count < 2 || points_M.Count < 2)
            {
                // Missing landmarks show a message and return null; there is no positional
                // fallback, so callers must handle null.
                Common.Helper.MessageBox("传入底板与牙交点计算的牙齿信息缺失。");
                return null;
            }

            head = (points_C.First().CutEdgeCenterPoint + points_C.Last().CutEdgeCenterPoint) / 2;
            var last_M = points_M.First().MolarMesialCuspPoint;
            var last2_M = points_M.Last().MolarMesialCuspPoint;
            return GetPlaneByPoint(head, last_M,last2_M);
        }

        /// <summary>
        /// 获取牙列底板平面
        /// </summary>
        private Plane GetPlaneByPoint(Point3D head,  Point3D head_direct,  Point3D last_direct)
        {
            try
            {
                // X axis is the unit vector from the first molar landmark to the second.
                Vector3D head_vector = new Vector3D(head_direct, last_direct);
                head_vector.Normalize();
                Vector3D last_vector = new Vector3D(head, head_direct); //计算YZ面 (只是先计算，后面需要被重新赋值)

                // For a unit X, (X×v)×X equals v minus its X component, giving an in-plane Y
                // perpendicular to X. Example: head (0,10,0), molars (-20,0,0) and (20,0,0) give
                // X=(1,0,0), v=(-20,-10,0) and Y=(0,-10,0), which normalizes to (0,-1,0).
                last_vector = Vector3D.Cross(Vector3D.Cross(head_vector, last_vector), head_vector);//计算XZ平面
                
                last_vector.Normalize();
                // The origin is the incisor point; the plane normal is X×Y, (0,0,-1) in the
                // example above.
                return new Plane(head, head_vector, last_vector);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so any failure reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// 根据首尾点生成牙弓曲线
        /// </summary>
        private Curve GetArchCurveByPoint(Point3D firstPoint, Point3D lastPoint, out Arch tempArch, Plane plane = null)
        {
            try
            {
                // The arch is simulated between the two end points in the plane's local frame.
                tempArch = UtilArch.BuildArchSimulate(firstPoint, lastPoint,
                new LocalAxis(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ), 0.0000000001);
                var tempCurve = UtilArch.GetArchCurve(tempArch, 50d, 0.1, false);
                LocalAxis localAxis = new LocalAxis(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ);
                localAxis.GlobalToLocal(firstPoint);
                localAxis.GlobalToLocal(lastPoint);
                return tempCurve;
            }
            catch (Exception)
            {
                // Any failure, including one from the default null plane, yields a null curve and
                // a null arch.
                tempArch = null;
                return null;
            }
        }

        private ArchBlockReference CreateArchBlockReference(ViewportLayout layout, string blockName, IList<Entity> entities, Arch arch)
        {
            ArchBlockReference result;
            try
            {
                devDept.Eyeshot.Block block = new devDept.Eyeshot.Block();
                block.Entities.AddRange(entities);
                // An existing block with this name is replaced, so repeated calls keep one block
                // per name.
                if (layout.Blocks.Keys.Contains(blockName))
                {
                    layout.Blocks.Remove(blockName);
                }

                layout.Blocks.Add(blockName, block);
                // The reference uses an identity transform and stores the block name in EntityData
                // to link back to its block.
                result = new ArchBlockReference(new Identity(), blockName, arch)
                {
                    ColorMethod = colorMethodType.byParent,
                    EntityData = blockName
                };
            }
            catch (Exception ex) 
            {
                // Pauses only when a debugger is attached, then rethrows.
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 牙位图行编辑与确定删除操作只允许输入数字
        /// </summary>
        /// <param name="t"></param>
        /// <param name="e"></param>
        private void ToothFunctionNumOnly(object t, TextCompositionEventArgs e)
        {
            if ((t as TextBox).Name == "MesialDistalDirection")
            {
                // Handled=true rejects the input. "5", "." or "-" pass, and "a" is blocked.
                e.Handled = _regex.IsMatch(e.Text);
            }
            else
            {
                // Only text exactly equal to this literal skips the filter and is allowed through.
                if (string.Equals(e.Text, "MesialDistalDirection"))
                {
                    return;
                }
                e.Handled = _regex.IsMatch(e.Text);
            }

        }
    }
}
