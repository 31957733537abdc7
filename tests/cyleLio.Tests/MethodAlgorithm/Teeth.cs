using System;
using System.Collections.Generic;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;

namespace cyleLio.Tests.MethodAlgorithm
{
    /// <summary>
    /// Small teeth fed into IODataBuffer the way cyleLio's DesignDataBuffer feeds it
    /// (CreateSingleTooth, then feature points as vertex indices).
    /// Arch: incisors at -Y, Z up; upper teeth extrude along -Z, lower along +Z.
    /// Slot 0 (1.8) and slot 31 (4.8) sit at x = -W/2, slot 15 (2.8) and slot 16 (3.8) at +W/2.
    /// </summary>
    internal static class Teeth
    {
        public const double W = 40, D = 30;

        public static IODataBuffer FreshBuffer()
        {
            IODataBuffer.Instance = null;
            return IODataBuffer.Instance;
        }

        public static Point3D ArchPoint(int slot)
        {
            int k = slot < 16 ? slot : 31 - slot;
            double x = -W / 2 + k * W / 15;
            return new Point3D(x, -D * (1 - 4 * x * x / (W * W)), slot < 16 ? 0 : -1);
        }

        /// <summary>A tetrahedron whose vertex 0 is the FA point p.</summary>
        public static Tooth Tetra(int slot, Point3D p, Vector3D z, Vector3D x)
        {
            Point3D[] v = { p, p + new Vector3D(-0.5, 0.5, 1), p + new Vector3D(0.5, 0.5, 1), p + new Vector3D(0, 1, -0.5) };
            return Add(slot, v, p, z, x, FeaturePoints.FacialAxisPoint, p);
        }

        /// <summary>Every tooth of both arches, FA point on the arch.</summary>
        public static Tooth[] FullArch()
        {
            FreshBuffer();
            for (int s = 0; s < 32; s++)
                Tetra(s, ArchPoint(s), new Vector3D(0, 0, s < 16 ? -1 : 1), new Vector3D(0, -1, 0));
            return IODataBuffer.Instance.ToothList;
        }

        /// <summary>Axis-aligned box (corners only) with the given centre and half sizes.</summary>
        public static Tooth Box(int slot, Point3D c, double hx, double hy, double hz, params object[] features)
        {
            var v = Algorithm3D.Meshes.Box(c.X - hx, c.Y - hy, c.Z - hz, c.X + hx, c.Y + hy, c.Z + hz).Vertices;
            return Add(slot, v, c, new Vector3D(0, 0, slot < 16 ? -1 : 1), new Vector3D(0, -1, 0), features);
        }

        /// <summary>A tooth whose vertices are just the given points (name, point pairs follow).</summary>
        public static Tooth Points(int slot, Point3D o, params object[] features)
        {
            var v = new List<Point3D>();
            for (int i = 1; i < features.Length; i += 2) v.Add((Point3D)features[i]);
            return Add(slot, v.ToArray(), o, new Vector3D(0, 0, slot < 16 ? -1 : 1), new Vector3D(0, -1, 0), features);
        }

        public static Tooth Add(int slot, Point3D[] v, Point3D o, Vector3D z, Vector3D x, params object[] features)
        {
            var tris = new List<IndexTriangle>();
            for (int i = 2; i < v.Length; i++) tris.Add(new IndexTriangle(0, i - 1, i));
            Vector3D y = Vector3D.Cross(z, x);
            Tooth t = IODataBuffer.Instance.CreateSingleTooth(slot + 1, v, tris.ToArray(), o, z, x, y);
            for (int i = 0; i + 1 < features.Length; i += 2)
                t.featurePoints[(string)features[i]] = t.Point2Index((Point3D)features[i + 1]);
            IODataBuffer.Instance.ToothList[slot] = t;
            return t;
        }
    }
}
