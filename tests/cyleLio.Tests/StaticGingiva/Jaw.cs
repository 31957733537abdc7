using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Tests.StaticGingiva
{
    /// <summary>
    /// A small synthetic upper arch: open crown cups pointing down (-Z) with their rims (the
    /// gingival margins) on top, placed along a circular arc with a narrow gap between
    /// neighbours, plus the points where the gum meets each interdental gap.
    /// </summary>
    static class Jaw
    {
        public const int RimCount = 40;
        const double HalfWidth = 3.5;   // along the arch
        const double HalfDepth = 4.0;   // bucco-lingual
        public const double ArchRadius = 22;
        const double Gap = 0.4;

        /// <summary>Tooth keys in arch order, from 1.4 to 2.1.</summary>
        public static readonly string[] Keys = { "05", "06", "07", "08", "09" };

        static double Step => 2 * Math.Asin((HalfWidth + Gap / 2) / ArchRadius);

        static double Angle(int i) => Math.PI / 2 + (i - (Keys.Length - 1) / 2.0) * Step;

        public static Point3D Center(int i) => new Point3D(ArchRadius * Math.Cos(Angle(i)), ArchRadius * Math.Sin(Angle(i)), 0);

        /// <summary>Unit vector along the arch at tooth i (towards tooth i + 1).</summary>
        static Vector3D Tangent(int i) => new Vector3D(-Math.Sin(Angle(i)), Math.Cos(Angle(i)), 0);

        /// <summary>Unit vector towards the cheek at tooth i.</summary>
        static Vector3D Radial(int i) => new Vector3D(Math.Cos(Angle(i)), Math.Sin(Angle(i)), 0);

        static Point3D Local(int i, double x, double y, double z) => Local(Center(i), Tangent(i), x, y, z);

        static Point3D Local(Point3D c, Vector3D t, double x, double y, double z)
        {
            // x runs along t, y along t turned a quarter turn clockwise (towards the cheek on the arch).
            return new Point3D(c.X + x * t.X + y * t.Y, c.Y + x * t.Y - y * t.X, z);
        }

        /// <summary>
        /// A crown cup: the rim ring (vertices 0..RimCount-1, in loop order) is scalloped, low at
        /// the contacts and high at the cheek and tongue sides; three rings below it close at an apex.
        /// </summary>
        public static Mesh Crown(int i) => Crown(Center(i), Tangent(i));

        /// <summary>A crown centred at c whose contact sides face along t.</summary>
        public static Mesh Crown(Point3D c, Vector3D t) =>
            DynamicGingival.Arch.Crown(c, t, RimCount, HalfWidth, HalfDepth, 0.5, new[] { 1.0, 1.08, 0.9, 0.55 }, new[] { 0, 1.5, 3.5, 5.5 }, -7);

        public static Dictionary<string, Mesh> Crowns()
        {
            var teeth = new Dictionary<string, Mesh>();
            for (int i = 0; i < Keys.Length; i++)
            {
                teeth.Add(Keys[i], Crown(i));
            }
            return teeth;
        }

        /// <summary>
        /// Two points per interdental gap, where the gum line crosses it on the cheek and on the
        /// tongue side, each gap a little different so that no two distances tie.
        /// </summary>
        public static List<Point3D> GumIntersections()
        {
            var points = new List<Point3D>();
            for (int i = 0; i < Keys.Length - 1; i++)
            {
                Point3D a = Local(i, HalfWidth, 0, 0), b = Local(i + 1, -HalfWidth, 0, 0);
                Vector3D r = Radial(i) + Radial(i + 1);
                r.Normalize();
                Point3D m = (a + b) / 2;
                double cheek = 0.55 + 0.03 * i, tongue = 0.45 - 0.02 * i;
                points.Add(new Point3D(m.X + cheek * HalfDepth * r.X, m.Y + cheek * HalfDepth * r.Y, -0.3));
                points.Add(new Point3D(m.X - tongue * HalfDepth * r.X, m.Y - tongue * HalfDepth * r.Y, -0.35));
            }
            return points;
        }
    }
}
