/*
 * Turns an ordered set of tooth boundary chains into one continuous point list. The constructor
 * orients each chain to follow its neighbour, concatenates the chains, fills each gap between them
 * with midpoint-subdivided bridge points, and records the index ranges of chain and bridge points.
 * Alter1Points moves the list into a local frame and flattens it, and Alter2Points maps the
 * flattened result into a second frame, so Alter1Points must run first.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using cymeTo.Outsource.MeshAlgorithm;

namespace cymeTo.StaticGingiva
{
    public abstract class JawBoundary
    {
        /// <summary>
        /// These are set by Alter1Points and Alter2Points: the local-frame points with z kept, the
        /// same points flattened to z = 0, and the flattened points in the second frame.
        /// </summary>
        public List<NormalPoint> alter1zPoints;
        public List<NormalPoint> alter1Points;
        public List<NormalPoint> alter2Points;
        protected LocalAxis axis1;
        protected LocalAxis axis2;
        public abstract List<NormalPoint> FittingPoint1();
        public abstract List<NormalPoint> FittingPoint2(double z);
        public abstract List<NormalPoint> FittingPoint3(double z);
        public List<List<Point3D>> junctions = new List<List<Point3D>>();
        public List<NormalPoint> originalPoints = new List<NormalPoint>();
        /// <summary>
        /// Each pair is a start index and an exclusive end index into originalPoints for one chain.
        /// interimIndex does the same for the bridge points between chains.
        /// </summary>
        protected List<KeyValuePair<int, int>> teethIndex = new List<KeyValuePair<int, int>>();
        protected List<KeyValuePair<int, int>> interimIndex = new List<KeyValuePair<int, int>>();

        public JawBoundary(List<List<NormalPoint>> points)
        {
            //Get the correct direction
            if ((points[0][0].DistanceTo(points[1][0])) < (points[0][points[0].Count - 1].DistanceTo(points[1][0])))
                points[0].Reverse();
            for (int i = 1; i < points.Count; i++)
            {
                // Each later chain is reversed when its last point, rather than its first, is
                // nearer the previous chain's end.
                if ((points[i][0].DistanceTo(points[i - 1][points[i - 1].Count - 1])) > (points[i][points[i].Count - 1].DistanceTo(points[i - 1][points[i - 1].Count - 1])))
                    points[i].Reverse();
            }

            for (int i = 0; i < points.Count; i++)
            {
                int pStart = originalPoints.Count;
                originalPoints.AddRange(points[i]);
                int pEnd = originalPoints.Count;
                teethIndex.Add(new KeyValuePair<int, int>(pStart, pEnd));

                //Add junctions
                List<Point3D> junctionTemp = new List<Point3D>();
                if (i < points.Count - 1)
                {
                    // These are the bridge points between this chain's end and the next chain's
                    // start, spaced under 0.1 apart, without repeating either endpoint. A gap
                    // shorter than 0.1 yields an empty bridge and an empty interim range.
                    List<NormalPoint> inter = InterpolateLine(points[i][points[i].Count - 1], points[i + 1][0], 0.1);
                    foreach (NormalPoint tempP in inter)
                        junctionTemp.Add(tempP.Point);
                    junctions.Add(junctionTemp);

                    pStart = pEnd;
                    originalPoints.AddRange(inter);
                    pEnd = originalPoints.Count;
                    interimIndex.Add(new KeyValuePair<int, int>(pStart, pEnd));
                }
            }
        }

        public List<NormalPoint> Alter1Points(LocalAxis axis)
        {
            axis1 = axis;
            alter1zPoints = new List<NormalPoint>();
            alter1Points = new List<NormalPoint>();
            foreach (var p in originalPoints)
            {
                Point3D pLocal = axis.GlobalToLocal(p.Point);
                Vector3D vLocal = axis.GlobalToLocal(p.Normal);
                alter1zPoints.Add(new NormalPoint(pLocal, vLocal));
                // Dropping z projects each point and normal onto the local xy-plane, while
                // alter1zPoints keeps the height.
                alter1Points.Add(new NormalPoint(new Point3D(pLocal.X, pLocal.Y, 0), new Vector3D(vLocal.X, vLocal.Y, 0)));
            }

            return alter1Points;
        }
        public List<NormalPoint> Alter2Points(LocalAxis axis)
        {
            axis2 = axis;
            alter2Points = new List<NormalPoint>();
            foreach (var p in alter1Points)
            {
                alter2Points.Add(new NormalPoint(axis.GlobalToLocal(p.Point), axis.GlobalToLocal(p.Normal)));
            }

            return alter2Points;
        }
        //Get the isoparameter point and calculate its normal according to the line direction
        protected NormalPoint CalcPoint(double u, List<double> U, List<Point3D> P, int j)
        {
            Point3D p = BsplineFitting.Cu(u, U, P, j);

            Vector3D n = BsplineFitting.C1u(u, U, P, j);
            n.Normalize();
            //Rotate the vector perpendicular to the curve.
            n = new Vector3D(n.Y, n.X * -1);

            return new NormalPoint { Point = p, Normal = n };
        }

        protected void UnifyNormal(List<NormalPoint> nps, Vector3D v)
        {
            // The first normal is flipped to face v, and then each later one is flipped if it
            // opposes its predecessor, so the whole run faces one side. The list must not be
            // empty.
            if (nps[0].Normal * v < 0)
                nps[0].Normal = -1 * nps[0].Normal;
            for (int i = 1; i < nps.Count; i++)
            {
                if (nps[i].Normal * nps[i - 1].Normal < 0)
                    nps[i].Normal = -1 * nps[i].Normal;
            }
        }

        public static List<NormalPoint> InterpolateLine(NormalPoint p1, NormalPoint p2, double gap)
        {
            // A recursive midpoint split returns only the interior points, ordered from p1 to p2.
            // For a length of 0.3 and a gap of 0.1, the midpoint at 0.15 is kept and each 0.15
            // half is split once more, giving points at 0.075, 0.15 and 0.225. Each new normal is
            // the plain average of its two ends.
            if (p1.Point.DistanceTo(p2.Point) < gap)
                return new List<NormalPoint>();

            List<NormalPoint> result = new List<NormalPoint>();
            NormalPoint p = new NormalPoint();
            p.Point = (p1.Point + p2.Point) / 2;
            p.Normal = (p1.Normal + p2.Normal) / 2;

            result.AddRange(JawBoundary.InterpolateLine(p1, p, gap));
            result.Add(p);
            result.AddRange(JawBoundary.InterpolateLine(p, p2, gap));

            return result;
        }

        public static List<Point3D> InterpolateLine(Point3D p1, Point3D p2, double gap)
        {
            if (p1.DistanceTo(p2) < gap)
                return new List<Point3D>();

            List<Point3D> result = new List<Point3D>();
            Point3D p = new Point3D();
            p = (p1 + p2) / 2;

            result.AddRange(JawBoundary.InterpolateLine(p1, p, gap));
            result.Add(p);
            result.AddRange(JawBoundary.InterpolateLine(p, p2, gap));

            return result;
        }

        public static List<Point3D> NormalPointsToPoints(List<NormalPoint> ps)
        {
            List<Point3D> result = new List<Point3D>();
            foreach (var np in ps)
                result.Add(np.Point);
            return result;
        }
    }
}
