/*
 * Wraps one devDept.Geometry Transformation as a payload object, set by the constructor and
 * writable afterwards.
 */
namespace cyleLio.Manipulation
{
    public class TransformationChangedEventArgs
    {
        public devDept.Geometry.Transformation RelativeTransformation { get; set; }

        /// <summary>
        /// Stores the argument as given, without any checks.
        /// </summary>
        public TransformationChangedEventArgs(devDept.Geometry.Transformation relativeTransformation)
        {
            RelativeTransformation = relativeTransformation;
        }
    }
}
