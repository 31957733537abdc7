// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// Small vector helpers shared by the entity stand-ins.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    internal static class MeshMath
    {
        internal static double Len(Point3D a) { return Math.Sqrt(Vector3D.Dot(a, a)); }
        internal static Point3D Lerp(Point3D a, Point3D b, double t) { return new Point3D(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t); }

        internal static Vector3D Unit(Point3D a)
        {
            double l = Len(a);
            return l > 1e-300 ? new Vector3D(a.X / l, a.Y / l, a.Z / l) : new Vector3D(0, 0, 0);
        }
    }
}
