/*
 * A WPF control that draws a table of treatment stages: one row for each tooth that is not missing
 * in the first step, one column for each key stage, and a highlighted vertical marker at the
 * current step. When DentalSteps is assigned, the row list is rebuilt first and then the layout
 * sizes are recomputed from it. OnRender recomputes the layout on every pass before drawing, so
 * the drawing methods always share the same row count, content height and column width. A change
 * to CurrentStepIndex refreshes the current step's tooth data and asks for a redraw.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace cyleLio.View
{
    /// <summary>
    /// StageEditorTable.xaml 的交互逻辑
    /// </summary>
    public partial class StageEditorTable : UserControl
    {
        /// <summary>
        /// One-based positions of the teeth that are not missing in the first step's TreatInfos,
        /// one table row each, in order. For example, with four entries where the second is
        /// missing, this holds 1, 3, 4.
        /// </summary>
        private List<int> resultQuery;
        /// <summary>
        /// The layout fields below are filled by RefreshContentLayoutSize from the row count,
        /// ActualWidth and StageSet, and the drawing methods read them.
        /// </summary>
        private double StepStateRowHeight;
        private double ContentRowSpacingHeight;
        private double ContentHeight;
        private double TableContentWidth;
        private double StageContentWidth;

        /// <summary>
        /// Vertical offset of the grid's top border; the row lines and column lines all start here.
        /// </summary>
        public double TableContentMarginTop
        {
            get { return (double)GetValue(TableContentMarginTopProperty); }
            set { SetValue(TableContentMarginTopProperty, value); }
        }
        public static readonly DependencyProperty TableContentMarginTopProperty =
            DependencyProperty.Register("TableContentMarginTop", typeof(double), typeof(StageEditorTable), new PropertyMetadata(0D));

        /// <summary>
        /// Left offset of the grid, which defaults to 26. Row labels are drawn at x = 2, inside
        /// this strip.
        /// </summary>
        public double TableContentMarginLeft
        {
            get { return (double)GetValue(TableContentMarginLeftProperty); }
            set { SetValue(TableContentMarginLeftProperty, value); }
        }
        public static readonly DependencyProperty TableContentMarginLeftProperty =
            DependencyProperty.Register("TableContentMarginLeft", typeof(double), typeof(StageEditorTable), new PropertyMetadata(26D));

        /// <summary>
        /// Width of one stage column. RefreshContentLayoutSize overwrites it on every render, so a
        /// value set from outside lasts only until the next redraw.
        /// </summary>
        public double TableColumnWidth
        {
            get { return (double)GetValue(TableColumnWidthProperty); }
            set { SetValue(TableColumnWidthProperty, value); }
        }
        public static readonly DependencyProperty TableColumnWidthProperty =
            DependencyProperty.Register("TableColumnWidth", typeof(double), typeof(StageEditorTable), new PropertyMetadata(0D));

        public ObservableCollection<StepBase> DentalSteps
        {
            get { return (ObservableCollection<StepBase>)GetValue(DentalStepsProperty); }
            set { SetValue(DentalStepsProperty, value); }
        }
        /// <summary>
        /// The metadata passes only a change callback, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty DentalStepsProperty =
            DependencyProperty.Register("DentalSteps", typeof(ObservableCollection<StepBase>), typeof(StageEditorTable), new PropertyMetadata(DentalStepsPropertyChanged));

        private static void DentalStepsPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var stageTable = sender as StageEditorTable;
            // A null value or a value of another type is ignored, and the rows from the previous
            // collection stay in place.
            if (!(e.NewValue is ObservableCollection<StepBase>))
                return;
            // The rows must be rebuilt before the layout, because ContentHeight and the control's
            // Height depend on the row count.
            stageTable.QueryFindKeyStepIndexInfo();
            stageTable.RefreshContentLayoutSize();
            stageTable.InvalidateVisual();
        }

        public int CurrentStepIndex
        {
            get { return (int)GetValue(CurrentStepIndexProperty); }
            set { SetValue(CurrentStepIndexProperty, value); }
        }
        public static readonly DependencyProperty CurrentStepIndexProperty =
            DependencyProperty.Register("CurrentStepIndex", typeof(int), typeof(StageEditorTable), new PropertyMetadata(0, CurrentStepIndexPropertyChanged));

        private static void CurrentStepIndexPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var stageTable = sender as StageEditorTable;
            int index = (int)e.NewValue;
            stageTable.RefreshTreateInfo(index);
        }

        /// <summary>
        /// No change callback is registered, so a new StageSet takes effect only on the next
        /// render. The drawing code expects at least one stage.
        /// </summary>
        public ObservableCollection<KeyStageInfo> StageSet
        {
            get { return (ObservableCollection<KeyStageInfo>)GetValue(StageSetProperty); }
            set { SetValue(StageSetProperty, value); }
        }
        public static readonly DependencyProperty StageSetProperty =
            DependencyProperty.Register("StageSet", typeof(ObservableCollection<KeyStageInfo>), typeof(StageEditorTable));

        public ObservableCollection<ToothTreatInfo> CurrentStepToothTreatInfos
        {
            get { return (ObservableCollection<ToothTreatInfo>)GetValue(CurrentStepToothTreatInfosProperty); }
            set { SetValue(CurrentStepToothTreatInfosProperty, value); }
        }
        public static readonly DependencyProperty CurrentStepToothTreatInfosProperty =
            DependencyProperty.Register("CurrentStepToothTreatInfos", typeof(ObservableCollection<ToothTreatInfo>), typeof(StageEditorTable));

        public int ToothTreatDataType
        {
            get { return (int)GetValue(ToothTreatDataTypeProperty); }
            set { SetValue(ToothTreatDataTypeProperty, value); }
        }
        public static readonly DependencyProperty ToothTreatDataTypeProperty =
            DependencyProperty.Register("ToothTreatDataType", typeof(int), typeof(StageEditorTable), new PropertyMetadata(0));


        private readonly Typeface _formattedTypeface;
        /// <summary>
        /// Sets fixed sizes of 32 for each row and 15 for the spacing below the table. The typeface
        /// is captured once from the control's font settings.
        /// </summary>
        public StageEditorTable()
        {
            resultQuery = new List<int>();
            StepStateRowHeight = 32;
            ContentRowSpacingHeight = 15;
            try
            {
                InitializeComponent();
                _formattedTypeface = new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch);
                // ActualWidth is zero until the control has been laid out, so the column sizes are
                // recomputed and a redraw is requested once the control has loaded.
                this.Loaded += (object sender, RoutedEventArgs e) =>
                {
                    try
                    {
                        RefreshContentLayoutSize();
                        this.InvalidateVisual();
                    }
                    catch (Exception ex)
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                        Helper.ExceptionHandle(ex);
                    }
                };
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                // Nothing is drawn until the control has a real size. This avoids computing
                // columns from a zero width.
                if (this.ActualWidth == 0.0)
                    return;
                if (this.ActualHeight == 0.0)
                    return;
                RefreshContentLayoutSize();
                var setpTitleBackBrushBrush = (SolidColorBrush)FindResource("SecondaryAccentBrush");
                var brush = (SolidColorBrush)FindResource("GrayBrush01");
                // The current-step highlight is drawn first so the row and column lines paint over
                // its fill.
                DrawKeyStepIndexMarkLine(drawingContext, CurrentStepIndex, (Brush)(Brushes.Orange));
                DrawStepDataInfo(drawingContext, brush);
                DrawStageLine(drawingContext, brush);
                base.OnRender(drawingContext);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Draws a horizontal line at the top of each row and the row's tooth label, then a closing
        /// line below the last row. For example, with three rows and a top margin of 0, the lines
        /// fall at y = 0, 32, 64 and 96.
        /// </summary>
        private void DrawStepDataInfo(DrawingContext drawingContext, Brush brush)
        {
            try
            {
                for (int i = 0; i < resultQuery.Count; i++)
                {
                    int item = resultQuery[i];
                    double start1X = TableContentMarginLeft;
                    double start1Y = TableContentMarginTop + StepStateRowHeight * i;
                    double end1X = TableContentWidth + start1X;
                    double end1Y = start1Y;
                    drawingContext.DrawLine(new Pen(brush, 1), new Point(start1X, start1Y), new Point(end1X, end1Y));
                    // Each label is the stored one-based position converted by ConvertNumToFDINum,
                    // drawn at x = 2 and shifted down by half the font size.
                    FormattedText aFormattedText = new FormattedText(ToothBaseBlockReference.ConvertNumToFDINum(item.ToString()), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _formattedTypeface, FontSize, Brushes.Black);
                    drawingContext.DrawText(aFormattedText, new Point(2, start1Y + FontSize / 2));
                }
                double x = TableContentMarginLeft;
                double y = TableContentMarginTop + StepStateRowHeight * resultQuery.Count;
                double x2 = TableContentWidth + x;
                double y2 = y;
                drawingContext.DrawLine(new Pen(brush, 1), new Point(x, y), new Point(x2, y2));
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Draws vertical column borders, one more than the number of stages so each column is
        /// closed on both sides. With an empty StageSet it still draws two lines. For example, with
        /// 3 stages, a width of 100 and a margin of 26, the lines are at x = 26, 126, 226 and 326.
        /// </summary>
        private void DrawStageLine(DrawingContext drawingContext, Brush brush)
        {
            try
            {
                double startMarginX = 0,
                 startMarginY = 0,
                 endMarginX = 0,
                 endMarginY = 0;
                int stageCount = 1;
                int lineIndex = 0;
                if (StageSet.Count >= 1)
                {
                    stageCount = StageSet.Count + 1;
                }
                else
                {
                    stageCount = 2;
                }
                for (lineIndex = 0; lineIndex < stageCount; lineIndex++)
                {
                    startMarginX = TableContentMarginLeft + TableColumnWidth * lineIndex;
                    startMarginY = TableContentMarginTop;
                    endMarginX = startMarginX;
                    endMarginY = startMarginY + ContentHeight;
                    if (lineIndex != 0 && lineIndex <= StageSet.Count)
                    {
                        _ = this.StageSet[lineIndex - 1].KeyStepIndex;
                    }
                    drawingContext.DrawLine(new Pen(brush, 1), new Point(startMarginX, startMarginY), new Point(endMarginX, endMarginY));
                }
                // In doctor-designed mode the stage columns stop short of the full table width, so
                // an extra line marks the right edge of the whole table content.
                if (StageTreatInfoView.IsDoctorDesigned)
                {
                    startMarginX = TableContentMarginLeft + TableContentWidth;
                    startMarginY = TableContentMarginTop;
                    endMarginX = startMarginX;
                    endMarginY = startMarginY + ContentHeight;
                    drawingContext.DrawLine(new Pen(brush, 1), new Point(startMarginX, startMarginY), new Point(endMarginX, endMarginY));
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Splits one stage column into equal slots, one per step in StepIndexSet, and draws a line
        /// at the right end of each slot. StageIndex is used as the column number, and steps are
        /// placed relative to the stage's first step.
        /// </summary>
        private void DrawStageStepLine(DrawingContext drawingContext, KeyStageInfo item)
        {
            try
            {
                var brush = (SolidColorBrush)FindResource("GrayBrush01");
                double serverWidth = this.TableColumnWidth / item.StepIndexSet.Count;
                int firstIndex = item.StepIndexSet.First();
                for (int i = 0; i < item.StepIndexSet.Count; i++)
                {
                    int index = item.StepIndexSet[i];
                    double startX = TableColumnWidth * item.StageIndex + (index - firstIndex + 1) * serverWidth;
                    startX += TableContentMarginLeft;
                    double startY = this.TableContentMarginTop;
                    double endX = startX;
                    double endY = startY + ContentHeight;
                    drawingContext.DrawLine(new Pen(brush, 1), new Point(startX, startY), new Point(endX, endY));
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Fills the area from the left margin to the current step's x position with a pale color,
        /// then draws a 3-pixel line at that x from y = 0 down to the bottom of the content. At
        /// step 0 the fill has zero width.
        /// </summary>
        private void DrawKeyStepIndexMarkLine(DrawingContext drawingContext, int stepIndex, Brush brush)
        {
            try
            {
                SolidColorBrush vBrush = new SolidColorBrush(Color.FromRgb(255, 249, 237));
                double startX = FindStageIndex(stepIndex);
                double startY = 0d;
                double endX = startX;
                double endY = ContentHeight + startY + TableContentMarginTop;
                // In doctor-designed mode, a step past the last step of the last stage is moved to
                // the right edge of the whole table, beyond the stage columns. StageSet must not
                // be empty here, because Last() throws on an empty sequence.
                if (StageTreatInfoView.IsDoctorDesigned && stepIndex > StageSet.Last().StepIndexSet.Last())
                {
                    startX = TableContentMarginLeft + TableContentWidth;
                    endX = startX;
                }
                drawingContext.DrawRectangle(vBrush, null, new Rect(TableContentMarginLeft, TableContentMarginTop, startX - TableContentMarginLeft, ContentHeight));
                drawingContext.DrawLine(new Pen(brush, 3d), new Point(startX, startY), new Point(endX, endY));
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Despite its name, returns an x coordinate rather than an index. Step 0 maps to the left
        /// margin. The step just after the final step, or a step found in no stage, maps to the
        /// right edge of the stage columns. Any other step maps to the end of its slot within its
        /// stage's column.
        /// </summary>
        double FindStageIndex(int stepIndex)
        {
            try
            {
                int lastStepIndex = 0;
                KeyStageInfo keyStageInfo = null;
                double dxCol = 0;
                if (stepIndex == 0)
                {
                    return TableContentMarginLeft;
                }

                lastStepIndex = StageSet.Last().StepIndexSet.Last();
                if (stepIndex == lastStepIndex + 1)
                {
                    return TableContentMarginLeft + StageSet.Count * TableColumnWidth;
                }
                for (int j = 0; j < StageSet.Count; j++)
                {
                    if (StageSet[j].StepIndexSet.Contains(stepIndex))
                    {
                        keyStageInfo = StageSet[j];
                        break;
                    }
                }
                if (keyStageInfo == null)
                {
                    return TableContentMarginLeft + StageSet.Count * TableColumnWidth;
                }
                dxCol = TableColumnWidth / keyStageInfo.StepIndexSet.Count;
                // Example: a stage with StageIndex 1 and steps 5 to 8, a column width of 100 and a
                // margin of 26 gives step 6 at 100 + 25 × 2 + 26 = 176.
                return keyStageInfo.StageIndex * TableColumnWidth + dxCol * (stepIndex - keyStageInfo.StepIndexSet.First() + 1) + TableContentMarginLeft;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Draws a single string using the control's captured typeface and FontSize.
        /// </summary>
        private void DrawText(DrawingContext drawingContext, string text, Point point, Brush brush)
        {
            try
            {
                FormattedText aFormattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _formattedTypeface, FontSize, brush);
                drawingContext.DrawText(aFormattedText, point);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Updates CurrentStepToothTreatInfos for the step at index. Only key steps other than step
        /// 0 get a list, which holds the step's teeth that are not missing; for every other step it
        /// is set to null.
        /// </summary>
        public void RefreshTreateInfo(int index)
        {
            try
            {
                // When index falls outside DentalSteps, the list is replaced with the main window
                // plan's steps if their counts differ. The assignment triggers
                // DentalStepsPropertyChanged, which rebuilds the rows and the layout.
                if (DentalSteps.Count <= index)
                {
                    var steps = Helper.GetMainWindow().VM.DentureViewerVM.Plan.Steps;
                    if (DentalSteps.Count != steps.Count)
                        DentalSteps = steps;
                }
                if (DentalSteps[index].IsKey && (index != 0))
                {
                    CurrentStepToothTreatInfos = new ObservableCollection<ToothTreatInfo>(DentalSteps[index].TreatInfos.Where(item => !item.IsMissing).ToList());
                }
                else
                {
                    CurrentStepToothTreatInfos = null;
                }
                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Derives every size from the row count and the control width. For example, with 3 rows,
        /// an ActualWidth of 526, the default margins, 4 stages and doctor-designed mode off, the
        /// content height is 96, the width is 500, each column is 125 wide and Height becomes 111.
        /// </summary>
        private void RefreshContentLayoutSize()
        {
            try
            {
                ContentHeight = (double)resultQuery.Count * StepStateRowHeight;
                TableContentWidth = this.ActualWidth - TableContentMarginLeft;
                if (StageTreatInfoView.IsDoctorDesigned)
                {
                    // In doctor-designed mode the doctor toolbar width is taken out of the width
                    // shared among the stage columns.
                    StageContentWidth = TableContentWidth - StageTreatInfoView.DoctorToolbarWidth;
                }
                else
                    StageContentWidth = TableContentWidth;
                TableColumnWidth = StageContentWidth / StageSet.Count;

                // Setting Height here makes the control's height follow the number of rows.
                this.Height = ContentHeight + TableContentMarginTop + ContentRowSpacingHeight;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Builds resultQuery from the first step only, so every later step is drawn with the same
        /// rows. A null or empty DentalSteps returns early, before the clear, and keeps the
        /// previous rows.
        /// </summary>
        private void QueryFindKeyStepIndexInfo()
        {
            try
            {
                ToothTreatInfo[] toothTreatInfos;
                if (DentalSteps == null)
                    return;
                if (DentalSteps.Count == 0)
                    return;
                resultQuery.Clear();
                toothTreatInfos = DentalSteps.First().TreatInfos.ToArray();
                for (int i = 0; i < toothTreatInfos.Length; i++)
                {
                    ToothTreatInfo info = toothTreatInfos[i];
                    if (info.IsMissing)
                        continue;
                    resultQuery.Add(i + 1);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
    }
}
