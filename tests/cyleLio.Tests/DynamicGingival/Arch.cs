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

        public static Mesh Crown(int i) =>
            Crown(Center(i), new Vector3D(-Math.Sin(Angle(i)), Math.Cos(Angle(i)), 0), Rim, HalfWidth, HalfDepth, 0.4, new[] { 1.0, 0.9, 0.5 }, new[] { 0.0, 3, 6 }, -8);

        /// <summary>
        /// A crown cup centred at c whose contact sides face along t: rings of rim points, each an ellipse of the
        /// half sizes times scale[k], scalloped by the given height (low at the contacts) and dropped by drop[k],
        /// closed at an apex at height apex below c.
        /// </summary>
        public static Mesh Crown(Point3D c, Vector3D t, int rim, double halfWidth, double halfDepth, double scallop, double[] scale, double[] drop, double apex)
        {
            var v = new List<Point3D>();
            for (int k = 0; k < scale.Length; k++)
                for (int j = 0; j < rim; j++)
                {
                    double a = 2 * Math.PI * j / rim, x = scale[k] * halfWidth * Math.Cos(a), y = scale[k] * halfDepth * Math.Sin(a);
                    v.Add(new Point3D(c.X + x * t.X + y * t.Y, c.Y + x * t.Y - y * t.X, -scallop * Math.Cos(2 * a) - drop[k]));
                }
            v.Add(new Point3D(c.X, c.Y, apex));
            var f = new List<IndexTriangle>();
            for (int k = 0; k < scale.Length - 1; k++)
                for (int j = 0; j < rim; j++)
                {
                    int a = k * rim + j, b = k * rim + (j + 1) % rim;
                    f.Add(new IndexTriangle(a, b, b + rim));
                    f.Add(new IndexTriangle(a, b + rim, a + rim));
                }
            for (int j = 0; j < rim; j++)
                f.Add(new IndexTriangle((scale.Length - 1) * rim + j, (scale.Length - 1) * rim + (j + 1) % rim, v.Count - 1));
            return new Mesh(v.ToArray(), f.ToArray());
        }

        public static List<Mesh> Crowns()
        {
            var teeth = new List<Mesh>();
            for (int i = 0; i < Count; i++) teeth.Add(Crown(i));
            return teeth;
        }

        /// <summary>Tooth frames as cyleLio builds them: x buccal, y distal, z the extrusion (down for upper teeth).</summary>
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
