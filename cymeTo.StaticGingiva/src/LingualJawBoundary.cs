/*
 * Builds lingual-side boundary curves of a jaw from the XY outline in alter2Points. A hull of that
 * outline is computed with a Graham scan. Each outline point inside the hull's index span is
 * projected onto its hull segment and moved back toward its own position by a chosen fraction. The
 * resulting polyline gets either heights interpolated between tooth peaks or one flat height. It
 * is then thinned by averaging 11-point windows, fitted with a cubic B-spline, and sampled. The
 * samples receive normals through UnifyNormal and are shifted in XY along them.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.StaticGingiva
{
    public class LingualJawBoundary : JawBoundary
    {
        public LingualJawBoundary(List<List<NormalPoint>> nps)
            : base(nps)
        {
        }

        /// <summary>
        /// Filled on the first read of ConvexHull and reused afterward; holds hull vertex indices
        /// into alter2Points with the first below the last.
        /// </summary>
        private List<int> convexHull = null;
        protected List<int> ConvexHull
        {
            get
            {
                if (convexHull == null)
                {
                    List<Point2D> points = new List<Point2D>();
                    foreach (NormalPoint np in alter2Points)
                    {
                        points.Add(new Point2D(np.X, np.Y));
                    }
                    convexHull = MinConvexHall(points);
                }
                return convexHull;
            }
        }

        public override List<NormalPoint> FittingPoint1()
        {
            List<KeyValuePair<int, int>> zindex; 
            // A shift of 0.5 places each point halfway between its hull segment and its original
            // XY. zindex receives the tooth peak positions that AdjustZ interpolates between.
            List<Point3D> wai = AdjustBoundary(ConvexHull,0.5, out zindex);
            AdjustZ(wai, zindex);
            wai = SampleBoundary(wai, 5);
            List<double> U; List<Point3D> P;
            int j = 3;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.003)
                offsetPoints.Add(CalcPoint(u,U,P,j));
            //U字形
            Vector3D normal;  
            // This reference direction is the opposite of the one BuccalJawBoundary picks for the
            // same X ordering.
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(1, 0, 0);
            else
                normal = new Vector3D(-1, 0, 0);

            UnifyNormal(offsetPoints, normal);

            // Only the XY part of the normal is used, so the 0.1 offset keeps the heights set by
            // AdjustZ.
            foreach (NormalPoint np in offsetPoints)
                np.Point += 0.1 * new Point3D(((Point2D)np.Normal).X, ((Point2D)np.Normal).Y, 0);
            return offsetPoints;

        }

        /// <summary>
        /// A shift of 0 puts the control points on the hull itself, flattened to height z. The
        /// samples are then offset 1 unit in XY along their normals.
        /// </summary>
        public override List<NormalPoint> FittingPoint2(double z)
        {
            List<KeyValuePair<int, int>> zindex;
            List<Point3D> wai = AdjustBoundary(ConvexHull,0, out zindex);
            UnifyZ(wai, zindex,z, true);
            
           
            wai = SampleBoundary(wai, 5);
            List<double> U; List<Point3D> P;
            int j = 3;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.003)
                offsetPoints.Add(CalcPoint(u,U,P,j));

            //U字形
            Vector3D normal;
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(1, 0, 0);
            else
                normal = new Vector3D(-1, 0, 0);

            UnifyNormal(offsetPoints, normal);
            foreach (NormalPoint np in offsetPoints)
                np.Point += 1 * new Point3D(((Point2D)np.Normal).X, ((Point2D)np.Normal).Y, 0);     
            return offsetPoints;
        }

        /// <summary>
        /// Matches FittingPoint2 except that the final XY offset is 0.5.
        /// </summary>
        public override List<NormalPoint> FittingPoint3(double z)
        {
            List<KeyValuePair<int, int>> zindex;
            List<Point3D> wai = AdjustBoundary(ConvexHull, 0, out zindex);
            UnifyZ(wai, zindex,z, true);
            wai = SampleBoundary(wai, 5);            
            List<double> U; List<Point3D> P;
            int j = 3;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.003)
                offsetPoints.Add(CalcPoint(u, U, P, j));            
            //U字形
            Vector3D normal;
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(1, 0, 0);
            else
                normal = new Vector3D(-1, 0, 0);

            UnifyNormal(offsetPoints, normal);
            foreach (NormalPoint np in offsetPoints)
                np.Point += 0.5 * new Point3D(((Point2D)np.Normal).X, ((Point2D)np.Normal).Y, 0);

            return offsetPoints;
        }

        /// <summary>
        /// Recomputes the hull instead of using the cached ConvexHull. Points are spaced by
        /// bisection rather than a fixed parameter step, and Z stays 0 as produced by
        /// AdjustBoundary.
        /// </summary>
        public List<NormalPoint> SamplePoints()
        {         
            List<Point2D> points = new List<Point2D>();
            foreach (NormalPoint np in alter2Points)
            {
                points.Add(new Point2D(np.X, np.Y));
            }

            List<int> index = MinConvexHall(points);    
            List<KeyValuePair<int, int>> zindex;
            List<Point3D> boundary = AdjustBoundary(index,0.5, out zindex);
            List<Point3D> bs=new List<Point3D>();
           bs.Add( boundary[0]);
             // Window centres start at 6 and advance by 11, so each average covers
             // boundary[i-5..i+5] without overlap.
             for (int i = 5 + 1; i < boundary.Count - 5 - 1; i += 11)
                {
                    Point3D sump = new Point3D();
                    for (int j = i - 5; j <= i + 5; j++)
                        sump += boundary[j];
                    sump /= 11.0;
                    bs.Add(sump);
                }
             bs.Add( boundary[boundary.Count-1]);
            List<double> U; List<Point3D> P; int j2 = 3;
            BsplineFitting.Bspline(bs, j2, out U, out P);
            NormalPoint mi = CalcPoint(0, U, P, j2, true);
            NormalPoint ma = CalcPoint(1, U, P, j2, true);
            List<NormalPoint> wai = SelectPoint(mi,ma, 0, 1, U, P, j2, true);
            wai.Insert(0,mi);
            wai.Add(ma);
            Vector3D normal;
            if (ma.X > mi.X)
                normal = new Vector3D(-1, 0, 0);
            else
                normal = new Vector3D(1, 0, 0);

            UnifyNormal(wai, normal);

            return wai;

        }
        /// <summary>
        /// Rotates the unit tangent 90 degrees counterclockwise in XY, (x, y) to (-y, x), to form
        /// the normal; when wai is false the normal is reversed. Example: tangent (1,0) gives
        /// normal (0,1).
        /// </summary>
        private NormalPoint CalcPoint(double u,List<double> U, List<Point3D> P, int j, bool wai)
        {
            Point3D point = BsplineFitting.Cu(u, U, P, j);           
            Vector3D Vector = BsplineFitting.C1u(u, U, P,j);
            Vector.Normalize();
            Vector = new Vector3D(-1 * ((Point2D)Vector).Y, ((Point2D)Vector).X, 0);
            if (!wai)
                Vector = -1 * Vector;
            NormalPoint np = new NormalPoint();
            np.Point = point;
            np.Normal = Vector;

            return np;
        }
        /// <summary>
        /// Recursively bisects the parameter interval and returns midpoints in increasing u,
        /// excluding minp and maxp. It stops once the chord between the ends is under 0.5. Example
        /// on a straight stretch with ends 1.2 apart: the halves are 0.6 long and are split again
        /// into 0.3 pieces, giving three interior points.
        /// </summary>
        private List<NormalPoint> SelectPoint(NormalPoint minp,NormalPoint maxp,double minu,double maxu,List<double> U, List<Point3D> P, int j, bool wai)
        {
            if (minp.Point.DistanceTo(maxp.Point) < 0.5)
                return new List<NormalPoint>();
            List<NormalPoint> N = new List<NormalPoint>();
            double midu = (minu + maxu) / 2;
            NormalPoint midp = CalcPoint(midu, U, P, j, wai);
            N.AddRange(SelectPoint(minp, midp, minu, midu, U, P, j, wai));
            N.Add(midp);
            N.AddRange(SelectPoint(midp, maxp, midu, maxu, U, P, j, wai));
            return N;
        }
        /// <summary>
        /// Keeps abs[0] and the last point, and between them appends the means of consecutive
        /// non-overlapping windows of 2n+1 points, starting at index 1. Example with n = 5 and 30
        /// points: windows 1–11 and 12–22 are averaged and points 23–28 are left out, giving four
        /// points.
        /// </summary>
        private List<Point3D> SampleBoundary(List<Point3D> abs, int n)
        {
            List<Point3D> offsetBoundary = new List<Point3D>();
            offsetBoundary.Add(abs[0]);
            for (int i=n+1; i<abs.Count - n -1; i+=n*2+1)
            {
                Point3D sump = new Point3D();
                for (int j = i - n; j <= i + n; j++)
                    sump += abs[j];
                sump /= (n * 2 + 1);
                offsetBoundary.Add(sump);
            }
            offsetBoundary.Add(abs[abs.Count-1]);
            return offsetBoundary;
        }

        /// <summary>
        /// When abo is true every Z becomes offset. Otherwise every Z becomes the highest
        /// alter1zPoints Z among the zindex keys plus offset.
        /// </summary>
        private void UnifyZ(List<Point3D> points, List<KeyValuePair<int, int>> zindex,double offset,bool abo)
        {

            if (abo)
            {
                foreach (Point3D p in points)
                    p.Z = offset;
            }
            else
            {
                double z = double.MinValue;
                for (int i = 0; i != zindex.Count; i++)
                {
                    int index = zindex[i].Key;
                    if (this.alter1zPoints[index].Z > z)
                        z = this.alter1zPoints[index].Z;
                }
                foreach (Point3D p in points)
                    p.Z = z + offset;
            }
        }

        /// <summary>
        /// Each zindex entry pairs an alter1zPoints index (Key) with a position in points (Value).
        /// Between consecutive entries Z is interpolated linearly. Example: zo = 2, zn = 4, o = 10,
        /// n = 14 gives Z = 3 at j = 12. Equal positions skip the loop, so no division happens.
        /// </summary>
        private void AdjustZ(List<Point3D> points, List<KeyValuePair<int, int>> zindex)
        {
            for (int i=0;i!=zindex.Count-1;i++)
            {
                double zo = this.alter1zPoints[zindex[i].Key].Z;
                double zn = this.alter1zPoints[zindex[i + 1].Key].Z;
                int o = zindex[i].Value;
                int n = zindex[i + 1].Value;


                for (int j = o; j < n; j++)
                    points[j].Z = (zo* (n - j) + zn* (j - o)) / (n - o);
            }
            // Each interpolation loop stops before its segment's end, so the final position gets
            // its height here.
            points[zindex[zindex.Count-1].Value].Z =  this.alter1zPoints[zindex[zindex.Count - 1].Key].Z ;

        }

        /// <summary>
        /// Walks each teethIndex range and, after every tooth but the last, its interimIndex gap,
        /// keeping only points inside the hull's index span. For each tooth it records the index of
        /// the highest alter1zPoints Z and that point's position in the output. A tooth with no
        /// kept points records 0 and 0.
        /// </summary>
        private List<Point3D> AdjustBoundary(List<int> index,double shift, out List<KeyValuePair<int, int>> zindex)
        {
            zindex = new List<KeyValuePair<int, int>>();
            List<Point3D> abs = new List<Point3D>();
            for (int j = 0; j != teethIndex.Count; j++)
            {
                int b = teethIndex[j].Key;
                int e = teethIndex[j].Value;
                int ziT = 0, zi = 0;
                double maxz = double.MinValue;
                for (int l = b; l < e; l++)
                {
                    NormalPoint np1, np2;
                    if (ControlPointsOfHull(l, index, out np1, out np2))
                    {
                        double dist;
                        abs.Add(AdjustPoint(np1, np2, this.alter2Points[l], shift, out dist));
                        if (this.alter1zPoints[l].Z > maxz)
                        {
                            maxz = this.alter1zPoints[l].Z;
                            ziT = l;
                            zi =abs.Count - 1;
                        }
                    }
                }
                zindex.Add(new KeyValuePair<int, int>(ziT, zi));
                if (j != teethIndex.Count - 1)
                {
                    int nb = interimIndex[j].Key;
                    int ne = interimIndex[j].Value;
                    for (int l = nb; l < ne; l++)
                    {
                        NormalPoint np1, np2;
                        if (ControlPointsOfHull(l, index, out np1, out np2))
                        {
                            double dist;
                            abs.Add(AdjustPoint(np1, np2, this.alter2Points[l], shift, out dist));
                        }
                    }
                }
            }
            // These end entries reuse the first and last tooth heights at positions 0 and
            // abs.Count-1. As a result AdjustZ covers the whole list, not just the span between
            // tooth peaks.
            zindex.Insert(0,new KeyValuePair<int,int>( zindex[0].Key,0));
            zindex.Add( new KeyValuePair<int,int>(zindex[zindex.Count-1].Key,abs.Count-1));
            return abs;
        }

        /// <summary>
        /// Indices before the first or after the last hull vertex return false, and the last vertex
        /// maps to the final segment. Otherwise the first i with hull[i] &lt;= index &lt; hull[i +
        /// 1] is used.
        /// </summary>
        private bool ControlPointsOfHull(int index, List<int> hull, out NormalPoint np1, out NormalPoint np2)
        {
            if (index < hull[0])
            {
                np1 = null;
                np2 = null;
                return false;
            }
            if (index > hull[hull.Count - 1])
            {
                np1 = null;
                np2 = null;
                return false;
            }
            if (index == hull[hull.Count - 1])
            {
                np1 = alter2Points[hull[hull.Count - 2]];
                np2 = alter2Points[hull[hull.Count - 1]];
                return true;
            }
            int i = 0;
            while (index < hull[i] || index >= hull[i + 1])
            {
                i++;
            }
            np1 = alter2Points[hull[i]];
            np2 = alter2Points[hull[i + 1]];
            return true;
        }

        /// <summary>
        /// Finds the foot of the perpendicular from mnp's XY onto the line through np1 and np2. It
        /// returns that foot moved by shift times the vector from the foot to mnp, with the
        /// perpendicular length in dist. Example: foot (0,0), mnp (0,4), shift 0.5 give (0,2) and
        /// dist 4.
        /// </summary>
        private Point3D AdjustPoint(NormalPoint np1, NormalPoint np2, NormalPoint mnp, double shift, out double dist)
        {
            Point2D p1 = new Point2D(np1.X, np1.Y);
            Point2D p2 = new Point2D(np2.X, np2.Y);
            Point2D mid = new Point2D(mnp.X, mnp.Y);
            Vector2D v1 = new Vector2D(p1, p2);
            NormalPoint cp = CrossPointOfLine(p1, v1, mid, new Vector2D(-1 * ((Point2D)v1).Y, ((Point2D)v1).X));
            Point2D cp2 = new Point2D(cp.X, cp.Y);
            Vector2D vercp = new Vector2D(cp2, mid);
            dist = vercp.Length;
            Point2D pout = cp2 + (Point2D)(vercp * shift);
            return new Point3D(pout.X, pout.Y, 0);
        }

       //最小凸包区域算法(Graham)
        private List<int> MinConvexHall(List<Point2D> points)
        {
            //dictionary
            Dictionary<Point2D, int> de = new Dictionary<Point2D, int>();
            //find min point
            Point2D MIN = new Point2D(0, double.MaxValue);
            // Duplicate coordinates keep the first index seen, and the pivot is the lowest point,
            // leftmost on ties.
            for (int i = 0; i < points.Count; i++)
            {
                if (!de.ContainsKey(points[i]))
                    de.Add(points[i], i);
                if (points[i].Y < MIN.Y)
                    MIN = points[i];
                else if (points[i].Y == MIN.Y)
                    if (points[i].X < MIN.X) MIN = points[i];
            }
            //sort
            List<Point2D> pointlist = new List<Point2D>(de.Keys);
            // Orders points by angle around the pivot; the pivot comes first because Compare ranks
            // it below every other point.
            Sort(pointlist, MIN);
            List<Point2D> HullPoints = new List<Point2D>();
            HullPoints.Add(pointlist[0]);
            HullPoints.Add(pointlist[1]);
            // Graham scan: i advances only when CheckConvexPoint accepts the point, and a
            // rejection pops the stack top before the same point is retried.
            for (int i = 2; i < pointlist.Count; )
            {
                if (CheckConvexPoint(HullPoints, pointlist[i]))
                {
                    i++;
                    if (i >= pointlist.Count)
                        break;
                }
            }
            // Drops the first two stack entries, then trims leading points while X rises toward
            // the next point and trailing points while X exceeds that of the previous point.
            HullPoints.RemoveAt(0);
            HullPoints.RemoveAt(0);

            while (HullPoints[0].X < HullPoints[1].X)
                HullPoints.RemoveAt(0);
            while (HullPoints[HullPoints.Count - 1].X > HullPoints[HullPoints.Count - 2].X)
                HullPoints.RemoveAt(HullPoints.Count - 1);
            List<int> index = new List<int>();
            foreach (Point2D p in HullPoints)
                index.Add(de[p]);
            // Reversed when needed so that the first index is smaller than the last.
            if (index[0] > index[index.Count - 1])
                index.Reverse();

            return index;

        }

        private void Sort(List<Point2D> list, Point2D original)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = 0; j < list.Count - 1 - i; j++)
                {
                    if (Compare(original, list[j], list[j + 1]) > 0)
                    {
                        Point2D temp = list[j + 1];
                        list[j + 1] = list[j];
                        list[j] = temp;
                    }
                }
            }
        }
        /// <summary>
        /// Since the pivot has the lowest Y, every direction from it lies in the upper half plane,
        /// where the angle from +X runs from 0 to pi; equal angles return 1.
        /// </summary>
        private int Compare(Point2D point, Point2D x, Point2D y)
        {
            if (x == point)
                return -1;
            if (y == point)
                return 1;
            Vector2D Hor = new Vector2D(1, 0);
            Vector2D vecX = new Vector2D(point, x);
            vecX.Normalize();
            Vector2D vecY = new Vector2D(point, y);
            vecY.Normalize();
            double rangX = Vector2D.AngleBetween(Hor, vecX);
            double rangY = Vector2D.AngleBetween(Hor, vecY);
            if (rangX < rangY) return -1;
            else return 1;

        }

        /// <summary>
        /// Examines the turn from the second-to-last point through the last point to p. An angle of
        /// exactly 0 replaces the top with p, and a positive cross-product Z pushes p. Anything
        /// else pops the top and returns false.
        /// </summary>
        private bool CheckConvexPoint(List<Point2D> points, Point2D p)
        {
            Point2D p1 = p;
            Point2D p2 = points[points.Count - 1];
            Point2D p3 = points[points.Count - 2];
            Vector3D v1 = new Vector3D(p2.X - p3.X, p2.Y - p3.Y, 0);
            v1.Normalize();
            Vector3D v2 = new Vector3D(p1.X - p2.X, p1.Y - p2.Y, 0);
            v2.Normalize();
            Vector3D vout = Vector3D.Cross(v1, v2);
            if (Vector3D.AngleBetween(v1, v2) == 0)
            {
                points.RemoveAt(points.Count - 1);
                points.Add(p);
                return true;
            }
            else if (vout.Z > 0)
            {
                points.Add(p);
                return true;
            }
            else
            {
                points.RemoveAt(points.Count - 1);
                return false;
            }
        }

        /// <summary>
        /// Intersects the two lines in slope-intercept form, with separate branches when either
        /// direction is vertical. The normal is the normalized sum of the unit vectors from p1 and
        /// from p2 to the crossing.
        /// </summary>
        private NormalPoint CrossPointOfLine(Point2D p1, Vector2D v1, Point2D p2, Vector2D v2)
        {
            double x = 0;
            double y = 0;
            if (v1.X == 0)
            {
                double a2, b2;
                CalcAB(p2, v2, out  a2, out b2);
                x = p1.X;
                y = a2 * x + b2;
            }
            else if (v2.X == 0)
            {
                double a1, b1;
                CalcAB(p1, v1, out a1, out b1);
                x = p2.X;
                y = a1 * x + b1;
            }
            else
            {
                double a1, a2, b1, b2;
                CalcAB(p1, v1, out a1, out b1);
                CalcAB(p2, v2, out a2, out b2);

                x = (b2 - b1) / (a1 - a2);
                y = a1 * x + b1;
            }

            Vector3D vec1 = new Vector3D(x, y, 0) - new Vector3D(p1.X, p1.Y, 0);
            Vector3D vec2 = new Vector3D(x, y, 0) - new Vector3D(p2.X, p2.Y, 0);
            vec1.Normalize();
            vec2.Normalize();

            Vector3D vsum = vec1 + vec2;
            vsum.Normalize();

            return new NormalPoint(new Point3D(x, y, 0), vsum);

        }
        /// <summary>
        /// Example: p = (1,3) and v = (2,4) give slope a = 2 and intercept b = 1; callers reach
        /// this only with v.X nonzero.
        /// </summary>
        private void CalcAB(Point2D p, Vector2D v, out double a, out double b)
        {
            a = (((Point2D)v).Y / ((Point2D)v).X);
            b = p.Y - (((Point2D)v).Y / ((Point2D)v).X) * p.X;
        }
        /// <summary>
        /// Scans the open range between p1 and p2; with no index in that range it returns 0 and
        /// double.MaxValue.
        /// </summary>
        private KeyValuePair<int, double> NearestPoint(int p1, int p2, NormalPoint p)
        {
            int no = 0;
            double mind = double.MaxValue;
            for (int i = p1 + 1; i < p2; i++)
            {
                double dis = this.alter2Points[i].DistanceTo(p);
                if (dis < mind)
                {
                    mind = dis;
                    no = i;
                }
            }
            return new KeyValuePair<int, double>(no, mind);

        }
    }
}
