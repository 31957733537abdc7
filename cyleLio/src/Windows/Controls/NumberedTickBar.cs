/*
 * Draws a tick bar whose ticks are spaced evenly across the control's width, with integer labels
 * above them. Labels are thinned as the number of intervals grows, but the final tick is always
 * labelled. A wide colored stroke marks the last interval. Everything is recomputed from Minimum,
 * Maximum, TickFrequency and ActualWidth on each render.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace cyleLio.Windows.Controls
{
    /// <summary>
    /// A TickBar that draws tick numbers next to the ticks.
    /// </summary>
    public class NumberedTickBar : TickBar
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRender(DrawingContext dc)
        {
            var size = new Size(this.ActualWidth, this.ActualHeight);

            // Count of tick intervals across the range; one is dropped when the last tick would
            // fall past Maximum. Example: range 0..100 with frequency 10 gives 11 then 10, so ticks run 0
            // through 10 and the loop's last pass lands on Maximum.
            int iterations = (int)((Maximum - Minimum) / TickFrequency) + 1;
            if (TickFrequency * iterations > Maximum - Minimum)
                iterations--;

            // Pixels per tick interval. Example: width 500 over range 0..100 with frequency 10
            // gives 50 px between ticks.
            double logicalTickFreq = size.Width * TickFrequency / (Maximum - Minimum);

            Pen p = new Pen(this.Fill, 1);

            int interval;
            // Chooses how many ticks apart the labels are, so that dense bars stay readable.
            // Example: 60 intervals gives interval 5, which labels ticks 0, 5, 10 … 60.
            if (iterations > 200)
                interval = 20;
            else if (iterations > 150)
                interval = 15;
            else if (iterations > 100)
                interval = 10;
            else if (iterations > 50)
                interval = 5;
            else if (iterations > 20)
                interval = 2;
            else
                interval = 1;

            int tickNumber = 0;
            while (tickNumber <= iterations)
            {
                // The last tick is labelled even when it is off the interval. This keeps the
                // Maximum end numbered.
                if (tickNumber % interval == 0 || tickNumber == iterations)
                {
                    // The value is rounded to an int by Convert.ToInt32, so fractional tick values
                    // show as whole numbers. The fixed en-us culture keeps the digit formatting
                    // the same under any UI language.
                    FormattedText text = new FormattedText(Convert.ToString((Convert.ToInt32(Minimum + TickFrequency * tickNumber)), 10),
                                                            System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                                            FlowDirection.LeftToRight,
                                                            new Typeface("Verdana"),
                                                            14,
                                                            Brushes.Gray);
                    // Labels are drawn only for bottom placement. Subtracting half the text width
                    // centers each label on its tick, and y = -20 puts it above the bar.
                    if (Placement == TickBarPlacement.Bottom)
                        dc.DrawText(text, new Point(logicalTickFreq * tickNumber + 0 - text.Width/2, -20));
                }
                if (tickNumber == iterations)
                {
                    // The pen is as thick as one interval and is centered half an interval left of
                    // the last tick. The 2 px line therefore fills the whole final interval as a
                    // band. The 1 px pen is restored afterwards for the tick line below.
                    p = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 168, 0)), logicalTickFreq);

                    dc.DrawLine(p, new Point(logicalTickFreq * tickNumber - logicalTickFreq / 2, 0),
                        new Point(logicalTickFreq * tickNumber - logicalTickFreq / 2, 2));

                    p = new Pen(this.Fill, 1);
                }

                // Every tick, labelled or not, gets a 2 px high line at its x position.
                dc.DrawLine(p, new Point(logicalTickFreq * tickNumber + 0, 0), new Point(logicalTickFreq * tickNumber + 0, 2));

                tickNumber++;
            }
        }
    }
}
