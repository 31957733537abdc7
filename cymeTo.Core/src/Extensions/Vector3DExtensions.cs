/*
 * Converts vectors to and from the "x,y,z" invariant-culture text that Point3DExtensions formats
 * and parses, and copies them component by component.
 */
using devDept.Geometry;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Text form of a vector: "x,y,z" in the invariant culture, as for points.
    /// </summary>
    public static class Vector3DExtensions
    {
        public static string ToString(Vector3D vector)
        {
            return Point3DExtensions.Format(vector.X, vector.Y, vector.Z);
        }

        public static Vector3D Parse(string text)
        {
            // ParseNumbers throws a FormatException unless the text splits on ',' into exactly
            // three parts.
            double[] values = Point3DExtensions.ParseNumbers(text, 3);
            return new Vector3D(values[0], values[1], values[2]);
        }

        /// <summary>
        /// Builds a new Vector3D from the three components, so changing the copy leaves the source
        /// as it was.
        /// </summary>
        public static Vector3D DeepClone(this Vector3D vector)
        {
            return new Vector3D(vector.X, vector.Y, vector.Z);
        }

        public static Vector3D FindAnyPerpendicular(this Vector3D vector)
        {
            return vector.FindAnyPerpendicular();
        }
    }
}
