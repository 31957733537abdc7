using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using cyleLio.Core.Model;

namespace cymeTo.BoltonIndex
{
    /// <summary>
    /// Width of one upper tooth (tooth number 1..32, mesial-distal width in mm).
    /// </summary>
    public class UpperToothWidthData
    {
        public int ToothUpperNum { get; set; }
        public double ToothUpperWidth { get; set; }
    }

    /// <summary>
    /// Width of one lower tooth (tooth number 1..32, mesial-distal width in mm).
    /// </summary>
    public class LowerToothWidthData
    {
        public int ToothLowerNum { get; set; }
        public double ToothLowerWidth { get; set; }
    }

    /// <summary>
    /// Bolton analysis: the lower/upper tooth-width ratios over the twelve teeth of each arch
    /// (overall) and over canine to canine (anterior).
    /// </summary>
    public partial class BoltonIndexView : UserControl
    {
        public static readonly DependencyProperty OverallRatioProperty = DependencyProperty.Register("OverallRatio", typeof(double), typeof(BoltonIndexView));
        public static readonly DependencyProperty AnteriorRatioProperty = DependencyProperty.Register("AnteriorRatio", typeof(double), typeof(BoltonIndexView));

        public BoltonIndexView(List<ToothBase> toothList)
        {
            InitializeComponent();
            // The editor fills the two lists after constructing the view and before showing it.
            Loaded += (s, e) => Refresh();
        }

        public List<UpperToothWidthData> UpperBoltonIndexList { get; set; }

        public List<LowerToothWidthData> LowerBoltonIndexList { get; set; }

        /// <summary>
        /// Sum of the lower widths over the sum of the upper widths, in percent.
        /// </summary>
        public double OverallRatio
        {
            get { return (double)GetValue(OverallRatioProperty); }
            private set { SetValue(OverallRatioProperty, value); }
        }

        /// <summary>
        /// The same ratio over the six anterior teeth of each arch (canine to canine: 6..11 and 22..27).
        /// </summary>
        public double AnteriorRatio
        {
            get { return (double)GetValue(AnteriorRatioProperty); }
            private set { SetValue(AnteriorRatioProperty, value); }
        }

        private void Refresh()
        {
            var upper = UpperBoltonIndexList ?? new List<UpperToothWidthData>();
            var lower = LowerBoltonIndexList ?? new List<LowerToothWidthData>();
            dgUpper.ItemsSource = upper;
            dgLower.ItemsSource = lower;
            OverallRatio = Ratio(lower.Sum(t => t.ToothLowerWidth), upper.Sum(t => t.ToothUpperWidth));
            AnteriorRatio = Ratio(lower.Where(t => IsAnterior(t.ToothLowerNum)).Sum(t => t.ToothLowerWidth),
                                  upper.Where(t => IsAnterior(t.ToothUpperNum)).Sum(t => t.ToothUpperWidth));
        }

        private static bool IsAnterior(int toothNum)
        {
            return (toothNum >= 6 && toothNum <= 11) || (toothNum >= 22 && toothNum <= 27);
        }

        private static double Ratio(double lowerSum, double upperSum)
        {
            return upperSum > 0 ? lowerSum / upperSum * 100 : 0;
        }
    }
}
