using System;
using System.Collections.Generic;
using devDept.Geometry;
using cyleLio.Core.Model;

namespace cyleLio.Tests.DynamicGingiva
{
    /// <summary>
    /// Five small upper teeth (1.6 to 1.2, "03".."07") on a circular arc, Z up: each an open crown
    /// cup hanging down along -Z whose rim ring (vertices 0..Rim-1, the gum line) is on top.
    /// </summary>
    static class Arch
    {
        public const int Count = 5, Rim = 24;
        const double Radius = 20, HalfWidth = 3, HalfDepth = 3.5;

        static double Angle(int i) => Math.PI / 2 + (i - (Count - 1) / 2.0) * 0.33;

        public static Point3D Center(int i) => new Point3D(Radius * Math.Cos(Angle(i)), Radius * Math.Sin(Angle(i)), 0);

        public static Tooth Crown(int i)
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
            return new Tooth
            {
                Num = (3 + i).ToString("00"),
                Vertices = v.ToArray(),
                Triangles = f.ToArray(),
                Position = new Point3D(c.X, c.Y, -3),
                BuccalVector = new Vector3D(Math.Cos(Angle(i)), Math.Sin(Angle(i)), 0),
                DistalVector = new Vector3D(t.X, t.Y, 0),
                ExtrusionVector = new Vector3D(0, 0, -1),
            };
        }

        public static List<ToothBase> Teeth()
        {
            var teeth = new List<ToothBase>();
            for (int i = 0; i < Count; i++) teeth.Add(Crown(i));
            return teeth;
        }
    }
}
