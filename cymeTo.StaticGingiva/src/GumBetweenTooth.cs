/*
 * Builds a triangle mesh that fills the gap between two neighbouring tooth meshes. For each tooth,
 * the given gum boundary points that are also mesh boundary vertices supply two end points, and a
 * quadratic Bezier arch between them is drawn in a local frame built from the tooth's mean normal,
 * sampled, and projected back onto the tooth surface. The two point chains are trimmed to equal
 * length, and the left chain is reversed if needed so its first point is nearest the right chain's
 * first point. Each matching pair is joined by an interpolated straight line, and consecutive
 * lines are stitched into triangle strips. The strips are merged into the mesh that MidGum
 * exposes; all of this runs once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Outsource.MeshAlgorithm;

namespace cymeTo.StaticGingiva
{
    class GumBetweenTooth
    {
        /// <summary>
        /// Set only by the constructor; it stays null when there are fewer than two point pairs,
        /// because Triangulation then has no strips to merge.
        /// </summary>
        ComputableMesh midGum;

        public ComputableMesh MidGum
        {
            get { return this.midGum; }
        }
        
        /// <summary>
        /// 无坐标系调整的版本
        /// </summary>
        /// <param name="lmesh">左侧牙齿</param>
        /// <param name="rmesh">右侧牙齿</param>
        /// <param name="lupbound">左侧牙齿牙龈边界</param>
        /// <param name="rupbound">右侧牙齿牙龈边界</param>
        public GumBetweenTooth(ComputableMesh lmesh, ComputableMesh rmesh, List<Point3D> lupbound, List<Point3D> rupbound, Vector3D ZAxis)
        {
            // Each list keeps only the boundary points that match a mesh boundary vertex;
            // fittingcurve reads entries 0 and 1, so each tooth needs at least two matches.
            List<Point3D> lEndPoint = calEndPoint(lmesh, lupbound);
            List<Point3D> rEndPoint = calEndPoint(rmesh, rupbound);

            // Each returned chain starts with end point 0 and ends with end point 1, with the
            // projected arch samples in between.
            List<Point3D> rp = fittingcurve(rmesh, rEndPoint, ZAxis);
            List<Point3D> lp = fittingcurve(lmesh, lEndPoint, ZAxis);
            // The longer chain drops gap points at spread-out positions so the chains pair one to
            // one, e.g. 10 vs 8 points: gap 2 removes index 2*10/3=6, then 1*9/3=3 from the
            // shrunken list.
            int gap = rp.Count - lp.Count;
            if (gap > 0) {
                for (int i = 0; i < gap; i++) {
                    rp.RemoveAt((gap - i) * rp.Count / (gap + 1));
                }
            }
            else if (gap < 0) {
                gap = -1 * gap;
                for (int i = 0; i < gap; i++) {
                    lp.RemoveAt((gap - i) * lp.Count / (gap + 1));
                }
            }

            // Reverses the left chain so that pair 0 joins the two ends that lie closest together
            // instead of crossing over.
            if (rp[0].DistanceTo(lp[0]) > rp[0].DistanceTo(lp[lp.Count - 1])) {
                lp.Reverse();
            }

            midGum = Triangulation(lp, rp);
        }

        //连接三角化
        private ComputableMesh Triangulation(List<Point3D> lps, List<Point3D> rps)
        {
            List<ComputableMesh> ms = new List<ComputableMesh>();
            List<List<Point3D>> ppts = new List<List<Point3D>>();
            // Each pair becomes a polyline: left point, interior points no more than 0.1 apart,
            // right point. Pairs that lie farther apart get more points.
            for (int i = 0; i < lps.Count; i++)
            {
                List<Point3D> temp = new List<Point3D>();
                temp.Add(lps[i]);
                temp.AddRange(InterpolateLine(lps[i], rps[i], 0.1));
                temp.Add(rps[i]);
                ppts.Add(temp);
            }
            // triangulation expects its first argument to be the shorter polyline, so each
            // neighbouring pair is passed shorter first.
            for (int i = 0; i < ppts.Count - 1; i++)
            {
                if (ppts[i].Count <= ppts[i + 1].Count)
                {
                    ms.Add(triangulation(ppts[i], ppts[i + 1]));
                }
                else
                {
                    ms.Add(triangulation(ppts[i + 1], ppts[i]));
                }
            }
            if (ms.Count == 0) {
                return null;
            }
            return ComputableMesh.MergeMesh(ms.ToArray());
        }

        /// <summary>
        /// Stitches two polylines into one strip; pl1 must not be longer than pl2. Vertices are pl1
        /// at indices 0..n1-1 followed by pl2 at n1.., and the strip has n1+n2-2 triangles.
        /// </summary>
        private ComputableMesh triangulation(List<Point3D> pl1, List<Point3D> pl2) {
            List<Point3D> ps = new List<Point3D>();
            List<IndexTriangle> its = new List<IndexTriangle>();

            ps.AddRange(pl1);
            ps.AddRange(pl2);

            // The extra pl2 segments are split between fans at both ends, e.g. n1=3, n2=6: gap 3,
            // one triangle fanned from pl1[0], two quad steps (four triangles) in the middle, and
            // two triangles fanned from pl1[2].
            int gap = pl2.Count - pl1.Count;
            int temp = pl1.Count;
            // Fan from pl1[0] over the first gap/2 segments of pl2.
            for (int i = 0; i < gap/2; i++)
            {
                its.Add(new IndexTriangle(0, temp + i + 1, temp + i));
            }
            // Middle section: each pl2 segment from i to i+1 pairs with the pl1 segment shifted
            // back by gap/2 and forms a quad split into two triangles.
            for (int i = gap/2; i < pl2.Count - (gap - gap/2) - 1; i++)
            {
                its.Add(new IndexTriangle(temp + i, i - gap / 2, temp + i + 1));
                its.Add(new IndexTriangle(i - gap / 2, i - gap / 2 + 1, temp + i + 1));
            }
            // Fan from the last pl1 vertex over the remaining gap - gap/2 segments of pl2.
            for (int i = pl2.Count - (gap - gap / 2) - 1; i < pl2.Count - 1; i++)
            {
                its.Add(new IndexTriangle(temp + i, temp - 1, temp + i + 1));
            }

            return new ComputableMesh(new Mesh(ps.ToArray(), its.ToArray()));
        }

        //线性插值 间距不大于gap
        private List<Point3D> InterpolateLine(Point3D p1, Point3D p2, double gap)
        {
            // Points closer than gap need no interior points, so the polyline is just the two
            // ends.
            if (p1.DistanceTo(p2) < gap)
            {
                return new List<Point3D>();
            }
            // The line is cut into equal pieces and only the piece-1 interior points are returned,
            // e.g. length 0.35, gap 0.1: piece 4, spacing 0.0875, three points.
            int piece = (int)Math.Floor(p1.DistanceTo(p2) / gap) + 1;
            List<Point3D> result = new List<Point3D>();
            Vector3D line = new Vector3D(p1, p2);
            double length = line.Length / piece;
            line.Normalize();
            for (int i = 0; i < piece - 1; i++)
            {
                result.Add(p1 + (i + 1) * length * line);
            }
            return result;
        }

        /// <summary>
        /// 寻找口腔坐标系。原点为牙齿边界点；y轴由两个原点组成，指向左侧牙齿；
        /// x轴由y轴和牙齿法向量叉乘得到；且x轴和y轴只能朝向外侧牙齿，也就是和p1，p2的y轴方向保持一致；z轴为x轴和y轴叉乘而来。
        /// </summary>
        /// <param name="m_mesh">牙齿网格</param>
        /// <param name="p1">边界点1</param>
        /// <param name="p2">边界点2</param>
        /// <returns></returns>
        private LocalAxis calAxis(ComputableMesh m_mesh, Point3D p1, Point3D p2, Vector3D global_Z)
        {
            // The frame is orthogonal: x is perpendicular to the mean normal and to y, and z = y ×
            // x is perpendicular to both. This fails if the normal is parallel to p1→p2.
            Vector3D normal = getNormal(m_mesh);
            normal.Normalize();
            Vector3D yAxis = new Vector3D(p1, p2);
            Vector3D xAxis = Vector3D.Cross(normal, yAxis);

            //如果x轴指向里侧牙齿，修正
            if(Vector3D.Dot(xAxis,global_Z) > 0)
            {
                xAxis = -1 * xAxis;
            }
            Vector3D zAxis = Vector3D.Cross(yAxis, xAxis);
            yAxis.Normalize();
            xAxis.Normalize();
            zAxis.Normalize();
            // Origin p1, with the normalized vectors passed in the order y, x, z.
            return new LocalAxis(p1, yAxis, xAxis, zAxis);
        }
        
        /// <summary>
        /// 在三角网格非边界顶点集中寻找与p距离最近的点
        /// </summary>
        /// <param name="p"></param>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private Point3D calNewPoint(Point3D p, ComputableMesh mesh)
        {
            //非边界点
            List<Point3D> pts = new List<Point3D>();
            List<int> bound = new List<int>();

            //标记边界
            Dictionary<int, int> isbBound = new Dictionary<int, int>();
            // The mesh needs at least one vertex outside Bound; otherwise c stays -1 and pts[c]
            // fails.
            foreach(int point in mesh.Bound)
            {
                isbBound.Add(point, 0);
            }

            //填入非边界点集
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                if (!isbBound.ContainsKey(i))
                {
                    pts.Add(mesh.Vertices[i]);
                }
            }

            //求最近点
            double min = double.MaxValue;
            int c = -1;
            // Linear scan; ties keep the earlier vertex.
            for(int i = 0; i < pts.Count; i++)
            {
                if(pts[i].DistanceTo(p) < min)
                {
                    min = pts[i].DistanceTo(p);
                    c = i;
                }
            }

            return pts[c];
        }

        private List<Point3D> fittingcurve(ComputableMesh m_mesh, List<Point3D> bp, Vector3D global_Z, double height = 1.5) {
            // The two end points are moved to their nearest non-boundary vertices before the arch
            // is built.
            Point3D P1 = calNewPoint(bp[0], m_mesh);
            Point3D P2 = calNewPoint(bp[1], m_mesh);
            LocalAxis ax = calAxis(m_mesh, P1, P2, global_Z);

            Point3D Originp1 = ax.GlobalToLocal(P1);
            Point3D Originp2 = ax.GlobalToLocal(P2);
            // The third control point lifts the midpoint by height along the local second
            // coordinate, so the arch bulges that way by about half of height (0.75 for the
            // default 1.5) at its middle.
            Point3D Originp3 = (Originp1 + Originp2) / 2 + new Point3D(0, height, 0);
            List<Point3D> cp = new List<Point3D>();
            cp.Add(Originp1);
            cp.Add(Originp3);
            cp.Add(Originp2);

            List<Point3D> np = CreateBezier(cp);

            // Every fifth subdivision point is kept, plus the last one, so the arch still ends at
            // its end control point; the dictionary keeps each equal point once.
            Dictionary<Point3D, int> dpo = new Dictionary<Point3D, int>();
            //每5个点取一个
            for (int i = 0; i < np.Count; i++)
            {
                if (i % 5 == 0)
                {
                    dpo.Add(np[i], 0);
                }
            }
            if (!dpo.ContainsKey(np[np.Count - 1]))
            {
                dpo.Add(np[np.Count - 1], 0);
            }

            List<Point3D> nplist = Projection(m_mesh, dpo.Keys.ToList(), ax);
            // The original boundary points bracket the projected chain, so the chain touches the
            // tooth boundary itself.
            nplist.Insert(0, bp[0]);
            nplist.Add(bp[1]);

            return nplist;
        }
        

        /// <summary>
        /// 投影
        /// </summary>
        /// <param name="Mesh"></param>
        /// <param name="nplist"></param>
        /// <param name="Axis"></param>
        /// <returns></returns>
        private List<Point3D> Projection(ComputableMesh Mesh, List<Point3D> nplist, LocalAxis Axis)
        {
            List<IndexTriangle> its = new List<IndexTriangle>();
            List<Point3D> pts = new List<Point3D>();

            //边界邻域点
            Dictionary<int, int> bound = new Dictionary<int, int>();
            //边界点
            Dictionary<int, int> np_bound = new Dictionary<int, int>();

            foreach (int point in Mesh.Bound)
            {
                np_bound.Add(point, 0);
            }
            foreach (int p in Mesh.Bound)
            {
                List<int> nps = Mesh.NeighboorhoodPoints(p, 1);
                for (int i = 0; i < nps.Count; i++)
                {
                    if (!np_bound.ContainsKey(nps[i]) && !bound.ContainsKey(nps[i]))
                    {
                        bound.Add(nps[i], 0);
                    }
                }
            }

            //建立点集(局部坐标系下)
            for (int i = 0; i < Mesh.Vertices.Length; i++)
            {
                Point3D p = Axis.GlobalToLocal(Mesh.Vertices[i]);
                p.Z = 0;
                pts.Add(p);
            }

            //筛选出有效三角面片
            foreach (IndexTriangle it in Mesh.Triangles)
            {
                if (!np_bound.ContainsKey(it.V1) && !np_bound.ContainsKey(it.V2) && !np_bound.ContainsKey(it.V3))
                {
                    its.Add(it);
                }
            }

            //对所有控制点在三角面片上找到投影的下标
            int[] pindex = new int[nplist.Count];
            // For each sample, pindex holds the first triangle that contains it in the flattened
            // frame, or -1.
            for (int i = 0; i < nplist.Count; i++)
            {
                bool foundTriangle = false;
                for (int j = 0; j < its.Count; j++)
                {
                    Point3D p1 = pts[its[j].V1];
                    Point3D p2 = pts[its[j].V2];
                    Point3D p3 = pts[its[j].V3];
                    if (check_in(nplist[i], p1, p2, p3))
                    {
                        pindex[i] = j;
                        foundTriangle = true;
                        break;
                    }
                }
                if (!foundTriangle)
                {
                    pindex[i] = -1;
                }
            }

            List<Point3D> plist = new List<Point3D>();
            //起点直接投影
            plist.Add(Axis.LocalToGlobal(nplist[0]));

            //中间点
            for (int i = 1; i < nplist.Count - 1; i++)
            {
                // A sample over a triangle is moved along the frame's z axis onto that triangle's
                // plane in global coordinates.
                if (pindex[i] >= 0)
                {
                    Point3D p = new Point3D();
                    Point3D p1 = Mesh.Vertices[its[pindex[i]].V1];
                    Point3D p2 = Mesh.Vertices[its[pindex[i]].V2];
                    Point3D p3 = Mesh.Vertices[its[pindex[i]].V3];
                    Point3D p0 = Axis.LocalToGlobal(nplist[i]);
                    p = getP(p0, p1, p2, p3, Axis.zAxis);
                    plist.Add(p);
                }
                else
                {
                    // With no containing triangle, the nearest fallback vertex in the flattened
                    // frame is used; this needs a non-empty bound set.
                    double distance = double.MaxValue;
                    int min = -1;
                    foreach (int j in bound.Keys)
                    {
                        if (pts[j].DistanceTo(nplist[i]) < distance)
                        {
                            min = j;
                            distance = pts[j].DistanceTo(nplist[i]);
                        }
                    }
                    plist.Add(Mesh.Vertices[min]);
                }
            }

            //终点直接投影
            plist.Add(Axis.LocalToGlobal(nplist[nplist.Count - 1]));

            return plist;
        }

        /// <summary>
        /// 计算牙齿所有点法向量的均值
        /// </summary>
        /// <param name="m_mesh">牙齿网格</param>
        /// <returns></returns>
        private Vector3D getNormal(ComputableMesh m_mesh)
        {
            Vector3D normal = new Vector3D();
            // Plain average of per-vertex normals, not unit length; calAxis normalizes it.
            foreach (Vector3D itr in m_mesh.NormalOfPoint)
            {
                normal = normal + itr;
            }
            normal = normal / m_mesh.NormalOfPoint.Length;
            return normal;
        }

        /// <summary>
        /// 参数方程计算投影点，x，y投影在网格xoy平面上，z投影始终在网格上
        /// </summary>
        /// <param name="p">插值点</param>
        /// <param name="a">三角形顶点</param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="normal">插值点的法向量</param>
        /// <returns></returns>
        private Point3D getP(Point3D p, Point3D a, Point3D b, Point3D c, Vector3D normal)
        {
            Vector3D ab = new Vector3D(a, b);
            ab.Normalize();
            Vector3D ac = new Vector3D(a, c);
            ac.Normalize();
            // t is the plane normal; its length does not matter, because dt is a ratio in which t
            // cancels.
            Vector3D t = Vector3D.Cross(ab, ac);           
            // Solves (p + dt*normal - a)·t = 0 for dt, giving where the line through p along
            // normal meets the triangle's plane. normal must not lie in that plane.
            double dt = ((a.X - p.X) * t.X + (a.Y - p.Y) * t.Y + (a.Z - p.Z) * t.Z) / (t.X * normal.X + t.Y * normal.Y + t.Z * normal.Z);
            return p + normal * dt;
        }

        /// <summary>
        /// 判断p点是否在a,b,c构成的三角形内
        /// </summary>
        /// <param name="p"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private bool check_in(Point3D p, Point3D a, Point3D b, Point3D c)
        {
            Vector3D ab = new Vector3D(a, b);
            Vector3D ac = new Vector3D(a, c);
            Vector3D pa = new Vector3D(p, a);
            Vector3D pb = new Vector3D(p, b);
            Vector3D pc = new Vector3D(p, c);
            // All cross-product lengths are doubled areas; p is inside, or on an edge, exactly
            // when the three sub-triangle areas add up to the whole within 1e-10. A point off the
            // triangle's plane makes the sum too large.
            double abc = Vector3D.Cross(ab, ac).Length;
            double pab = Vector3D.Cross(pa, pb).Length;
            double pbc = Vector3D.Cross(pb, pc).Length;
            double pca = Vector3D.Cross(pa, pc).Length;
            if (Math.Abs(abc - pab - pca - pbc) < Math.Pow(10, -10))
            {
                return true;
            }
            return false;
        }

        private List<Point3D> CreateBezier(List<Point3D> vs)
        {
            // Recursion stops once every control point is within 0.5 of the first one; those
            // control points then stand in for the curve piece.
            Boolean isSingleP = true;
            for (int i = 1; i < vs.Count; i++)
            {
                if (vs[0].DistanceTo(vs[i]) > 0.5)
                {
                    isSingleP = false;
                    break;
                }
            }
            if (isSingleP)
            {
                Dictionary<Point3D, int> ps = new Dictionary<Point3D, int>();
                foreach (Point3D p in vs)
                {
                    if (!ps.ContainsKey(p))
                        ps.Add(p, 0);
                }
                return ps.Keys.ToList();
            }
            else
            {
                List<Point3D> left = new List<Point3D>();
                List<Point3D> right = new List<Point3D>();
                List<Point3D> nvs = new List<Point3D>(vs);

                left.Add(nvs[0]);
                right.Add(nvs[nvs.Count - 1]);

                // De Casteljau subdivision at t=0.5: left collects the first point of each
                // averaging level and right the last, giving the control polygons of the two
                // half-curves.
                while (nvs.Count != 1)
                {
                    List<Point3D> n = new List<Point3D>();
                    for (int i = 0; i < nvs.Count - 1; i++)
                    {
                        n.Add((nvs[i] + nvs[i + 1]) / 2);
                    }
                    nvs = n;

                    left.Add(nvs[0]);
                    right.Add(nvs[nvs.Count - 1]);
                }
                // Reversed so the right half runs from the curve midpoint to the original end
                // point, matching the left half's direction.
                right.Reverse();
                Dictionary<Point3D, int> pslist = new Dictionary<Point3D, int>();
                // Left half points come first, then right half points; the shared midpoint and
                // other equal points are kept once through the dictionary.
                foreach (Point3D p in CreateBezier(left))
                {
                    if (!pslist.ContainsKey(p))
                        pslist.Add(p, 0);
                }
                foreach (Point3D p in CreateBezier(right))
                {
                    if (!pslist.ContainsKey(p))
                        pslist.Add(p, 0);
                }

                return pslist.Keys.ToList();
            }
        }

        private List<Point3D> calEndPoint(ComputableMesh mesh, List<Point3D> bound)
        {
            List<Point3D> result = new List<Point3D>();
            Dictionary<Point3D, int> boundpoints = new Dictionary<Point3D, int>();
            // Looks up the positions of the mesh's boundary vertices, then keeps the input points
            // that equal one of them, in input order.
            for (int i = 0; i < mesh.Bound.Length; i++)
            {
                boundpoints.Add(mesh.Vertices[mesh.Bound[i]], 0);
            }
            for (int i = 0; i < bound.Count; i++)
            {
                if (boundpoints.ContainsKey(bound[i]))
                {
                    result.Add(bound[i]);
                }
            }
            return result;
        }
    }
}
