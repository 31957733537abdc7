using System.Windows.Input;

namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// Commands of the measure tool bar; SkullMeasurementView binds them and handles Executed.
    /// </summary>
    public static class MeasureCommands
    {
        public static readonly RoutedUICommand MeasureDistance =
            new RoutedUICommand("MeasureDistance", "MeasureDistance", typeof(MeasureCommands));

        public static readonly RoutedUICommand MeasureAngle =
            new RoutedUICommand("MeasureAngle", "MeasureAngle", typeof(MeasureCommands));
    }
}
