/*
 * Wraps a single delta value sent with the DeltaChanged event.
 */
namespace cyleLio.Core.Model
{
 public    class DeltaChangedEventArgs
    {
        public double Delta { get; set; }

        public DeltaChangedEventArgs(double delta)
        {
            Delta = delta;
        }
    }
}
