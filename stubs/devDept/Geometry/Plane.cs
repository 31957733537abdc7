// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a plane as an origin and a right-handed unit frame (AxisX, AxisY, AxisZ = normal).
using System;

namespace devDept.Geometry
{
    public class Plane : ICloneable
    {
        private Point3D _origin;
        private Vector3D _axisX, _axisY, _axisZ;

        public Point3D Origin { get { return _origin; } set { _origin = value; } }
        public Vector3D AxisX { get { return _axisX; } set { _axisX = value; } }
        public Vector3D AxisY { get { return _axisY; } set { _axisY = value; } }
        public Vector3D AxisZ { get { return _axisZ; } set { _axisZ = value; } }

        /// <summary>The equation of the plane (unit normal = AxisZ).</summary>
        public PlaneEquation Equation
        {
            get { return new PlaneEquation(Origin, AxisZ); }
        }

        /// <summary>The XY plane.</summary>
        public Plane() : this(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY) { }

        /// <summary>Plane through <paramref name="origin"/> with normal <paramref name="normal"/>; AxisX is any perpendicular.</summary>
        public Plane(Point3D origin, Vector3D normal)
        {
            Vector3D z = new Vector3D(normal.X, normal.Y, normal.Z);
            z.Normalize();
            Vector3D x = ArbitraryAxis(z);
            Set(origin, x, Vector3D.Cross(z, x), z);
        }

        /// <summary>Plane through the world origin with normal <paramref name="normal"/>.</summary>
        public Plane(Vector3D normal) : this(Point3D.Origin, normal) { }

        /// <summary>Plane through <paramref name="origin"/> spanned by <paramref name="xAxis"/> and <paramref name="yAxis"/>.</summary>
        public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis) { SetAxes(origin, xAxis, yAxis); }

        /// <summary>Plane through three points: origin p1, AxisX towards p2, p3 on the positive AxisY side.</summary>
        public Plane(Point3D p1, Point3D p2, Point3D p3) : this(p1, p2 - p1, p3 - p1) { }

        /// <summary>Plane from an equation; origin is the point of the plane nearest the world origin.</summary>
        public Plane(PlaneEquation equation)
            : this(equation.Project(Point3D.Origin), equation.Normal) { }

        private Plane(Plane other) { Set(other.Origin, other.AxisX, other.AxisY, other.AxisZ); }

        private void Set(Point3D origin, Vector3D x, Vector3D y, Vector3D z)
        {
            _origin = new Point3D(origin.X, origin.Y, origin.Z);
            _axisX = new Vector3D(x.X, x.Y, x.Z);
            _axisY = new Vector3D(y.X, y.Y, y.Z);
            _axisZ = new Vector3D(z.X, z.Y, z.Z);
        }

        // AxisX along xAxis, AxisZ normal to xAxis and yAxis, AxisY completing the right-handed frame.
        private void SetAxes(Point3D origin, Vector3D xAxis, Vector3D yAxis)
        {
            Vector3D x = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z);
            x.Normalize();
            Vector3D z = Vector3D.Cross(x, yAxis);
            z.Normalize();
            Set(origin, x, Vector3D.Cross(z, x), z);
        }

        // The arbitrary axis rule: world Y crossed with the normal when the normal is near Z, world Z otherwise.
        private static Vector3D ArbitraryAxis(Vector3D z)
        {
            Vector3D x = Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64
                ? Vector3D.Cross(Vector3D.AxisY, z)
                : Vector3D.Cross(Vector3D.AxisZ, z);
            x.Normalize();
            return x;
        }

        public static Plane XY => new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);
        public static Plane YZ => new Plane(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisZ);
        public static Plane ZX => new Plane(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX);

        /// <summary>Signed distance along AxisZ.</summary>
        public double DistanceTo(Point3D p) => Vector3D.Dot(p - Origin, AxisZ);

        /// <summary>Local (u, v) coordinates of the point's projection on the plane.</summary>
        public Point2D Project(Point3D p)
        {
            Vector3D d = p - Origin;
            return new Point2D(Vector3D.Dot(d, AxisX), Vector3D.Dot(d, AxisY));
        }

        /// <summary>The 3D point with local coordinates (u, v).</summary>
        public Point3D PointAt(double u, double v) =>
            new Point3D(Origin.X + u * AxisX.X + v * AxisY.X,
                        Origin.Y + u * AxisX.Y + v * AxisY.Y,
                        Origin.Z + u * AxisX.Z + v * AxisY.Z);

        public Point3D PointAt(Point2D uv) => PointAt(uv.X, uv.Y);

        /// <summary>Reverses the normal (AxisY and AxisZ change sign, AxisX stays).</summary>
        public void Flip()
        {
            _axisY = -_axisY;
            _axisZ = -_axisZ;
        }

        public void Translate(Vector3D v) => _origin = Origin + v;

        public void Rotate(double angleInRadians, Vector3D axis, Point3D center) => TransformBy(new Rotation(angleInRadians, axis, center));

        public void TransformBy(Transformation t) => SetAxes(t * Origin, t * AxisX, t * AxisY);

        /// <summary>The line where two planes meet; false when they are parallel.</summary>
        public static bool Intersection(Plane p1, Plane p2, out Segment3D line)
        {
            line = null;
            Vector3D dir = Vector3D.Cross(p1.AxisZ, p2.AxisZ);
            double len2 = Vector3D.Dot(dir, dir);
            if (len2 < 1e-20) return false;
            double d1 = Vector3D.Dot(p1.AxisZ, p1.Origin), d2 = Vector3D.Dot(p2.AxisZ, p2.Origin);
            // point = (d1 (n2 x dir) + d2 (dir x n1)) / |dir|^2
            Vector3D a = Vector3D.Cross(p2.AxisZ, dir) * d1;
            Vector3D b = Vector3D.Cross(dir, p1.AxisZ) * d2;
            Point3D p = (a + b) / len2;
            dir.Normalize();
            line = new Segment3D(p, p + dir);
            return true;
        }

        public object Clone() => new Plane(this);

        public override string ToString() => "Origin: " + Origin + " Normal: " + AxisZ;
    }
}
