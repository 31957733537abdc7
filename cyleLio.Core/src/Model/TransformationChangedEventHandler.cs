/*
 * Defines TransObj, a mutable struct copied on assignment, pairing a tooth id and Transformation
 * with old and new values, plus a handler delegate.
 */
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    public struct TransObj
    {
        public string ToothId;
        public Transformation Trans;
        public ToothManipulatorType ManipulatingType;
        public double OldValue;
        public double NewValue;
    }

    public delegate void TransformationChangedEventHander(object sender, TransformationChangedEventArgs args);
}
