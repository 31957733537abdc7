using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core.Model;
using CrownArch = cyleLio.Tests.DynamicGingival.Arch;

namespace cyleLio.Tests.DynamicGingiva
{
    /// <summary>
    /// The crowns of the DynamicGingival tests' arch (<see cref="CrownArch"/>) as five upper teeth (1.6 to 1.2, "03".."07"):
    /// each an open crown cup hanging down along -Z whose rim ring (vertices 0..Rim-1, the gum line) is on top.
    /// </summary>
    static class Arch
    {
        public const int Rim = CrownArch.Rim;

        public static Tooth Crown(int i)
        {
            Mesh m = CrownArch.Crown(i);
            Point3D c = CrownArch.Center(i);
            double a = CrownArch.Angle(i);
            return new Tooth
            {
                Num = (3 + i).ToString("00"),
                Vertices = m.Vertices,
                Triangles = m.Triangles,
                Position = new Point3D(c.X, c.Y, -3),
                BuccalVector = new Vector3D(Math.Cos(a), Math.Sin(a), 0),
                DistalVector = new Vector3D(-Math.Sin(a), Math.Cos(a), 0),
                ExtrusionVector = new Vector3D(0, 0, -1),
            };
        }

        public static List<ToothBase> Teeth()
        {
            var teeth = new List<ToothBase>();
            for (int i = 0; i < CrownArch.Count; i++) teeth.Add(Crown(i));
            return teeth;
        }
    }
}
