/*
 * Plane geometry helpers for WPF Point values in screen coordinates, where Y grows downward.
 * Distances come from GetLengthWithTwoPoints. The angle methods put those distances into the law
 * of cosines, so every angle they return is unsigned and lies between 0 and π radians.
 * GetTwoPointsForArc builds on GetSideRadian and recovers the lost direction from the sign of the
 * Y difference. The intersection methods work on infinite lines through the given points, using
 * slopes, with separate branches for vertical lines.
 */
using System;
using System.Windows;

namespace cymeTo.SkullMeasurements.Common
{
    public class GeometryUtility
    {
        #region 核心方法
        /// <summary>
        /// Euclidean distance; for (0,0) and (3,4) it returns 5.
        /// </summary>
        public static double GetLengthWithTwoPoints(Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Angle between the ray from vertex to p1 and the positive X axis. It builds a triangle
        /// with a helper point 5 units right of the vertex and solves for the angle at the vertex.
        /// For vertex (0,0) and p1 (0,5) the sides are √50, 5 and 5, the cosine is 0 and the result
        /// is π/2; p1 at (0,−5) also gives π/2. If p1 equals vertex, sideZ is zero and the result
        /// is NaN.
        /// </summary>
        public static double GetSideRadian(Point p1, Point vertex)
        {
            Point emptyPoint = new Point(vertex.X + 5, vertex.Y);

            double sideX = GetLengthWithTwoPoints(p1, emptyPoint);
            double sideY = GetLengthWithTwoPoints(vertex, emptyPoint);
            double sideZ = GetLengthWithTwoPoints(p1, vertex);

            return Math.Acos((Math.Pow(sideY, 2) + Math.Pow(sideZ, 2) - Math.Pow(sideX, 2)) / (2 * sideY * sideZ));
        }

        /// <summary>
        /// Returns the two ends of an arc of radius arcRadius around vertex: arcEndPoint lies on
        /// the ray toward p1, and arcStartPoint is turned a further includedAngle from it.
        /// GetSideRadian is unsigned, so doMouse sets the sine's sign: +1 when p1 is level with or
        /// below the vertex on screen, −1 when above. Example: vertex (0,0), p1 (10,0), radius 2
        /// and includedAngle π/2 give end (2,0) and start (0,2).
        /// </summary>
        public static void GetTwoPointsForArc(double arcRadius, double includedAngle, Point p1, Point vertex,
            out Point arcStartPoint, out Point arcEndPoint)
        {
            double conLine2AngleRadian = GetSideRadian(p1, vertex);
            double sum = includedAngle + conLine2AngleRadian;
            int doMouse = 1;
            if (vertex.Y <= p1.Y)
            {
                doMouse = 1;
            }
            else
            {
                doMouse = -1;
            }
            arcStartPoint = new Point(vertex.X + arcRadius * Math.Cos(sum), vertex.Y + doMouse * arcRadius * Math.Sin(sum));
            arcEndPoint = new Point(vertex.X + arcRadius * Math.Cos(conLine2AngleRadian), vertex.Y + doMouse * arcRadius * Math.Sin(conLine2AngleRadian));
        }

        /// <summary>
        /// 计算包含角的大小（弧度制）
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="vertex"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double GetIncludeAngle(Point p1, Point vertex, Point p2)
        {
            // Angle at vertex between the rays to p1 and p2, with aSide opposite the vertex. For
            // p1 (1,0), vertex (0,0), p2 (0,1) the cosine is (1+1−2)/2 = 0, giving π/2; the result
            // is NaN if either point coincides with the vertex.
            double aSide = GetLengthWithTwoPoints(p1, p2);
            double bSide = GetLengthWithTwoPoints(p2, vertex);
            double cSide = GetLengthWithTwoPoints(p1, vertex);

            return Math.Acos((Math.Pow(bSide, 2) + Math.Pow(cSide, 2) - Math.Pow(aSide, 2)) / (2 * bSide * cSide));
        }

        /// <summary>
        /// 求解弧线段与线段的交点（注意：弦的顶点永远是起始点，所以VertexPoint受弧线段半径的限制
        /// ）
        /// </summary>
        /// <param name="vertex">弧线段的顶点，同时也作为线段的起始点</param>
        /// <param name="endPoint"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Point CalculateArcSegmentPoint(Point vertex, Point endPoint, double radius)
        {
            // Finds the point at distance radius from vertex toward endPoint by scaling the
            // absolute differences and then restoring their signs. Here x1 and x2 hold Y values
            // and y1 and y2 hold X values, so the result is built as (y2, x2). For vertex (0,0),
            // endPoint (3,4) and radius 2 the scale is 0.4 and the result is (1.2, 1.6). A radius
            // longer than the segment lands beyond endPoint.
            double x1 = Math.Abs(endPoint.Y - vertex.Y);
            double y1 = Math.Abs(endPoint.X - vertex.X);
            double z1 = GetLengthWithTwoPoints(vertex, endPoint);

            double a = radius / z1;
            double x2 = x1 * a;
            double y2 = y1 * a;
            if (endPoint.X >= vertex.X)
            {
                y2 = y2 + vertex.X;
            }
            else
            {
                y2 = vertex.X - y2;
            }

            if (endPoint.Y >= vertex.Y)
            {
                x2 = x2 + vertex.Y;
            }
            else
            {
                x2 = vertex.Y - x2;
            }

            return new Point(y2, x2);
        }

        public static Point CalculateIntersectionPointWithTwoLine(
            Point line1StartPoint,
            Point line1EndPoint,
            Point line2StartPoint,
            Point line2EndPoint)
        {
            // d and d2 are zero exactly when a line is vertical, and they select the branch below.
            // First-branch example: line1 (0,0)–(2,2) with k1 = 1 and line2 (0,2)–(2,0) with k2 =
            // −1 meet at x = 2/2 = 1, y = 1. Equal slopes throw before any branch runs.
            double d = line1StartPoint.X - line1EndPoint.X;
            double d2 = line2StartPoint.X - line2EndPoint.X;
            double y1 = line1StartPoint.Y;
            double y2 = line1EndPoint.Y;
            double x1 = line1StartPoint.X;
            double x2 = line1EndPoint.X;
            double y3 = line2StartPoint.Y;
            double y4 = line2EndPoint.Y;
            double x3 = line2StartPoint.X;
            double x4 = line2EndPoint.X;
            // A vertical line gives an infinite slope here; the branches below handle lines that
            // have a zero X difference.
            double k1 = (y2 - y1) / (x2 - x1);
            double k2 = (y4 - y3) / (x4 - x3);
            if (k1 == k2)
            {
                throw new Exception("Line1、Line2平行且相等");
            }
            double x = 0;
            double y = 0;
            if (d != 0 && d2 != 0)
            {
                x = ((k1 * x1) - (k2 * x3) - y1 + y3) / (k1 - k2);
                y = k1 * x - (k1 * x1) + y1;
            }
            else if (d != 0 && d2 == 0)
            {
                // Line2 is vertical, so the crossing takes its X and line1's equation supplies Y.
                x = x3;
                y = (k1 * x3) - (k1 * x1) + y1;
            }
            else if (d == 0 && d2 != 0)
            {
                x = x1;
                y = k2 * x - (k2 * x3) + y3;
            }
            else
            {
                if (x1 == x3)
                {
                    throw new Exception("Line1、Line2重合");
                }
                throw new Exception("Line1、Line2平行且相等");
            }
            return new Point(x, y);
        }

        /// <summary>
        /// 计算一个点到一条线的垂线交点
        /// </summary>
        /// <param name="line1StartPoint"></param>
        /// <param name="line1EndPoint"></param>
        /// <param name="VerticalPoint"></param>
        /// <returns></returns>
        public static Point CalculateIntersectionPointWithPointVerticalLine(
            Point line1StartPoint,
            Point line1EndPoint,
            Point VerticalPoint)
        {
            double x1 = line1StartPoint.X;
            double y1 = line1StartPoint.Y;
            double x2 = line1EndPoint.X;
            double y2 = line1EndPoint.Y;
            double x3 = VerticalPoint.X;
            double y3 = VerticalPoint.Y;
            // Slope of the line; for a vertical line this is infinite, so the foot is taken
            // straight across at the point's height.
            double k = (y2 - y1) / (x2 - x1);
            if (x2 == x1)
            {
                return new Point(x1, y3);
            }

            // Foot of the perpendicular from VerticalPoint. For line (0,0)–(2,2), k = 1, and point
            // (2,0): x = (2+0+2−2)/2 = 1 and y = 1. With k = 0 it reduces to (x3, y2).
            double x = (x3 + k * y3 + Math.Pow(k, 2) * x2 - k * y2) / (Math.Pow(k, 2) + 1);
            double y = x * k - k * x2 + y2;
            return new Point(x, y);
        }

        #endregion
    }
}
