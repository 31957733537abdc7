/*
 * Wraps a mesh with its bounding sphere, centroid and number, and precomputes for each vertex the
 * indices of the other vertices that share a triangle with it; Area uses that list to spread
 * across the mesh.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cymeTo.Algorithm3D.Functional
{
    public sealed class BoundingMesh
    {
        public Mesh OriginalMesh { get; set; }
        public double BoundingSphereRadius { get; set; }
        public Point3D Centroid { get; set; }
        public string OriginalMeshNum { get; set; }
        public List<int>[] P2Points { get; set; }
        public int Num { get; set; } // Number of mesh

        public BoundingMesh(Point3D[] vertices, IndexTriangle[] triangles, 
            Point3D centroid, double radius, string num)
        {
            this.OriginalMesh = new Mesh(vertices, triangles);
            this.BoundingSphereRadius = radius;
            this.Centroid = centroid;
            this.OriginalMeshNum = "_"+ num;
            // A null string converts to 0 and a non-numeric string throws FormatException.
            this.Num = Convert.ToInt32(num);
            // The neighbour lists are computed once here and are not updated if OriginalMesh is
            // replaced later.
            this.P2Points = CalcP2Points(this.OriginalMesh);
        }

        private List<IndexTriangle>[] CalcP2Tri(Mesh mesh)
        {
            List<IndexTriangle>[] p2t = new List<IndexTriangle>[mesh.Vertices.Length];
            for (int i = 0; i < mesh.Vertices.Length; i++)
                p2t[i] = new List<IndexTriangle>(); 
            
            // Each triangle is appended to the list of each of its three corners.
            foreach (var tri in mesh.Triangles)
            {
                p2t[tri.V1].Add(tri);
                p2t[tri.V2].Add(tri);
                p2t[tri.V3].Add(tri);
            }
            return p2t;
        }

        private List<int>[] CalcP2Points(Mesh mesh)
        {
            List<IndexTriangle>[] p2t = CalcP2Tri(mesh);
            List<int>[] p2p = new List<int>[mesh.Vertices.Length];
            for (int i = 0; i < mesh.Vertices.Length; i++)
            { 
                p2p[i] = new List<int>(); 
                Dictionary<int, int> dict = new Dictionary<int, int>();
                // The vertex itself is seeded and removed afterwards, so it never appears among
                // its own neighbours; with triangles (0,1,2) and (0,2,3), vertex 0 gets {1,2,3}
                // and vertex 1 gets {0,2}.
                dict.Add(i, 0);
                for (int j = 0; j < p2t[i].Count; j++)
                {
                    if (!dict.ContainsKey(p2t[i][j].V1))
                        dict.Add(p2t[i][j].V1, 0);

                    if (!dict.ContainsKey(p2t[i][j].V2))
                        dict.Add(p2t[i][j].V2, 0);

                    if (!dict.ContainsKey(p2t[i][j].V3))
                        dict.Add(p2t[i][j].V3, 0);
                }
                // A vertex used by no triangle ends with an empty list.
                dict.Remove(i);
                foreach (var dd in dict.Keys)
                    p2p[i].Add(dd);
            }
            return p2p;
        }

    }
}
