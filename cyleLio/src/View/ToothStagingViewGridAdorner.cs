/*
 * Draws a stage-by-tooth grid overlay: a thin border, a vertical line and number every fifth
 * stage, tooth numbers down both sides, and a translucent band over the current stage. The three
 * integer dependency properties supply the counts and highlight, and OnRender reads them each time
 * it draws. Labels are drawn at negative or beyond-width offsets, so they sit outside the
 * control's own bounds.
 */
namespace cyleLio.View {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Globalization;

    public partial class ToothStagingViewGridAdorner : UserControl {
        public static readonly DependencyProperty StageCountProperty;
        public static readonly DependencyProperty ToothCountProperty;
        public static readonly DependencyProperty CurrentStageIndexProperty;

        public int StageCount {
            get { return (int)GetValue(StageCountProperty); }
            set { SetValue(StageCountProperty, value); }
        }

        public int ToothCount {
            get { return (int)GetValue(ToothCountProperty); }
            set { SetValue(ToothCountProperty, value); }
        }

        public int CurrentStageIndex {
            get { return (int)GetValue(CurrentStageIndexProperty); }
            set { SetValue(CurrentStageIndexProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            CultureInfo textFormatCurrentCulture;
            FlowDirection textFormatFlowDirection;
            Typeface normalTypeface;
            Typeface currentTypeface;
            Brush currentBrush;
            Brush normalBrush;
            Brush backgroundBrush;
            Pen borderPen;
            double actualWidth;
            double actualHeight;

            textFormatCurrentCulture = CultureInfo.CurrentCulture;
            textFormatFlowDirection = FlowDirection.LeftToRight;
            normalTypeface = new Typeface("Calibri");
            currentTypeface = new Typeface(new FontFamily("Calibri"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
            currentBrush = Brushes.Black;
            normalBrush = Brushes.DarkGray;

            // Alpha 95 out of 255 keeps the highlight band translucent, so the grid lines under it
            // stay visible.
            Color currentColor = new Color();
            currentColor.A = 95;
            currentColor.R = 238;
            currentColor.G = 238;
            currentColor.B = 238;

            backgroundBrush = new SolidColorBrush(currentColor);
            borderPen = new Pen(currentBrush, 0.2);
            actualWidth = ActualWidth;
            actualHeight = ActualHeight;

            // The border pen is 0.2 units wide, so it and the stage lines render as hairlines.
            drawingContext.DrawRectangle(null, borderPen, new Rect(0, 0, actualWidth, actualHeight));

            // Only every fifth stage gets a line and label, starting at 0. For example, StageCount
            // 12 gives x positions width*0/12, width*5/12 and width*10/12. The division is
            // floating point because actualWidth is a double.
            for (int j = 0; j < StageCount; j += 5) {
                drawingContext.DrawLine(borderPen, new Point(actualWidth * j / StageCount, 0), new Point(actualWidth * j / StageCount, actualHeight));
                // Only a labelled stage equal to CurrentStageIndex turns black and bold. With an
                // index of 7, no label matches, so every label stays gray.
                Brush fontBrush = j == CurrentStageIndex ? currentBrush : normalBrush;
                // A y of -12 places the 10-point label just above the top edge.
                drawingContext.DrawText(new FormattedText(j.ToString(), textFormatCurrentCulture, textFormatFlowDirection, j == CurrentStageIndex ? currentTypeface : normalTypeface,
                    10, fontBrush), new Point(actualWidth * j / StageCount, -12));
            }

            // Tooth numbers are 1-based and centred in their rows. With height 100 and 4 teeth,
            // tooth 1 sits at 100*0.5/4 - 6 = 6.5. The -6 offset roughly centres the text, and x
            // is -12 on the left and width+2 on the right.
            for (int j = 0; j < ToothCount; j ++) {
                drawingContext.DrawText(new FormattedText((j + 1).ToString(), textFormatCurrentCulture, textFormatFlowDirection, normalTypeface, 10, normalBrush),
                    new Point(-12, actualHeight * (j + 0.5) / ToothCount - 6));
                drawingContext.DrawText(new FormattedText((j + 1).ToString(), textFormatCurrentCulture, textFormatFlowDirection, normalTypeface, 10, normalBrush),
                    new Point(actualWidth + 2, actualHeight * (j + 0.5) / ToothCount - 6));
            }

            // A negative index suppresses the highlight. The band spans exactly one stage column:
            // width 300, 30 stages and index 4 give a band from x 40, 10 units wide.
            if (CurrentStageIndex >= 0) {
                drawingContext.DrawRectangle(backgroundBrush, null, new Rect(actualWidth * CurrentStageIndex / StageCount, 0, actualWidth / StageCount, actualHeight));
            }

            base.OnRender(drawingContext);
        }

        public ToothStagingViewGridAdorner() {
            InitializeComponent();
        }

        /// <summary>
        /// No default value is given, so each int property starts at 0 until it is set.
        /// </summary>
        static ToothStagingViewGridAdorner() {
            StageCountProperty = DependencyProperty.Register ("StageCount", typeof(int), typeof(ToothStagingViewGridAdorner),
                new FrameworkPropertyMetadata{AffectsRender = true});
            ToothCountProperty = DependencyProperty.Register("ToothCount", typeof(int), typeof(ToothStagingViewGridAdorner),
                new FrameworkPropertyMetadata{AffectsRender = true});
            // Each property is registered with AffectsRender, so changing any of them triggers a
            // redraw.
            CurrentStageIndexProperty = DependencyProperty.Register("CurrentStageIndex", typeof(int), typeof(ToothStagingViewGridAdorner),
                new FrameworkPropertyMetadata{AffectsRender = true});
        }
    }
}
