using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;

namespace cyleLio.Tests.DynamicGingival
{
    /// <summary>
    /// Five small upper crowns on a circular arc (Z up, crowns hanging down along -Z): each an open
    /// cup whose rim ring (vertices 0..Rim-1, the gum line) is on top, closed at an apex below.
    /// </summary>
    static class Arch
    {
        public const int Count = 5, Rim = 24;
        const double Radius = 20, HalfWidth = 3, HalfDepth = 3.5;

        internal static double Angle(int i) => Math.PI / 2 + (i - (Count - 1) / 2.0) * 0.33;

        public static Point3D Center(int i) => new Point3D(Radius * Math.Cos(Angle(i)), Radius * Math.Sin(Angle(i)), 0);

        public static Mesh Crown(int i)
        {
            Point3D c = Center(i);
            var t = new Vector3D(-Math.Sin(Angle(i)), Math.Cos(Angle(i)), 0);
            double[] scale = { 1.0, 0.9, 0.5 }, drop = { 0, 3, 6 };
            var v = new List<Point3D>();
            for (int k = 0; k < scale.Length; k++)
                for (int j = 0; j < Rim; j++)
                {
                    double a = 2 * Math.PI * j / Rim, x = scale[k] * HalfWidth * Math.Cos(a), y = scale[k] * HalfDepth * Math.Sin(a);
                    v.Add(new Point3D(c.X + x * t.X + y * t.Y, c.Y + x * t.Y - y * t.X, -0.4 * Math.Cos(2 * a) - drop[k]));
                }
            v.Add(new Point3D(c.X, c.Y, -8));
            var f = new List<IndexTriangle>();
            for (int k = 0; k < scale.Length - 1; k++)
                for (int j = 0; j < Rim; j++)
                {
                    int a = k * Rim + j, b = k * Rim + (j + 1) % Rim;
                    f.Add(new IndexTriangle(a, b, b + Rim));
                    f.Add(new IndexTriangle(a, b + Rim, a + Rim));
                }
            for (int j = 0; j < Rim; j++)
                f.Add(new IndexTriangle((scale.Length - 1) * Rim + j, (scale.Length - 1) * Rim + (j + 1) % Rim, v.Count - 1));
            return new Mesh(v.ToArray(), f.ToArray());
        }

        public static List<Mesh> Crowns()
        {
            var teeth = new List<Mesh>();
            for (int i = 0; i < Count; i++) teeth.Add(Crown(i));
            return teeth;
        }

        /// <summary>Tooth frames as 012 builds them: x buccal, y distal, z the extrusion (down for upper teeth).</summary>
        public static List<LocalAxis> Axes()
        {
            var axes = new List<LocalAxis>();
            for (int i = 0; i < Count; i++)
            {
                var x = new Vector3D(Math.Cos(Angle(i)), Math.Sin(Angle(i)), 0);
                var y = new Vector3D(-Math.Sin(Angle(i)), Math.Cos(Angle(i)), 0);
                axes.Add(new LocalAxis(Center(i), x, y, new Vector3D(0, 0, -1)));
            }
            return axes;
        }
    }
}
