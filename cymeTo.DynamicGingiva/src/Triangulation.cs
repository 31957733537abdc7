/*
 * Builds patch meshes that cover open stretches of a tooth rim. The constructor averages every
 * vertex of the given tooth mesh into Center, then runs GetherRepair once for the right rim points
 * and once for the left. A side's mesh is null when its list is empty. GetherRepair closes the
 * rim, fills it with rings shrinking toward the rim centroid, and pushes each inner point out to a
 * radius blended from the rim points' distances to Center.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using cymeTo.Algorithm3D;
using System;
using System.Collections.Generic;
using Math = System.Math;

namespace cymeTo.DynamicGingiva
{
    public class Triangulation
    {
        private ComputableMesh cmesh;

        public Triangulation(ComputableMesh mesh, List<Point3D> boundaryright, List<Point3D> boundaryleft)
        {
            this.cmesh = mesh;

            Point3D Center = new Point3D(0, 0, 0);
            for(int i = 0; i < mesh.Vertices.Length; i++)
            {
                Center += mesh.Vertices[i];
            }
            Center = Center / mesh.Vertices.Length;

            if (boundaryright.Count == 0)
            {
                rightMesh = null;
            }
            else
            {
                rightMesh = GetherRepair(boundaryright, Center);
            }
            if (boundaryleft.Count == 0)
            {
                leftMesh = null;
            }
            else
            {
                leftMesh = GetherRepair(boundaryleft, Center);
            }

        }

        private ComputableMesh leftMesh;

        public ComputableMesh LeftMesh { get { return leftMesh; } }

        private ComputableMesh rightMesh;

        public ComputableMesh RightMesh { get { return rightMesh; } }

        /// <summary>
        /// Returns null for two or fewer points and otherwise appends points to the caller's list,
        /// so the caller's bound grows. Output vertices come in order: rim first in list order,
        /// then each inner ring, then the centroid.
        /// </summary>
        public static ComputableMesh GetherRepair(List<Point3D> bound, Point3D Center)
        {
            if (bound.Count <= 2)
            {
                return null;
            }

            // Distance is the mean spacing between consecutive rim points. It sets the step for
            // gap closing, the ring count and the jitter size.
            double Distance = 0;
            for (int i = 0; i < bound.Count - 1; i++)
            {
                Distance += bound[i].DistanceTo(bound[i + 1]);
            }
            Distance = Distance / (bound.Count - 1);

            // Fills the gap from the last point back to the first with points Distance apart. E.g.
            // spacing 1 and a gap of 3.5 adds 3 points at 1, 2 and 3 along the gap, leaving 0.5 to
            // the first point.
            int Len = (int)Math.Floor(bound[0].DistanceTo(bound[bound.Count - 1]) / Distance);
            var inVec = new Vector3D(bound[bound.Count - 1], bound[0]);
            inVec.Normalize();
            for (int i = 1; i <= Len; i++)
            {
                bound.Add(new Point3D(bound[bound.Count - 1].X, bound[bound.Count - 1].Y, bound[bound.Count - 1].Z) + inVec * Distance);
            }

            List<Point3D> Nodes = new List<Point3D>();
            Dictionary<Point3D, int> Vts2Int = new Dictionary<Point3D, int>();

            for (int i = 0; i < bound.Count; i++)
            {
                Nodes.Add(bound[i]);
                if (!Vts2Int.ContainsKey(bound[i]))
                {
                    // Rim points are numbered in list order; duplicated positions map to their
                    // first number only.
                    Vts2Int.Add(bound[i], Vts2Int.Count);
                }
            }

            Point3D mid = new Point3D(0, 0, 0);
            for (int i = 0; i < bound.Count; i++)
            {
                mid += bound[i];
            }
            mid = mid / bound.Count;

            double db = bound[0].DistanceTo(mid);
            for (int i = 0; i < bound.Count; i++)
            {
                if (db < bound[i].DistanceTo(mid))
                {
                    db = bound[i].DistanceTo(mid);
                }
            }

            // Ring count example: farthest rim point 4.2 from mid with spacing 1 gives len_db 5,
            // so four inner rings at 1/5 to 4/5 of each point's way to mid, then a fan to mid.
            // When db is below Distance, len_db is 1 and the rim fans straight to mid.
            int len_db = (int)Math.Floor(db / Distance) + 1;

            List<Point3D> Tmp0Bound = new List<Point3D>();
            List<Vector3D> VecBound2Mid = new List<Vector3D>();
            List<IndexTriangle> Tri3s = new List<IndexTriangle>();
            for (int i = 0; i < bound.Count; i++)
            {
                VecBound2Mid.Add(new Vector3D(bound[i], mid));
            }
            for (int i = 0; i < bound.Count; i++)
            {
                Tmp0Bound.Add(bound[i]);
            }

            for (int i = 0; i < len_db; i++)
            {
                if (i != len_db - 1)
                {
                    List<Point3D> tmp = new List<Point3D>();
                    for (int j = 0; j < Tmp0Bound.Count; j++)
                    {
                        // Each point moves 1/len_db of its own rim-to-mid vector, so ring k lies
                        // at fraction k/len_db. Every ring keeps the rim's point count and order.
                        tmp.Add(new Point3D(Tmp0Bound[j].X, Tmp0Bound[j].Y, Tmp0Bound[j].Z) + VecBound2Mid[j] * (1.0 / len_db));
                        Nodes.Add(tmp[j]);

                        if (!Vts2Int.ContainsKey(tmp[j]))
                        {
                            Vts2Int.Add(tmp[j], Vts2Int.Count);
                        }
                    }
                    for (int j = 0; j < Tmp0Bound.Count; j++)
                    {
                        // j2 wraps to 0 so the last segment joins the last point back to the
                        // first, closing each band.
                        int j2 = j + 1;
                        if (j2 == Tmp0Bound.Count)
                        {
                            j2 -= Tmp0Bound.Count;
                        }
                        // Two triangles per segment split the quad (outer j, outer j2, inner j2,
                        // inner j) along the outer j to inner j2 diagonal.
                        Tri3s.Add(new IndexTriangle(Vts2Int[Tmp0Bound[j]], Vts2Int[Tmp0Bound[j2]], Vts2Int[tmp[j2]]));

                        Tri3s.Add(new IndexTriangle(Vts2Int[Tmp0Bound[j]], Vts2Int[tmp[j2]], Vts2Int[tmp[j]]));
                    }
                    Tmp0Bound = tmp;



                }
                else
                {
                    Nodes.Add(mid);

                    if (!Vts2Int.ContainsKey(mid))
                    {
                        Vts2Int.Add(mid, Vts2Int.Count);
                    }
                    for (int j = 0; j < Tmp0Bound.Count; j++)
                    {
                        int j2 = j + 1;
                        if (j2 == Tmp0Bound.Count)
                        {
                            j2 -= Tmp0Bound.Count;
                        }
                        Tri3s.Add(new IndexTriangle(Vts2Int[Tmp0Bound[j]], Vts2Int[Tmp0Bound[j2]], Vts2Int[mid]));
                    }
                }

            }

            // Vts2Int values run 0..Count-1 in insertion order, so Points is filled with no gaps.
            var Points = new Point3D[Vts2Int.Count];

            foreach (var key in Vts2Int.Keys)
            {
                Points[Vts2Int[key]] = key;
            }


            Dictionary<Point3D, double> Bound2Dis = new Dictionary<Point3D, double>();
            for (int i = 0; i < bound.Count; i++)
            {
                // A repeated position keeps a single entry, since its distance is the same.
                Bound2Dis[bound[i]] = bound[i].DistanceTo(Center);
            }

            // Every point that is not a rim position is re-placed; rim points keep their
            // positions.
            Random ran = new Random();
            for (int i = 0; i < Points.Length; i++)
            {
                if (!Bound2Dis.ContainsKey(Points[i]))
                {
                    Dictionary<Point3D, double> invDistance = new Dictionary<Point3D, double>();
                    foreach (var item in Bound2Dis.Keys)
                    {
                        // Weights are inverse cube distances. E.g. rim radii 5 and 6 at distances
                        // 1 and 2 weigh 1 and 0.125, giving (5 + 0.75) / 1.125 ≈ 5.11.
                        invDistance.Add(item, 1.0 / (item.DistanceTo(Points[i]) * item.DistanceTo(Points[i]) * item.DistanceTo(Points[i])));
                    }

                    double invculate = 0;
                    foreach (var item in invDistance.Values)
                    {
                        invculate += item;
                    }
                    double curPos = 0;
                    foreach (var item in Bound2Dis.Keys)
                    {
                        curPos += Bound2Dis[item] * invDistance[item] / invculate;
                    }

                    // Places the point on the ray from Center through its flat position, at the
                    // blended radius. It then adds a random unit vector scaled to 5% of Distance,
                    // whose components are all non-negative, so each call gives a slightly
                    // different patch.
                    var inVector = new Vector3D(Center, Points[i]);
                    inVector.Normalize();
                    var Ran = new Vector3D(ran.NextDouble(), ran.NextDouble(), ran.NextDouble());
                    Ran.Normalize();
                    Points[i] = new Point3D(Center.X, Center.Y, Center.Z) + inVector * curPos + Ran * Distance * 0.05;
                }
            }

            return new ComputableMesh(new Mesh(Points, Tri3s.ToArray()));
        }
    }
}
