/*
 * Holds one static Eyeshot Transformation, settable and readable program-wide.
 */
namespace cyleLio.Utilities.Helpers
{
    public class DebugHelper
    {
        public static devDept.Geometry.Transformation Transformation { get; set; }

        public DebugHelper()
        {
        }
    }
}
