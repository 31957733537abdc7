// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: Point4D (a weighted point, e.g. a NURBS control point) and PointRGB (a coloured point).
using System;
using System.Drawing;

namespace devDept.Geometry
{
    public class Point4D : Point3D
    {
        public double W { get; set; } = 1.0;

        public Point4D(double x, double y, double z, double w) : base(x, y, z) { W = w; }

        public Point4D(Point3D p, double w) : base(p.X, p.Y, p.Z) { W = w; }

        public override object Clone() => new Point4D(X, Y, Z, W);

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", X, Y, Z, W);
    }

    public class PointRGB : Point3D
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public Color Color
        {
            get { return Color.FromArgb(R, G, B); }
            set { R = value.R; G = value.G; B = value.B; }
        }

        public PointRGB(double x, double y, double z, Color color) : base(x, y, z) { Color = color; }

        public PointRGB(double x, double y, double z, byte r, byte g, byte b) : base(x, y, z) { R = r; G = g; B = b; }

        public override object Clone() => new PointRGB(X, Y, Z, R, G, B);
    }
}
