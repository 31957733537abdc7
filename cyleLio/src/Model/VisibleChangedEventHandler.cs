/*
 * Handler signature that receives VisibleChangedEventArgs when visibility changes.
 */
namespace cyleLio.Model
{
    public delegate void VisibleChangedEventHandler(object sender, VisibleChangedEventArgs e);
}
