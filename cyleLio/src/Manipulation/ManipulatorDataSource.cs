/*
 * Declares four delegate signatures around a delta: start, change, completion and submission. Only
 * the change handler takes a raw double; the others take event argument objects.
 */
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Extensions;
using devDept.Graphics;

namespace cyleLio.Manipulation
{
    public delegate void DeltaChangedEventHandler(object sender, double delta);

    public delegate void DeltaCompletedHandler(object sender, DeltaCompletedEventArgs args);

    public delegate void DeltaStartHandler(object sender, DeltaStartEventArgs args);
    
    public delegate void DeltaSubmittedEventHandler(object sender, DeltaSubmittedEventArgs args);
}
