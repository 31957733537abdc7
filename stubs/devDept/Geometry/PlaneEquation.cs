// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: the plane a*x + b*y + c*z + d = 0 with (a,b,c) = (X,Y,Z) its normal (unit when built from a point and normal).
using System;

namespace devDept.Geometry
{
    public class PlaneEquation
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double D { get; set; }

        public PlaneEquation(double a, double b, double c, double d)
        {
            X = a; Y = b; Z = c; D = d;
        }

        /// <summary>The plane through <paramref name="point"/> with normal <paramref name="normal"/>.</summary>
        public PlaneEquation(Point3D point, Vector3D normal)
        {
            X = normal.X; Y = normal.Y; Z = normal.Z;
            Normalize();
            D = -(X * point.X + Y * point.Y + Z * point.Z);
        }

        public Vector3D Normal => new Vector3D(X, Y, Z);

        /// <summary>Scales a, b, c, d so that (a,b,c) has unit length.</summary>
        public void Normalize()
        {
            double len = Math.Sqrt(X * X + Y * Y + Z * Z);
            if (len < 1e-300) return;
            X /= len; Y /= len; Z /= len; D /= len;
        }

        /// <summary>a*x + b*y + c*z + d.</summary>
        internal double Evaluate(Point3D p) => X * p.X + Y * p.Y + Z * p.Z + D;

        public Point3D Project(Point3D p)
        {
            double n2 = X * X + Y * Y + Z * Z;
            double k = Evaluate(p) / n2;
            return new Point3D(p.X - k * X, p.Y - k * Y, p.Z - k * Z);
        }


        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", X, Y, Z, D);
    }
}
