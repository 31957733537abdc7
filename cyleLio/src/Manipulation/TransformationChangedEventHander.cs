/*
 * Handler signature that receives TransformationChangedEventArgs when a transformation changes.
 */
namespace cyleLio.Manipulation
{
    public delegate void TransformationChangedEventHander(object sender, TransformationChangedEventArgs args);
}
