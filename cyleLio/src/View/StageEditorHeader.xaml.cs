/*
 * A WPF header control that maps a step index onto a horizontal track of equal-width stage columns
 * and shows it with a draggable Thumb named thumb. Setting ThumbIndex calls CalculateMarginLeft,
 * which moves the thumb, and, unless suppressed, raises the bubbling ThumbIndexChanged event.
 * Dragging runs the reverse path: ConvertUIPositionToIndex turns the thumb position back into an
 * index and assigns ThumbIndex, which snaps the thumb into place. OnRender draws the step number
 * at each column boundary and a vertical marker under the thumb's centre. StageSet and
 * TableColumnWidth set the geometry shared by both directions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using cyleLio.Model;
using cyleLio.Core.Model;

namespace cyleLio.View
{
    /// <summary>
    /// StageEditorHeader.xaml 的交互逻辑
    /// </summary>
    public partial class StageEditorHeader : UserControl
    {
        #region Fields & Properties

        /// <summary>
        /// Built once in the constructor from the font properties at that moment, and used for
        /// every label drawn in DrawTopBrushBackground.
        /// </summary>
        Typeface Tf;

        /// <summary>
        /// X offset of the table origin: index 0 puts the thumb's centre here, and column i's right
        /// edge sits at this value plus i times TableColumnWidth.
        /// </summary>
        public static readonly DependencyProperty TableContentMarginLeftProperty = DependencyProperty.Register(
        "TableContentMarginLeft", typeof(double), typeof(StageEditorHeader), new PropertyMetadata(26d));
        public double TableContentMarginLeft
        {
            get { return (double)GetValue(TableContentMarginLeftProperty); }
            set { SetValue(TableContentMarginLeftProperty, value); }
        }

        /// <summary>
        /// Width of one stage column; the stage's steps share it evenly, so a change re-runs
        /// CalculateMarginLeft through OnTableColumnWidthChange.
        /// </summary>
        public static readonly DependencyProperty TableColumnWidthProperty = DependencyProperty.Register(
        "TableColumnWidth", typeof(double), typeof(StageEditorHeader), new PropertyMetadata(0.0, OnTableColumnWidthChange));
        public double TableColumnWidth
        {
            get { return (double)GetValue(TableColumnWidthProperty); }
            set { SetValue(TableColumnWidthProperty, value); }
        }
        public static readonly DependencyProperty DentalStepsProperty = DependencyProperty.Register(
        "DentalSteps", typeof(ObservableCollection<StepBase>), typeof(StageEditorHeader), new PropertyMetadata(DentalStepsChanged));
        public ObservableCollection<StepBase> DentalSteps
        {
            get { return (ObservableCollection<StepBase>)GetValue(DentalStepsProperty); }
            set { SetValue(DentalStepsProperty, value); }
        }

        public static readonly DependencyProperty StageSetProperty = DependencyProperty.Register(
        "StageSet", typeof(ObservableCollection<KeyStageInfo>), typeof(StageEditorHeader));
        public ObservableCollection<KeyStageInfo> StageSet
        {
            get { return (ObservableCollection<KeyStageInfo>)GetValue(StageSetProperty); }
            set { SetValue(StageSetProperty, value); }
        }

        /// <summary>
        /// Current step index; the change callback moves the thumb, so code that assigns this also
        /// moves the thumb.
        /// </summary>
        public static readonly DependencyProperty ThumbIndexProperty = DependencyProperty.Register(
        "ThumbIndex", typeof(int), typeof(StageEditorHeader), new PropertyMetadata(0, OnThumbIndexChange));
        public int ThumbIndex
        {
            get { return (int)GetValue(ThumbIndexProperty); }
            set { SetValue(ThumbIndexProperty, value); }
        }

        public static readonly RoutedEvent ThumbIndexChangedEvent = EventManager.RegisterRoutedEvent("ThumbIndexChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(StageEditorHeader));
        public event RoutedPropertyChangedEventHandler<int> ThumbIndexChanged
        {
            add { AddHandler(ThumbIndexChangedEvent, value); }
            remove { RemoveHandler(ThumbIndexChangedEvent, value); }
        }

        /// <summary>
        /// Defaults to true; only SetThumbIndexWithOption clears it, and only for the time of one
        /// assignment, so that OnThumbIndexChange can skip raising ThumbIndexChanged.
        /// </summary>
        bool IsSetByCode = true;

        #endregion

        #region Callbacks
        private static void OnTableColumnWidthChange(object d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as StageEditorHeader;
            _this.CalculateMarginLeft(_this.ThumbIndex, _this.thumb);
            _this.InvalidateVisual();
        }

        private static void DentalStepsChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as StageEditorHeader;
            // A null new value is ignored, so clearing DentalSteps neither moves the thumb nor
            // redraws.
            if (e.NewValue is ObservableCollection<StepBase>)
            {
                _this.CalculateMarginLeft(_this.ThumbIndex, _this.thumb);
                _this.InvalidateVisual();
            }
        }

        private static void OnThumbIndexChange(object d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as StageEditorHeader;
            var newVal = (int)e.NewValue;
            int oldVal = (int)e.OldValue;
            _this.CalculateMarginLeft(newVal, _this.thumb);

            // Drag updates also come through here with the flag true, so the event is raised for
            // drags and for ordinary assignments alike.
            if (_this.IsSetByCode)
            {
                _this.OnThumbIndexChanged(oldVal, newVal);
            }
        }

        private void OnThumbIndexChanged(int oldValue, int newValue)
        {
            RoutedPropertyChangedEventArgs<int> args = new RoutedPropertyChangedEventArgs<int>(oldValue, newValue);
            args.RoutedEvent = ThumbIndexChangedEvent;
            RaiseEvent(args);
        }

        #endregion

        public StageEditorHeader()
        {
            // The handler is attached before InitializeComponent; it places the thumb once loading
            // is done and TableContentMarginLeft and StageSet are set.
            this.Loaded += (o, e) =>
            {
                CalculateMarginLeft(ThumbIndex, thumb);
            };
            InitializeComponent();
            Tf = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The marker line is drawn before base.OnRender, and the boundary labels follow it.
            DrawThumbTextInfo(drawingContext, ThumbIndex, Brushes.Orange);
            DrawTopBrushBackground(drawingContext, Brushes.Red);
            base.OnRender(drawingContext);
        }

        void DrawTopBrushBackground(DrawingContext dc, Brush brush)
        {
            // With an empty StageSet two labels are drawn, both reading 0, because level 1 is
            // greater than Count and falls back to 0.
            int levelCount;
            if (StageSet.Count >= 1)
            {
                levelCount = StageSet.Count + 1;
            }
            else
            {
                levelCount = 2;
            }

            for (int level = 0; level < levelCount; level++)
            {
                int x;

                if (level == 0)
                {
                    x = 0;
                }
                else
                {
                    x = level <= StageSet.Count ? StageSet[level - 1].KeyStepIndex : 0;
                }

                FormattedText levelText = new FormattedText(x.ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Tf, FontSize, Brushes.Black);
                // Label i is centred on column boundary i. With margin 26 and width 100, level 2
                // is placed at 226, shifted left by half the font size.
                double drawX = TableContentMarginLeft + TableColumnWidth * level;

                dc.DrawText(levelText, new Point(drawX - FontSize / 2, 13));
            }

            // The extra end label reads StageSet[Count - 1], so this branch needs at least one
            // stage; it shows one past the last step, placed aroundTopBarW past the table's right
            // edge.
            if (StageTreatInfoView.IsDoctorDesigned)
            {
                double endX = TableContentMarginLeft + StageSet.Count * TableColumnWidth + StageTreatInfoView.aroundTopBarW;
                int calEnd = StageSet[StageSet.Count - 1].StepIndexSet.Last() + 1;
                FormattedText endText = new FormattedText(calEnd.ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Tf, FontSize, Brushes.Black);

                dc.DrawText(endText, new Point(endX - endText.Width / 2, 13));
            }
        }
        void DrawThumbTextInfo(DrawingContext dc, int index, Brush brush)
        {
            Thickness thumbMargin = thumb.Margin;
            double y = 30;
            // The line runs from y = 30 to the bottom of the control at the thumb's horizontal
            // centre, so it follows the thumb's current Margin.
            double x = thumbMargin.Left + thumb.Width / 2;

            dc.DrawLine(new Pen(brush, 3), new Point(x, y), new Point(x, ActualHeight));
        }

        private void CalculateMarginLeft(int index, Thumb thumb)
        {
            // Margin that puts the thumb's centre on the table origin. For example, margin 26 and
            // thumb width 10 give 21.
            var brithdayPostion = TableContentMarginLeft - thumb.Width / 2;

            if (index == 0)
            {
                thumb.Margin = new Thickness(brithdayPostion, 10, 0, 0);
                InvalidateVisual();
                return;
            }
            // Every non-zero index reads StageSet.Last(), which throws on an empty StageSet;
            // indexes past the last step are placed beyond the table, aroundTopBarW to the right.
            int lastStep = StageSet.Last().StepIndexSet.Last();
            if (index > lastStep)
            {
                thumb.Margin = new Thickness(StageSet.Count() * TableColumnWidth + brithdayPostion + StageTreatInfoView.aroundTopBarW, 10, 0, 0);
                return;
            }
            KeyStageInfo keyInBetween = null;
            for (int i = 0; i < StageSet.Count; i++)
            {
                if (StageSet[i].StepIndexSet.Contains(index))
                {
                    keyInBetween = StageSet[i];
                    break;
                }
            }
            // The stage's column is split into equal slots, and a step's position counts from the
            // slot before the stage's first step. With width 100, StageIndex 1 and steps
            // {4,5,6,7}, index 5 gives 100 + 25*2 + 21 = 171, and index 7 lands on the column's
            // right edge.
            var stepWidth = TableColumnWidth / keyInBetween.StepIndexSet.Count;
            thumb.Margin = new Thickness(keyInBetween.StageIndex * TableColumnWidth + stepWidth * (index - (keyInBetween.StepIndexSet.First() - 1)) + brithdayPostion, 10, 0, 0);
            InvalidateVisual();
        }

        int ConvertUIPositionToIndex(double curPosition)
        {
            // Turns the thumb's left margin into the centre's distance from the table origin,
            // undoing the offset added in CalculateMarginLeft.
            double left = curPosition - TableContentMarginLeft + thumb.Width / 2;
            double tableWidth = StageSet.Count * TableColumnWidth;
            // Anything beyond half of aroundTopBarW past the table maps to the last entry of
            // DentalSteps.
            if (left > tableWidth + StageTreatInfoView.aroundTopBarW / 2)
            {
                return DentalSteps.Count - 1;
            }

            // Positions before the first slot of the first stage snap to index 0.
            double firstBox = TableColumnWidth / StageSet.First().StepIndexSet.Count;
            if (left < firstBox)
            {
                return 0;
            }

            int quotient = 0;
            if (left >= TableColumnWidth)
            {
                quotient = (int)(left / TableColumnWidth);
            }

            double re;

            // Reached when the centre lies just past the table but inside the tolerance; the
            // result is the count of treatment steps that are not doctor keys, minus one.
            if (quotient == StageSet.Count)
            {
                return DentalSteps.Where(step => step is DentalTreatmentStep && !(step as DentalTreatmentStep).IsDoctorKey).ToList().Count - 1;
            }

            KeyStageInfo keyStageInfo = StageSet[quotient];
            double box = TableColumnWidth / keyStageInfo.StepIndexSet.Count;

            // Inverse of CalculateMarginLeft. With left 150 and width 100, quotient is 1; if
            // StageSet[1] holds steps {4..7}, then 50 / 25 = 2 gives 3 + 2 = 5.
            re = left % TableColumnWidth / box;
            int whole = (int)re;

            return keyStageInfo.StepIndexSet.First() - 1 + whole;
        }
        /// <summary>
        /// The change callback runs inside the ThumbIndex assignment, so the flag is already
        /// restored to true when this returns; assigning the current value runs no callback.
        /// </summary>
        public void SetThumbIndexWithOption(int index, bool isCallBack)
        {
            IsSetByCode = isCallBack;
            ThumbIndex = index;
            IsSetByCode = true;
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            Thickness margin = thumb.Margin;
            // The new margin is only used to compute an index; the thumb itself is moved by the
            // ThumbIndex callback, which snaps it to that index's position.
            var newMarginLeft = margin.Left + e.HorizontalChange;
            newMarginLeft = DragRangeCollection(thumb.Width, newMarginLeft);
            Thickness newMargin = new Thickness(newMarginLeft, margin.Top, margin.Right, margin.Bottom);
            this.ThumbIndex = ConvertUIPositionToIndex(newMargin.Left);
            InvalidateVisual();
        }
        /// <summary>
        /// Limits the dragged margin to the range from min to ActualWidth minus min. For example,
        /// min 21 and width 500 limit it to 21..479.
        /// </summary>
        double DragRangeCollection(double thumbWidth, double newMarginLeft)
        {
            double min = TableContentMarginLeft - thumbWidth / 2;

            if (newMarginLeft < min)
                return min;
            if (newMarginLeft > this.ActualWidth - min)
            {
                return this.ActualWidth - min;
            }
            return newMarginLeft;
        }
    }
}
