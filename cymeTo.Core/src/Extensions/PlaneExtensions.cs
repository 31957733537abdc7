using devDept.Geometry;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Text form of a plane: origin, X axis and Y axis as nine invariant numbers
    /// "ox,oy,oz,xx,xy,xz,yx,yy,yz". Parse also reads the four-number equation "A,B,C,D"
    /// (A·x + B·y + C·z + D = 0) that ToothBase writes for its MPCC and FPCC planes.
    /// </summary>
    public static class PlaneExtensions
    {
        public static string ToString(Plane plane)
        {
            return Point3DExtensions.Format(
                plane.Origin.X, plane.Origin.Y, plane.Origin.Z,
                plane.AxisX.X, plane.AxisX.Y, plane.AxisX.Z,
                plane.AxisY.X, plane.AxisY.Y, plane.AxisY.Z);
        }

        public static Plane Parse(string text)
        {
            double[] v = Point3DExtensions.ParseNumbers(text, 4, 9);
            if (v.Length == 4)
            {
                return new Plane(new PlaneEquation(v[0], v[1], v[2], v[3]));
            }
            return new Plane(new Point3D(v[0], v[1], v[2]), new Vector3D(v[3], v[4], v[5]), new Vector3D(v[6], v[7], v[8]));
        }
    }
}
