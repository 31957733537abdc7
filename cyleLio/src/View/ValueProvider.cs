/*
 * Supplies a fixed CornerRadius of 10 on all four corners, built anew on each read.
 */
namespace cyleLio.View
{
    using System.Windows;

    public static class ValueProvider
    {
        public static CornerRadius CornerRadius
        {
            get
            {
                return new CornerRadius(10, 10, 10, 10);
            }
        }
    }
}
