/*
 * Builds buccal-side boundary curves of a jaw from the per-tooth point ranges held by the
 * JawBoundary base class. For each tooth range it smooths the XY outline and picks the point with
 * the largest Y in a PCA frame, giving one control point per tooth. These points are fitted with a
 * quadratic B-spline, sampled at a fixed parameter step and given normals through UnifyNormal.
 * Each FittingPoint variant then lifts the points, shifts them along their normals, or moves them
 * relative to a shared reference point.
 */
using devDept.Geometry;
using System.Collections.Generic;

namespace cymeTo.StaticGingiva
{
    public class BuccalJawBoundary : JawBoundary
    {
        public BuccalJawBoundary(List<List<NormalPoint>> nps)
            : base(nps)
        {

        }


        /// <summary>
        /// Uses each tooth's chosen XY with its alter1zPoints height raised by 0.1, fits a degree-2
        /// B-spline and samples u in steps of 0.006, about 167 points.
        /// </summary>
        public List<NormalPoint> FittingPoint()
        {
            List<Point3D> wai = new List<Point3D>();
            foreach (int i in ConvexPoints())
                wai.Add(new Point3D(this.alter2Points[i].X, this.alter2Points[i].Y, this.alter1zPoints[i].Z + 0.1));
            List<double> U; List<Point3D> P;
            int j = 2;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.006)
                offsetPoints.Add(CalcPoint(u, U, P, j));
            Vector3D normal;
            // The reference direction depends on whether the sampled curve runs toward smaller or
            // larger X, so it follows the curve's direction of travel.
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(-1, 0, 0);
            else
                normal = new Vector3D(1, 0, 0);

            UnifyNormal(offsetPoints, normal);

            return offsetPoints;
        }

        /// <summary>
        /// Same construction as FittingPoint with a 0.5 lift, after which every sample is moved 0.5
        /// along its unified normal.
        /// </summary>
        public override List<NormalPoint> FittingPoint1()
        {
            List<Point3D> wai = new List<Point3D>();
            foreach (int i in ConvexPoints())
                wai.Add(new Point3D(this.alter2Points[i].X, this.alter2Points[i].Y, this.alter1zPoints[i].Z + 0.5));
            List<double> U; List<Point3D> P;
            int j = 2;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.006)
                offsetPoints.Add(CalcPoint(u, U, P, j));
            Vector3D normal;
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(-1, 0, 0);
            else
                normal = new Vector3D(1, 0, 0);

            UnifyNormal(offsetPoints, normal);
            foreach (NormalPoint np in offsetPoints)
                np.Point += 0.5 * np.Normal;

            return offsetPoints;
        }

        /// <summary>
        /// All control points are put at height z while the highest chosen alter1zPoints Z is
        /// tracked, so Shrink moves the curve by z minus that height. Example: z = 12 and a highest
        /// Z of 10 give a = 2.
        /// </summary>
        public override List<NormalPoint> FittingPoint2(double z)
        {
            List<Point3D> wai = new List<Point3D>();
            double maxz = double.MinValue;
            foreach (int i in ConvexPoints())
            {
                wai.Add(new Point3D(this.alter2Points[i].X, this.alter2Points[i].Y, z));
                if (this.alter1zPoints[i].Z > maxz)
                    maxz = this.alter1zPoints[i].Z;
            }

            List<double> U; List<Point3D> P;
            int j = 2;
            BsplineFitting.Bspline(wai, j, out U, out P);
            List<NormalPoint> offsetPoints = new List<NormalPoint>();
            for (double u = 0.0; u <= 1.0; u += 0.006)
                offsetPoints.Add(CalcPoint(u, U, P, j));
            Vector3D normal;
            if (offsetPoints[0].X > offsetPoints[offsetPoints.Count - 1].X)
                normal = new Vector3D(-1, 0, 0);
            else
                normal = new Vector3D(1, 0, 0);

            UnifyNormal(offsetPoints, normal);
            Shrink(offsetPoints, z - maxz);

            return offsetPoints;

        }

        public override List<NormalPoint> FittingPoint3(double z)
        {
            return FittingPoint2(z);
        }

        /// <summary>
        /// Moves each point by a along the unit direction from the point to a reference whose X is
        /// the mean X, whose Y is the smallest Y and whose Z is the first point's Z. Positive a
        /// pulls points toward it and negative a pushes them away.
        /// </summary>
        private void Shrink(List<NormalPoint> nps, double a)
        {
            double midx = 0;
            double miny = double.MaxValue;
            foreach (NormalPoint np in nps)
            {
                midx += np.X;
                if (np.Y < miny)
                    miny = np.Y;
            }
            midx /= nps.Count;
            double midz = nps[0].Z;
            Point3D mid = new Point3D(midx, miny, midz);
            foreach (NormalPoint np in nps)
            {
                Vector3D v = new Vector3D(np.Point, mid);
                v.Normalize();
                np.Point += a * v;
            }
        }

        private List<int> ConvexPoints()
        {
            List<int> points = new List<int>();
            for (int i = 0; i < teethIndex.Count; i++)
                points.Add(ConvexPoint(teethIndex[i].Key, teethIndex[i].Value));
            return points;
        }

        /// <summary>
        /// Searches the half-open range [b, e) and needs at least two points there, since the first
        /// two and last two are copied unchanged.
        /// </summary>
        private int ConvexPoint(int b, int e)
        {
            List<Point3D> currP = new List<Point3D>();
            for (int i = b; i < e; i++)
                currP.Add(new Point3D(this.alter2Points[i].X, this.alter2Points[i].Y, 0));
            List<Point3D> abs = new List<Point3D>();
            abs.Add(currP[0]);
            abs.Add(currP[1]);
            // Interior points become five-point moving averages in XY, so the extreme is taken on
            // a smoothed outline; abs stays aligned index-for-index with currP.
            for (int i = 2; i < currP.Count - 2; i++)
            {
                Point3D sump = new Point3D();
                for (int j = i - 2; j <= i + 2; j++)
                    sump += currP[j];
                sump /= 5;
                abs.Add(sump);
            }
            abs.Add(currP[currP.Count - 2]);
            abs.Add(currP[currP.Count - 1]);
            cymeTo.Outsource.MeshAlgorithm.LocalAxis axis = EntireJawBoundary.PCAAxis(abs, abs);
            int minIndex = 0;
            double mindis = double.MinValue;
            // Keeps the index with the greatest local Y; ties keep the earlier index because the
            // test is strictly greater.
            for (int i = 0; i < abs.Count; i++)
            {
                double dis = axis.GlobalToLocal(abs[i]).Y;
                if (dis > mindis)
                {
                    mindis = dis;
                    minIndex = i;
                }
            }
            // abs is indexed from the start of the range, so b is added back to index
            // alter2Points.
            minIndex += b;
            return minIndex;
        }

    }



}
