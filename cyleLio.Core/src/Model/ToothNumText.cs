/*
 * Labels a tooth with its number as a text entity laid on the tooth surface. GenerateToothNumber
 * builds a tooth frame from a ToothBase and passes it to CreateText. CreateText fits a plane to
 * the mesh around the facial-axis point, turns that plane so the text's up direction follows the
 * tooth's vertical axis, and lifts the text off the surface along the plane normal. ProjectTo
 * supplies the in-plane direction used for that turn.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Helpers;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Models;
using System;
using System.Collections.Generic;


namespace cyleLio.Core.Model
{

    public class ToothNumText : Text
    {
        private string toothNum;

        public string ToothNum
        {
            get
            {
                return toothNum;
            }
            set
            {
                // Assigns only when the value differs, and raises no notification either way.
                if (toothNum != value)
                {
                    toothNum = value;
                }
            }
        }
        /// <summary>
        /// toothNum is kept apart from textString, which is the string actually displayed.
        /// </summary>
        public ToothNumText(string toothNum, Point3D insPoint, string textString, double height, alignmentType textType)
            : base(insPoint ,textString,height, textType)
        {
            this.toothNum = toothNum;
            
        }
        public ToothNumText DeepClone()
        {
            try
            {
                // Relies on Clone returning a ToothNumText, then copies the tooth number onto it.
                // On any failure, an attached debugger breaks before the exception is rethrown.
                var cloneText = this.Clone() as ToothNumText;
                cloneText.toothNum = toothNum.Clone() as string;
                return cloneText;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        #region 牙齿牙位
        public static ToothNumText GenerateToothNumber(ToothBase toothBase)
        {
            LocalAxis uncenToothAxis = new LocalAxis(toothBase.Position, toothBase.BuccalVector, toothBase.DistalVector, toothBase.ExtrusionVector);
            // Pontics are labelled "P" and other teeth show the converted number, with font size 1
            // and a 0.5 offset from the surface.
            return CreateText(toothBase.Num, (toothBase is Pontic ? "P" : toothBase.Num.ConvertToothNum()), 1, toothBase.FacialAxisPoint, uncenToothAxis, toothBase, 0.5);
        }
        /// <summary>
        /// 创造带有平面的文字文字，注意，originPoint必须是牙齿的中心点，这样会投影更加标准
        /// </summary>
        /// <param name="inputText">需要输入的文字</param>
        /// <param name="faPoint">确定牙齿的位置</param>
        /// <param name="mesh">选取开始的投影的面</param>
        private static ToothNumText CreateText(string toothNum, string inputText, double fontSize, Point3D faPoint, LocalAxis ta, Mesh mesh, double offset = 0.2)
        {
            #region 1.1 确定基础基准基础
            var xAxis = ta.xAxis.Clone() as Vector3D;
            var yAxis = ta.yAxis.Clone() as Vector3D;
            var zAxis = ta.zAxis.Clone() as Vector3D;
            //确定z正方向始终指向上颌
            if (Vector3D.Dot(zAxis, Vector3D.AxisZ) < 0) zAxis = -1 * zAxis;
            //确定xAxis始终指向唇舌面方向
            if (Vector3D.Dot(xAxis, new Vector3D(ta.O, faPoint)) < 0) xAxis = -1 * xAxis;

            //重构yAxis
            yAxis = Vector3D.Cross(zAxis, xAxis);
            // The frame is rebuilt with z toward world +Z and x toward faPoint, and y is
            // recomputed as z cross x.
            ta = new LocalAxis(ta.O, xAxis, yAxis, zAxis);
            #endregion
            int calPointId = -1;
            var calMesh = new ComputableMesh(mesh);
            double curDistance = double.MaxValue;
            // Scans every vertex for the one nearest faPoint; calPointId stays -1 if the mesh has
            // no vertices.
            for (int i = 0; i < calMesh.Vertices.Length; i++)
            {
                if (faPoint.DistanceTo(calMesh.Vertices[i]) < curDistance)
                {
                    calPointId = i;
                    curDistance = faPoint.DistanceTo(calMesh.Vertices[i]);
                }
            }
            //求取邻域内的顶点群并且拟合平面
            var ids = ComputableMesh.NeighbourhoodPoints(calPointId, 10, calMesh);
            List<Point3D> calPoints = new List<Point3D>();
            for (int i = 0; i < ids.Count; i++)
            {
                calPoints.Add(calMesh.Vertices[ids[i]]);
            }
            //计算文字的摆放平面，
            Plane textPlane = Utility.FitPlane(calPoints);
            // The fitted plane is moved to faPoint, and its normal is flipped if needed to agree
            // with the frame's x axis.
            textPlane.Origin = faPoint;
            if (Vector3D.Dot(ta.xAxis, textPlane.AxisZ) < 0) textPlane = new Plane(textPlane.Origin, -1 * textPlane.AxisZ);

            //旋转拟合平面使之与ta对齐
            Plane realignPlane = new Plane(ta.O, ta.xAxis);
            Vector3D realignDir = ProjectTo(textPlane.Origin, textPlane.Origin + textPlane.AxisY, realignPlane);
            // The text plane's Y axis is projected onto the plane normal to ta.xAxis. The angle
            // between that projection and ta.zAxis, with its direction taken from the ta.yAxis
            // side, is the turn applied about the text normal.
            double angle = Math.Acos(Vector3D.Dot(realignDir, ta.zAxis));
            if (Vector3D.Dot(realignDir, ta.yAxis) >= 0)
            {
                textPlane.Rotate(angle, textPlane.AxisZ, textPlane.Origin);
            }
            else
            {
                textPlane.Rotate(angle, -1 * textPlane.AxisZ, textPlane.Origin);
            }
            //需要在上一行的样子上在进行移动
            Plane movedPlane = textPlane.Clone() as Plane;
            // Shifts a copy of the plane along its normal by offset (0.5 for generated numbers),
            // so the label sits off the surface.
            movedPlane.Translate(movedPlane.AxisZ * offset);

            // The insertion point is the origin, and the placement is then set through Plane.
            ToothNumText resultText = new ToothNumText(toothNum, new Point3D(0, 0, 0), inputText.ToString(), fontSize, alignmentType.MiddleCenter);
            resultText.Plane = movedPlane;
            return resultText;
        }
        /// <summary>
        /// Projects start and end onto the plane by intersecting lines along its normal, and
        /// returns the unit vector between the two projections.
        /// </summary>
        private static Vector3D ProjectTo(Point3D start, Point3D end, Plane plane)
        {
            try
            {
                Point3D p1;
                Utility.LinePlaneIntersection(start, start + plane.AxisZ, plane.Equation, out p1);
                Point3D p2;
                Utility.LinePlaneIntersection(end, end + plane.AxisZ, plane.Equation, out p2);
                var resultVector = new Vector3D(p1, p2);
                resultVector.Normalize();
                return resultVector;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        #endregion
    }
}
