/*
 * Wraps one tooth mesh as a pink ComputableMesh, finds its open rim as an ordered list of vertex
 * indices, and patches chosen stretches of that rim with generated fill meshes. The constructor
 * derives the rim, the mean of all vertices (center) and the mean of the rim vertices
 * (boundCenter). For an optional left and an optional right target point, CalcRepairBound picks
 * the rim run facing that point and stores its positions in leftBound or rightBound. Repair passes
 * those runs to Triangulation, merges the fill meshes into the tooth and rebuilds cmesh, so
 * CalcRepairBound must run first. ResetBoundary afterwards refreshes the rim from the new mesh.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;
using Point3D = devDept.Geometry.Point3D;

namespace cymeTo.DynamicGingiva
{
    // 单颗牙齿的模型表示。包含几何数据与演示所需的 viewport 引用。
    public class ToothModel
    {
        // Eyeshot 的视口布局（用于视图操作与渲染）
        private ViewportLayout eyeshot;

        // 几何数据（基于 devDept Geometry 的 Mesh 或可计算表示）
        private ComputableMesh cmesh;

        /// <summary>
        /// Rim vertex indices into cmesh, in the order GetLoopedLine returns them, or null when the
        /// constructor found no loop. CalcRepairBound and GetBoundaryPoints read cmesh by these
        /// indices, so the list must match the current cmesh.
        /// </summary>
        private List<int> boundary;

        /// <summary>
        /// Reads and writes the mesh held inside cmesh; GetMesh returns the same object.
        /// </summary>
        public devDept.Eyeshot.Entities.Mesh OriginMesh { get { return cmesh.Mesh; } set { cmesh.Mesh = value; } }

        public int ToothNum { get; set; }

        /// <summary>
        /// 牙齿中心
        /// </summary>
        public Point3D center = new Point3D();

        private Vector3D upVec = new Vector3D();

        private Point3D boundCenter = new Point3D();

        /// <summary>
        /// Starts empty, so calling Repair without an earlier CalcRepairBound passes empty lists
        /// and Triangulation builds no fill for that side. Triangulation.GetherRepair appends
        /// gap-closing points to this same list object.
        /// </summary>
        private List<Point3D> leftBound = new List<Point3D>();

        private List<Point3D> rightBound = new List<Point3D>();

        /// <summary>
        /// Null until CalcRepairBound receives a non-null left point. Repair adds the left fill
        /// mesh only once this is set, and it stays set across later calls.
        /// </summary>
        private Vector3D leftVec;

        private Vector3D rightVec;

        public ToothModel(ViewportLayout eyeshot, devDept.Eyeshot.Entities.Mesh mesh)
        {
            this.eyeshot = eyeshot;

            // Copies the input positions with a pink colour per vertex and reuses the triangles
            // unchanged, so vertex indices in cmesh match the input mesh.
            PointRGB[] points = new PointRGB[mesh.Vertices.Length];
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                points[i] = new PointRGB(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z, System.Drawing.Color.Pink);
            }

            var set1 = new Dictionary<int, int>();
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                set1.Add(i, 0);
            }

            for (int i = 0; i < mesh.Triangles.Length; i++)
            {
                var t = mesh.Triangles[i];
                if (set1.ContainsKey(t.V1))
                {
                    set1.Remove(t.V1);
                }
                if (set1.ContainsKey(t.V2))
                {
                    set1.Remove(t.V2);
                }
                if (set1.ContainsKey(t.V3))
                {
                    set1.Remove(t.V3);
                }
            }

            var tris = mesh.Triangles;
            var colored = new devDept.Eyeshot.Entities.Mesh(points, tris);
            cmesh = new ComputableMesh(colored);
            
            // GetBoundary collects candidate rim vertices, and GetLoopedLine then orders them into
            // one loop or yields null. On null, center, boundCenter and upVec keep their zero
            // defaults.
            boundary = GetBoundary();
            boundary = ComputableMesh.GetLoopedLine(cmesh, boundary);
            if (boundary != null)
            {
                // center averages every input vertex and boundCenter only the rim vertices, so
                // upVec points from the vertex mean toward the rim mean.
                center = new Point3D(0, 0, 0);
                for (int i = 0; i < mesh.Vertices.Length; i++)
                {
                    center = center + mesh.Vertices[i];
                }
                center = center / mesh.Vertices.Length;

                boundCenter = new Point3D(0, 0, 0);
                for (int i = 0; i < boundary.Count; i++)
                {
                    boundCenter = boundCenter + mesh.Vertices[boundary[i]];
                }
                boundCenter = boundCenter / boundary.Count;

                upVec = new Vector3D(center, boundCenter);
                upVec.Normalize();
            }

        }

        /// <summary>
        /// 获取牙齿的边界点
        /// </summary>
        /// <returns>
        /// 返回牙齿的边界点
        /// </returns>
        public List<Point3D> GetBoundaryPoints()
        {
            // A missing rim and an empty rim both give null, so callers never receive an empty
            // list.
            if (boundary == null)
            {
                return null;
            }
            else if (boundary.Count == 0)
            {
                return null;
            }

            List<Point3D> lists = new List<Point3D>();
            for (int i = 0; i < this.boundary.Count; i++)
            {
                lists.Add(cmesh.Vertices[boundary[i]]);
            }
            return lists;
        }

        /// <summary>
        /// Precondition: boundary is non-null and non-empty, since boundary[0] is read for each
        /// non-null side. For each side, the rim vertex whose direction from center best matches
        /// the direction to the given point becomes the seed. The run grown around that seed goes
        /// through GetConnectedLine before its positions are stored. A null point leaves that
        /// side's previous bound and vector as they were.
        /// </summary>
        public void CalcRepairBound(Point3D left, Point3D right)
        {
            upVec = new Vector3D(center, boundCenter);
            upVec.Normalize();

            // 找到左右两个需要被处理的边界
            if (left != null)
            {
                leftVec = new Vector3D(center, left);
                leftVec.Normalize();
                int mid = 0;

                // 寻找最接近左边界向量的点

                Vector3D tmpUp = new Vector3D(center, cmesh.Vertices[boundary[0]]);
                tmpUp.Normalize();
                double tmpIntersection = Vector3D.Dot(tmpUp, leftVec);

                // Maximises the cosine between unit directions. Seeding with index 0's value and
                // using a strict < means ties keep the earliest index; e.g. cosines 0.2, 0.9, 0.9
                // give mid = 1.
                for (int i = 0; i < boundary.Count; i++)
                {
                    Vector3D tmp = new Vector3D(center, cmesh.Vertices[boundary[i]]);
                    tmp.Normalize();
                    if (tmpIntersection < Vector3D.Dot(tmp, leftVec))
                    {
                        mid = i;
                        tmpIntersection = Vector3D.Dot(tmp, leftVec);
                    }
                }

                List<int> connectedBoundLeft = new List<int>();
                int first = mid;
                int second = mid;

                Vector3D boundVec = new Vector3D(center, cmesh.Vertices[boundary[mid]]);
                boundVec.Normalize();

                // Grows the run from mid both ways around the closed loop; each side stops, set to
                // -1, at its first vertex more than 60 degrees from the mid direction, or both stop
                // once the run covers the whole loop, so the run stays contiguous.
                while ((first != -1 || second != -1) && connectedBoundLeft.Count < boundary.Count)
                {
                    // Seed step: adds boundary[mid] and moves both cursors one step outward with
                    // wrapping, so mid 0 in a 10-vertex rim gives first 1 and second 9.
                    if (first == second && connectedBoundLeft.Count == 0)
                    {
                        Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[first]]);
                        vec.Normalize();

                        connectedBoundLeft.Add(boundary[first]);

                        first++;
                        second--;

                        if (first >= boundary.Count)
                        {
                            first -= boundary.Count;
                        }

                        if (second < 0)
                        {
                            second += boundary.Count;
                        }

                    }
                    else
                    {
                        if (first != -1)
                        {
                            Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[first]]);
                            vec.Normalize();

                            double angle = Math.Acos(Vector3D.Dot(vec, boundVec));

                            // Compares against the seed direction, not the neighbouring vertex, so
                            // a side stops at its first vertex beyond 60 degrees even if later
                            // vertices turn back within range.
                            if (Math.Acos(Vector3D.Dot(vec, boundVec)) < Math.PI / 3)
                            {
                                connectedBoundLeft.Add(boundary[first]);

                                first++;
                                if (first >= boundary.Count)
                                {
                                    first -= boundary.Count;
                                }

                            }
                            else
                            {
                                first = -1;
                            }
                        }

                        // The count check stops the backward side once the forward side has taken
                        // the last vertex. With 10 rim vertices and mid 0, after four rounds first
                        // and second both reach 5; the forward side adds it to reach 10, and the
                        // backward side must not add it again.
                        if (second != -1 && connectedBoundLeft.Count < boundary.Count)
                        {
                            Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[second]]);
                            vec.Normalize();
                            if (Math.Acos(Vector3D.Dot(vec, boundVec)) < Math.PI / 3)
                            {
                                // Inserting at the front keeps the run ordered from its backward
                                // end to its forward end.
                                connectedBoundLeft.Insert(0, boundary[second]);
                                second--;
                                if (second < 0)
                                {
                                    second += boundary.Count;
                                }
                            }
                            else
                            {
                                second = -1;
                            }
                        }
                    }
                }

                leftBound = new List<Point3D>();
                connectedBoundLeft = ComputableMesh.GetConnectedLine(cmesh, connectedBoundLeft);

                for (int i = 0; i < connectedBoundLeft.Count; i++)
                {
                    leftBound.Add(cmesh.Mesh.Vertices[connectedBoundLeft[i]]);
                }
            }

            // Mirrors the left side's seed search and growth, using rightVec, connectedBoundRight
            // and rightBound.
            if (right != null)
            {
                rightVec = new Vector3D(center, right);
                rightVec.Normalize();
                int mid = 0;

                Vector3D tmpUp = new Vector3D(center, cmesh.Vertices[boundary[0]]);
                tmpUp.Normalize();

                double tmpIntersection = Vector3D.Dot(tmpUp, rightVec);

                // 寻找最接近右边界向量的点
                for (int i = 0; i < boundary.Count; i++)
                {
                    Vector3D tmp = new Vector3D(center, cmesh.Vertices[boundary[i]]);
                    tmp.Normalize();
                    if (tmpIntersection < Vector3D.Dot(tmp, rightVec))
                    {
                        mid = i;
                        tmpIntersection = Vector3D.Dot(tmp, rightVec);
                    }
                }
                List<int> connectedBoundRight = new List<int>();
                Vector3D boundVec = new Vector3D(center, cmesh.Vertices[boundary[mid]]);
                boundVec.Normalize();

                int first = mid;
                int second = mid;

                while ((first != -1 || second != -1) && connectedBoundRight.Count < boundary.Count)
                {
                    if (first == second && connectedBoundRight.Count == 0)
                    {
                        Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[first]]);
                        vec.Normalize();

                        connectedBoundRight.Add(boundary[first]);

                        first++;
                        second--;

                        if (first >= boundary.Count)
                        {
                            first -= boundary.Count;
                        }

                        if (second < 0)
                        {
                            second += boundary.Count;
                        }

                    }
                    else
                    {
                        if (first != -1)
                        {
                            Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[first]]);
                            vec.Normalize();

                            if (Math.Acos(Vector3D.Dot(vec, boundVec)) < Math.PI / 3)
                            {
                                connectedBoundRight.Add(boundary[first]);

                                first++;
                                if (first >= boundary.Count)
                                {
                                    first -= boundary.Count;
                                }
                            }
                            else
                            {
                                first = -1;
                            }
                        }

                        if (second != -1 && connectedBoundRight.Count < boundary.Count)
                        {
                            Vector3D vec = new Vector3D(center, cmesh.Vertices[boundary[second]]);
                            vec.Normalize();
                            if (Math.Acos(Vector3D.Dot(vec, boundVec)) < Math.PI / 3)
                            {
                                connectedBoundRight.Insert(0, boundary[second]);
                                second--;
                                if (second < 0)
                                {
                                    second += boundary.Count;
                                }
                            }
                            else
                            {
                                second = -1;
                            }
                        }
                    }
                }

                rightBound = new List<Point3D>();
                connectedBoundRight = ComputableMesh.GetConnectedLine(cmesh, connectedBoundRight);

                for (int i = 0; i < connectedBoundRight.Count; i++)
                {
                    rightBound.Add(cmesh.Vertices[connectedBoundRight[i]]);
                }
            }
        }

        /// <summary>
        /// Builds fill meshes from the stored runs. A side contributes a mesh only when its vector
        /// was set by an earlier CalcRepairBound.
        /// </summary>
        public void Repair()
        {
            var mesh = cmesh;
            Triangulation triangulation = new Triangulation(mesh, rightBound, leftBound);

            List<ComputableMesh> meshes = new List<ComputableMesh>() { mesh };

            if (leftVec != null)
            {
                meshes.Add(triangulation.LeftMesh);
            }

            if (rightVec != null)
            {
                meshes.Add(triangulation.RightMesh);
            }

            // The merged mesh is rebuilt with every vertex pink and replaces cmesh. boundary keeps
            // its old indices until ResetBoundary runs.
            mesh = ComputableMesh.MergeMesh(meshes.ToArray(), true);

            // 修改颜色
            PointRGB[] points = new PointRGB[mesh.Mesh.Vertices.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new PointRGB(mesh.Mesh.Vertices[i].X, mesh.Mesh.Vertices[i].Y, mesh.Mesh.Vertices[i].Z, System.Drawing.Color.Pink);
            }

            devDept.Eyeshot.Entities.Mesh newMesh = new devDept.Eyeshot.Entities.Mesh(points, mesh.Mesh.Triangles);
            cmesh = new ComputableMesh(newMesh);
        }

        /// <summary>
        /// Lists a vertex when ComputableMesh.GetLoopedLine returns null for its p2Points entry.
        /// The result is in ascending index order; the constructor passes it through GetLoopedLine
        /// to order it.
        /// </summary>
        public List<int> GetBoundary()
        {
            List<int> res = new List<int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (ComputableMesh.GetLoopedLine(cmesh, cmesh.p2Points[i]) == null)
                {
                    res.Add(i);
                }
            }
            return res;
        }

        public devDept.Eyeshot.Entities.Mesh GetMesh()
        {
            return cmesh.Mesh;
        }

        /// <summary>
        /// Passes every vertex of cmesh to ComputableMesh.ColorNode with the given components; the
        /// Color overload below does the same with color.R, G and B.
        /// </summary>
        public void SetToothColor(byte r, byte g, byte b)
        {
            for(int i = 0; i < cmesh.Vertices.Length; i++)
            {
                ComputableMesh.ColorNode(cmesh.Vertices[i], r, g, b);
            }
        }

        public void SetToothColor(System.Drawing.Color color)
        {
            for(int i = 0; i < cmesh.Vertices.Length; i++)
            {
                ComputableMesh.ColorNode(cmesh.Vertices[i], color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// Takes the rim from cmesh.Bound after ResetBound. It skips the GetLoopedLine ordering the
        /// constructor applies and does not recompute center or boundCenter.
        /// </summary>
        public void ResetBoundary()
        {
            cmesh.ResetBound();
            boundary = cmesh.Bound.ToList();
        }

    }
}
