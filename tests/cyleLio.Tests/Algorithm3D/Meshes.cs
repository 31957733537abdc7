/*
 * Builds small synthetic meshes for the tests: Box makes a closed 8-corner box of 12 triangles,
 * and Plate makes an open square grid. OpenBorder counts how many triangles use each undirected
 * edge and returns the vertices of edges used once. It also fails the calling test when any edge
 * is used more than twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.Algorithm3D
{
    /// <summary>Small synthetic meshes for the tests.</summary>
    internal static class Meshes
    {
        // Closed box, triangles wound outwards; vertex i = (x?1:0) + (y?2:0) + (z?4:0).
        public static Mesh Box(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            var v = new Point3D[8];
            for (int i = 0; i < 8; i++)
                v[i] = new Point3D((i & 1) == 0 ? x0 : x1, (i & 2) == 0 ? y0 : y1, (i & 4) == 0 ? z0 : z1);
            // Six faces of two triangles each, read three indices at a time; the first pair, 0-2-3
            // and 0-3-1, is the face at z0.
            int[] t = { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
            var tris = new IndexTriangle[12];
            for (int i = 0; i < 12; i++)
                tris[i] = new IndexTriangle(t[3 * i], t[3 * i + 1], t[3 * i + 2]);
            return new Mesh(v, tris);
        }

        // Open n x n grid in the plane X = x, spanning [0, size] in Y and Z.
        public static Mesh Plate(double x, int n, double size)
        {
            var v = new List<Point3D>();
            // Vertex index is j * n + i, with i stepping Y and j stepping Z; for n = 5 and size 4
            // the spacing is 1, so vertex 12 is (x, 2, 2), the middle.
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                    v.Add(new Point3D(x, size * i / (n - 1), size * j / (n - 1)));
            var tris = new List<IndexTriangle>();
            for (int j = 0; j < n - 1; j++)
                for (int i = 0; i < n - 1; i++)
                {
                    // Each cell is split along its a to a + n + 1 diagonal, giving 2 * (n - 1)^2
                    // triangles, 32 for n = 5.
                    int a = j * n + i;
                    tris.Add(new IndexTriangle(a, a + 1, a + n + 1));
                    tris.Add(new IndexTriangle(a, a + n + 1, a + n));
                }
            return new Mesh(v.ToArray(), tris.ToArray());
        }

        /// <summary>Vertices on edges that only one triangle uses: the mesh's open border.</summary>
        public static List<Point3D> OpenBorder(Point3D[] vertices, IndexTriangle[] triangles)
        {
            var edges = new Dictionary<Tuple<int, int>, int>();
            foreach (var t in triangles)
                foreach (var e in new[] { Tuple.Create(t.V1, t.V2), Tuple.Create(t.V2, t.V3), Tuple.Create(t.V3, t.V1) })
                {
                    // Ordering the pair makes both windings of a shared edge count under one key.
                    var key = e.Item1 < e.Item2 ? e : Tuple.Create(e.Item2, e.Item1);
                    edges[key] = edges.TryGetValue(key, out int n) ? n + 1 : 1;
                }
            Assert.All(edges.Values, n => Assert.InRange(n, 1, 2));
            // Distinct keeps a vertex once even when it lies on two open edges.
            return edges.Where(e => e.Value == 1).SelectMany(e => new[] { e.Key.Item1, e.Key.Item2 }).Distinct().Select(i => vertices[i]).ToList();
        }
    }
}
