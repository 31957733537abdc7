/*
 * Carries one incremental transformation and the delta that was stored when
 * ManipulatorBase.RelativeTransformation was set.
 */
using devDept.Geometry;


namespace cyleLio.Core.Model
{
    public class TransformationChangedEventArgs
    {
        public double Delta { get; set; }
        public Transformation RelativeTransformation { get; set; }

        public TransformationChangedEventArgs(Transformation relativeTransformation, double delta)
        {
            RelativeTransformation = relativeTransformation;
            Delta = delta;
        }
    }
}
