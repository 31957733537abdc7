using devDept.Geometry;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Text form of a transformation: its 4x4 matrix as sixteen invariant numbers, row by row.
    /// </summary>
    public static class TransformationExtensions
    {
        public static string ToString(Transformation transformation)
        {
            return Point3DExtensions.Format(transformation.MatrixAsVectorByRow);
        }

        public static Transformation Parse(string text)
        {
            return new Transformation(Point3DExtensions.ParseNumbers(text, 16), true);
        }
    }
}
