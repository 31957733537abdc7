/*
 * Draws a step-by-tooth staging chart directly in OnRender: 32 labelled horizontal tooth lines,
 * vertical lines and index labels for key steps, and per-step marks for tooth movement, missing
 * teeth, attachments, treatment and IPR values, with an orange marker on the current step on top.
 * Assigning StepSource runs UpdateData, which rebuilds four per-step tables from the steps and
 * from the main window's IPR site list. These tables are indexed by step and hold 1-based tooth
 * numbers or tooth-to-value maps. The current-step dependency properties overwrite a single table
 * entry through the UpdateGridDataWith… methods, using CurrentStepValue as the step index. Layout
 * depends on gridLeft and gridTop, set in the Loaded handler, and on ColumnWidth and RowHeight,
 * which DrawGridWithNum recomputes at the start of every render, so every other drawing step must
 * run after it.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cymeTo.Core.Extensions;

namespace cyleLio.View
{
    /// <summary>
    /// StagingViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class StagingViewControl : UserControl
    {
        //牙齿集合，第一层集合的下标为步骤，第二层集合的下标为牙齿序号
        List<List<int>> ToothTransformInfo;

        /// <summary>
        /// Per step, the 1-based tooth numbers that carry an attachment. UpdateData fills it from
        /// DentalTreatmentStep.Attachments, and DrawToothAttachmentInfo puts a 9x9 icon where the
        /// step line crosses the tooth line.
        /// </summary>
        List<List<int>> AttachmentInfo;

        /// <summary>
        /// Per step, the 1-based tooth numbers drawn with the treatment icon. UpdateData leaves
        /// every entry empty except the last, which it sets to the same list instance as the
        /// deduplicated AttachmentInfo[0].
        /// </summary>
        List<List<int>> ToothTreatmentInfo;

        /// <summary>
        /// Per step, a map from tooth number to a signed IPR value. The sign chooses the add or
        /// minus image in DrawToothIPRInfo, and the absolute value is printed beside it.
        /// </summary>
        List<Dictionary<int, double>> ToothIPRInfo;

        //画图区域左边界
        private double gridLeft;

        //画图区域上边界
        private double gridTop;

        //列头文字纵向偏移
        private const double HeaderTextOffset = 26;

        /// <summary>
        /// Shared by every text run in OnRender, so row labels, step numbers, IPR values and the
        /// current-step marker all use the system message font.
        /// </summary>
        private Typeface textTypeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        #region 属性

        /// <summary>
        /// 步骤源
        /// </summary>
        public static readonly DependencyProperty StepSourceProperty = DependencyProperty.Register(nameof(StepSource), typeof(ObservableCollection<StepBase>), typeof(StagingViewControl), new PropertyMetadata(OnStepSourceChanged));
        /// <summary>
        /// Only replacing the whole collection fires OnStepSourceChanged, because this class does
        /// not subscribe to CollectionChanged. If steps are added inside the same collection, the
        /// next render recomputes the columns from the new count, but the per-step tables stay at
        /// their old size.
        /// </summary>
        public ObservableCollection<StepBase> StepSource
        {
            get
            {
                return (ObservableCollection<StepBase>)GetValue(StepSourceProperty);
            }
            set
            {
                this.SetValue(StepSourceProperty, value);
            }
        }
        /// <summary>
        /// Rebuilds all four per-step tables from the new steps, then requests a redraw. With a
        /// null value, UpdateData first replaces the tables with empty lists and then throws on
        /// steps.Count. The exception is logged here and InvalidateVisual is not reached.
        /// </summary>
        private static void OnStepSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var svc = (StagingViewControl)sender;
                var newStepSource = (ObservableCollection<StepBase>)e.NewValue;
                svc.UpdateData(newStepSource); 
                svc.InvalidateVisual();
            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 当前正在编辑的步骤
        /// </summary>
        public static readonly DependencyProperty EditingStepProperty = DependencyProperty.Register(nameof(EditingStep), typeof(StepBase), typeof(StagingViewControl), new PropertyMetadata(OnEditingStepChanged));
        public StepBase EditingStep
        {
            get
            {
                return (StepBase)GetValue(EditingStepProperty);
            }
            set
            {
                SetValue(EditingStepProperty, value);
            }
        }
        private static void OnEditingStepChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 当前选中的牙齿索引
        /// </summary>
        public static readonly DependencyProperty EditingToothIndexProperty = DependencyProperty.Register(nameof(EditingToothIndex), typeof(int), typeof(StagingViewControl), new PropertyMetadata(OnEditingToothIndexChanged));
        public int EditingToothIndex
        {
            get
            {
                return (int)GetValue(EditingToothIndexProperty);
            }
            set
            {
                SetValue(EditingToothIndexProperty, value);
            }
        }
        /// <summary>
        /// Rewrites the current step's entry in the movement table from CurrentStepToothTransInfo,
        /// using CurrentStepValue truncated to int as the step index. If that collection is null,
        /// ToList throws and the error is only logged.
        /// </summary>
        private static void OnEditingToothIndexChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {

                var svcs = (StagingViewControl)sender;
                svcs.UpdateGridDataWithTreatInfo((int)svcs.CurrentStepValue, svcs.CurrentStepToothTransInfo.ToList());

            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 当前步骤的牙齿治疗信息
        /// </summary>
        public static readonly DependencyProperty CurrentStepToothTransInfoProeprty = DependencyProperty.Register(nameof(CurrentStepToothTransInfo), typeof(ObservableCollection<ToothTreatInfo>), typeof(StagingViewControl), new PropertyMetadata(OnCurrentStepToothTransInfo));
        public ObservableCollection<ToothTreatInfo> CurrentStepToothTransInfo
        {
            get
            {
                return (ObservableCollection<ToothTreatInfo>)GetValue(CurrentStepToothTransInfoProeprty);
            }
            set
            {
                this.SetValue(CurrentStepToothTransInfoProeprty, value);
            }
        }
        /// <summary>
        /// Passes the previous collection (e.OldValue), not the new one, to rewrite the movement
        /// entry of the step at CurrentStepValue. The first assignment, where the old value is
        /// null, changes nothing. Each entry's tooth number is its list position plus one.
        /// </summary>
        private static void OnCurrentStepToothTransInfo(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var svc = (StagingViewControl)sender;
                if (e.OldValue == null)
                    return;
                var oldToothTreatInfo = (e.OldValue as ObservableCollection<ToothTreatInfo>).ToList();
                svc.UpdateGridDataWithTreatInfo((int)svc.CurrentStepValue, oldToothTreatInfo);
            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 当前步骤的附件增加信息
        /// </summary>
        public static readonly DependencyProperty CurrentStepAttachmentAddedsProperty = DependencyProperty.Register(nameof(CurrentStepAttachmentAddeds), typeof(ObservableCollection<StepAttachment>), typeof(StagingViewControl), new PropertyMetadata(OnCurrentStepAttachmentAddedsChanged));
        public ObservableCollection<StepAttachment> CurrentStepAttachmentAddeds
        {
            get
            {
                return (ObservableCollection<StepAttachment>)GetValue(CurrentStepAttachmentAddedsProperty);
            }
            set
            {
                this.SetValue(CurrentStepAttachmentAddedsProperty, value);
            }
        }
        /// <summary>
        /// Follows the same pattern for attachment additions. It is skipped when there was no
        /// previous collection; otherwise the old items go to UpdateGridDataWithAttachmentAdded,
        /// which only requests a redraw.
        /// </summary>
        private static void OnCurrentStepAttachmentAddedsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var svc = (StagingViewControl)sender;
                if (e.OldValue == null)
                    return;
                var oldAttachmentAddedInfo = (e.OldValue as ObservableCollection<StepAttachment>).ToList();
                svc.UpdateGridDataWithAttachmentAdded((int)svc.CurrentStepValue, oldAttachmentAddedInfo);
            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 当前步骤的附件减去信息
        /// </summary>
        public static readonly DependencyProperty CurrentStepAttachmentRemovedsProperty = DependencyProperty.Register(nameof(CurrentStepAttachmentRemoveds), typeof(ObservableCollection<SingleAttachment>), typeof(StagingViewControl), new PropertyMetadata(OnCurrentStepAttachmentRemovedsChanged));
        public ObservableCollection<SingleAttachment> CurrentStepAttachmentRemoveds
        {
            get
            {
                return (ObservableCollection<SingleAttachment>)GetValue(CurrentStepAttachmentRemovedsProperty);
            }
            set
            {
                this.SetValue(CurrentStepAttachmentRemovedsProperty, value);
            }
        }
        private static void OnCurrentStepAttachmentRemovedsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 当前步骤的IPR增加信息
        /// </summary>
        public static readonly DependencyProperty CurrentStepIPRSpaceAddedsProperty = DependencyProperty.Register(nameof(CurrentStepIPRSpaceAddeds), typeof(ObservableCollection<IPR>), typeof(StagingViewControl), new PropertyMetadata(OnCurrentStepIPRSpaceAddedsChanged));
        public ObservableCollection<IPR> CurrentStepIPRSpaceAddeds
        {
            get
            {
                return (ObservableCollection<IPR>)GetValue(CurrentStepIPRSpaceAddedsProperty);
            }
            set
            {
                this.SetValue(CurrentStepIPRSpaceAddedsProperty, value);
            }
        }
        /// <summary>
        /// Follows the same pattern for IPR additions: the previous collection's items replace the
        /// IPR map of the step at CurrentStepValue, once an earlier collection existed.
        /// </summary>
        private static void OnCurrentStepIPRSpaceAddedsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var svc = (StagingViewControl)sender;
                if (e.OldValue == null)
                    return;
                var oldIPRAdded = (e.OldValue as ObservableCollection<IPR>).ToList();
                svc.UpdateGridDataWithIPRAdded((int)svc.CurrentStepValue, oldIPRAdded);
            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 当前步骤的IPR减去信息
        /// </summary>
        public static readonly DependencyProperty CurrentStepIPRSpaceRemovedIdsProperty = DependencyProperty.Register(nameof(CurrentStepIPRSpaceRemovedIds), typeof(List<string>), typeof(StagingViewControl), new PropertyMetadata(OnCurrentStepIPRSpaceRemovedIdsChanged));
        public List<string> CurrentStepIPRSpaceRemovedIds
        {
            get
            {
                return (List<string>)GetValue(CurrentStepIPRSpaceRemovedIdsProperty);
            }
            set
            {
                this.SetValue(CurrentStepIPRSpaceRemovedIdsProperty, value);
            }
        }
        private static void OnCurrentStepIPRSpaceRemovedIdsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 画图区域边缘厚度
        /// </summary>
        private static readonly DependencyProperty MarginThicknessProperty = DependencyProperty.Register(nameof(MarginThickness), typeof(Thickness), typeof(StagingViewControl));
        /// <summary>
        /// Read only in the Loaded handler, where its Left becomes gridLeft and its Top plus
        /// HeaderHeight becomes gridTop. No change callback is registered, so later assignments do
        /// not move the drawing.
        /// </summary>
        public Thickness MarginThickness
        {
            get
            {
                return (Thickness)GetValue(MarginThicknessProperty);
            }
            set
            {
                SetValue(MarginThicknessProperty, value);
            }
        }

        /// <summary>
        /// 画分割线区域高度
        /// </summary>
        private static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register(nameof(HeaderHeight), typeof(int), typeof(StagingViewControl));
        /// <summary>
        /// Added to MarginThickness.Top to form gridTop at load time. It is also used directly,
        /// without the margin, as the vertical base for the key-step labels and the current-step
        /// marker.
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                return (int)GetValue(HeaderHeightProperty);
            }
            set
            {
                SetValue(HeaderHeightProperty, value);
            }
        }

        /// <summary>
        /// 当前步骤的缺牙信息
        /// </summary>
        private static readonly DependencyProperty ToothLackedProperty = DependencyProperty.Register(nameof(ToothLacked), typeof(ObservableCollection<int>), typeof(StagingViewControl), new PropertyMetadata(OnToothLackedChanged));
        public ObservableCollection<int> ToothLacked
        {
            get
            {
                return (ObservableCollection<int>)GetValue(ToothLackedProperty);
            }
            set
            {
                this.SetValue(ToothLackedProperty, value);
            }
        }
        /// <summary>
        /// Redraws only when a collection is assigned. Setting null requests no render, though the
        /// next render skips the missing-tooth layer. Edits inside the same collection do not fire
        /// this callback.
        /// </summary>
        private static void OnToothLackedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var svc = (StagingViewControl)sender;
            if (e.NewValue != null)
            {
                svc.InvalidateVisual();
            }
        }

        /// <summary>
        /// 当前选中的步骤值
        /// </summary>
        public static readonly DependencyProperty CurrentStepValueProperty = DependencyProperty.Register(nameof(CurrentStepValue), typeof(double), typeof(StagingViewControl));
        /// <summary>
        /// Truncated to int wherever it is read: as the table index for the UpdateGridDataWith…
        /// calls and as the column of the orange marker. No change callback is registered, so
        /// setting it does not by itself cause a redraw.
        /// </summary>
        public double CurrentStepValue
        {
            get
            {
                return (double)GetValue(CurrentStepValueProperty);
            }
            set
            {
                SetValue(CurrentStepValueProperty, value);
            }
        }

        /// <summary>
        /// 行高
        /// </summary>
        public double RowHeight { get; private set; } = -1;

        /// <summary>
        /// 列宽
        /// </summary>
        public double ColumnWidth { get; private set; } = -1;

        /// <summary>
        /// 表格线颜色
        /// </summary>
        public SolidColorBrush GridLineColorBrush { get; set; } = new SolidColorBrush(new Color { A = 255, R = 0, G = 0, B = 0 });

        public event StepChangedEventHandler StepChanged;

        #endregion

        public delegate void StepChangedEventHandler(object sender, ValueChangedEventArgs e);

        /// <summary>
        /// Copies the event into a local before the null check, so an unsubscribe between the check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnStepChanged(double oldValue, double newValue)
        {
            StepChangedEventHandler handler = this.StepChanged;
            if (handler != null)
                handler(this, new ValueChangedEventArgs(oldValue, newValue));
        }
        public class ValueChangedEventArgs : EventArgs
        {
            readonly double oldValue;
            readonly double newValue;

            public double OldValue
            {
                get
                {
                    return oldValue;
                }
            }
            public double NewValue
            {
                get
                {
                    return newValue;
                }
            }

            public ValueChangedEventArgs(double oldValueParam, double newValueParam)
            {
                oldValue = oldValueParam;
                newValue = newValueParam;
            }
        }

        #region 构造函数

        /// <summary>
        /// Adds 31 row definitions. RowHeight divides the grid height by the total row count, and
        /// the 32 tooth lines are spaced by that height from gridTop. With no rows from markup, the
        /// lines therefore run from the grid's top edge to its bottom edge.
        /// </summary>
        public StagingViewControl()
        {
            try
            {
                InitializeComponent();
                grid.ShowGridLines = false;
                for (int i = 1; i < 32; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition());
                }
                // gridLeft and gridTop stay zero until Loaded fires, so a render before that draws
                // relative to the control's own origin.
                this.Loaded += VCStageview_Loaded;
            }
            catch (Exception ex)
            {
                // Breaks into the debugger only when one is attached, then passes the exception to
                // the common handler instead of letting construction fail.
                if (Debugger.IsAttached) Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        //初次加载
        private void VCStageview_Loaded(object sender, RoutedEventArgs e)
        {
            // Captured once: the grid origin is offset horizontally by the left margin and
            // vertically by the top margin plus the header height.
            gridLeft = MarginThickness.Left;
            gridTop = MarginThickness.Top + HeaderHeight;
            InvalidateVisual();
        }

        #endregion

        #region 重绘

        /// <summary>
        /// Layers are painted in order, each over the previous one: grid and labels, movement
        /// segments, missing-tooth lines and icons, attachment icons, treatment icons, IPR marks,
        /// then the current-step marker. Nothing is drawn while StepSource is null, and exceptions
        /// are logged rather than rethrown.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                if (StepSource == null)
                    return;

                // Must come first because it sets ColumnWidth and RowHeight, which every later
                // layer reads.
                DrawGridWithNum(drawingContext);

                DrawToothTransformInfo(drawingContext);//牙齿转换

                DrawToothLackedInfo(drawingContext);//缺牙

                DrawToothAttachmentInfo(drawingContext);//附件

                DrawToothTreatmentInfo(drawingContext);//治疗信息

                DrawToothIPRInfo(drawingContext);//IPR

                DrawCurrentStep(drawingContext);

                base.OnRender(drawingContext);
            }
            catch (Exception ex)
            {
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// 画表格线、行头（牙齿序号）及列头（关键步骤值）
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawGridWithNum(DrawingContext drawingContext)
        {
            // Creates one column per gap between steps: N steps give N-1 columns, and step i sits
            // on the line at gridLeft + i*ColumnWidth. Step 0 is therefore the left edge and step
            // N-1 the right edge. For example, 11 steps on a 500-wide grid give 10 columns of 50,
            // with step 4 at gridLeft + 200.
            grid.ColumnDefinitions.Clear();
            for (int i = 1; i < StepSource.Count; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Both sizes come from the grid's current actual size on every render, so a resize
            // needs only a redraw.
            ColumnWidth = grid.ActualWidth / grid.ColumnDefinitions.Count;
            RowHeight = grid.ActualHeight / grid.RowDefinitions.Count;

            // The same pen resource is reused for the missing-tooth lines, which makes those lines
            // look like the grid lines they cover.
            Pen pen = (Pen)FindResource("GridLineColorBrush-SeperateGrid");
            pen.Thickness = 1;

            //横线（1-32）
            for (int i = 1; i <= 32; i++)
            {
                // Line i belongs to tooth i. Tooth n lies on y = gridTop + (n-1)*RowHeight, the
                // same formula every later layer uses.
                Point startPosition = new Point(gridLeft, gridTop + (i - 1) * RowHeight);
                Point endPosition = new Point(gridLeft + grid.ActualWidth, gridTop + (i - 1) * RowHeight);
                drawingContext.DrawLine(pen, startPosition, endPosition);
            }

            //关键步骤竖线
            for (int i = 0; i < StepSource.Count; i++)
            {
                // Only key steps get a vertical line; ordinary steps still occupy their columns
                // but have no line.
                if (!StepSource[i].IsKey)
                    continue;

                Point startPosition = new Point(gridLeft + i * ColumnWidth, gridTop);
                Point endPosition = new Point(gridLeft + i * ColumnWidth, gridTop + grid.ActualHeight);
                drawingContext.DrawLine(pen, startPosition, endPosition);
            }

            const int headerFontSize = 14;
            const double headerSpace = 5;

            for (int j = 1; j <= 32; j++)
            {
                //行的值（1-32）
                int point = (j - 1) / 8 + 1;
                // Labels come in four blocks of eight rows: odd blocks count down and even blocks
                // count up. For example, j=1 gives No.1-8, j=8 gives No.1-1, j=9 gives No.2-1,
                // j=17 gives No.3-8 and j=32 gives No.4-8.
                int index = point % 2 == 0 ? (j - 1) % 8 + 1 : 8 - (j - 1) % 8;
                string head = $"No.{point}-{index}";
                // The same text is drawn twice. On the left it starts 26 px before gridLeft
                // (14*0.75*2 + 5) and 8 px above the row line (14/2 in integer arithmetic, plus
                // 1). On the right it starts 5 px past the grid's right edge, and its vertical
                // shift uses the control's own FontSize instead of 14.
                FormattedText formattedText = new FormattedText(head, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textTypeface, headerFontSize, (SolidColorBrush)FindResource("GridLineColorBrush-CellTextBrush"));

                //左侧行头
                drawingContext.DrawText(formattedText,
                    new Point(gridLeft - headerFontSize * 0.75 * 2 - headerSpace,
                    RowHeight * (j - 1) + gridTop - headerFontSize / 2 - 1)
                    );

                //右侧行头
                drawingContext.DrawText(formattedText,
                    new Point(gridLeft + grid.ActualWidth + headerSpace,
                    RowHeight * (j - 1) + gridTop - FontSize / 2 - 1)
                    );
            }

            for (int i = 0; i < StepSource.Count; i++)
            {
                if (!StepSource[i].IsKey)
                    continue;

                // Key-step labels show the zero-based step index. They are shifted left by 5.25
                // (14*0.75*0.5) to sit roughly centred on the line, at HeaderHeight + 26 from the
                // control's top regardless of MarginThickness.Top.
                FormattedText formattedText = new FormattedText(i.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textTypeface, headerFontSize, (SolidColorBrush)FindResource("GridLineColorBrush-CellTextBrush"));

                drawingContext.DrawText(formattedText, new Point(ColumnWidth * i + gridLeft - headerFontSize * 0.75 * 0.5, HeaderHeight + HeaderTextOffset));
            }
        }

        /// <summary>
        /// 牙齿转换线
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawToothTransformInfo(DrawingContext drawingContext)
        {
            if (ToothTransformInfo == null)
                return;

            Pen pen = (Pen)FindResource("GridLineColorBrush-TreatTempLine");
            // Starts at step 1 because a movement at step i is drawn as a horizontal segment
            // across the column from step i-1 to step i on that tooth's line. For example, tooth 5
            // moving at step 3 with ColumnWidth 50 gives a segment from gridLeft+100 to
            // gridLeft+150 at gridTop + 4*RowHeight.
            for (int i = 1; i < ToothTransformInfo.Count; i++)
            {
                if (ToothTransformInfo[i] == null)
                    continue;

                for (int j = 0; j < ToothTransformInfo[i].Count; j++)
                {
                    Point startPosition = new Point(ColumnWidth * (i - 1) + gridLeft, (ToothTransformInfo[i][j] - 1) * RowHeight + gridTop);
                    Point endPosition = new Point(ColumnWidth * i + gridLeft, (ToothTransformInfo[i][j] - 1) * RowHeight + gridTop);
                    drawingContext.DrawLine(pen, startPosition, endPosition);
                }
            }
        }

        /// <summary>
        /// 缺牙标志
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawToothLackedInfo(DrawingContext drawingContext)
        {
            if (ToothLacked == null)
                return;

            Pen pen = (Pen)FindResource("GridLineColorBrush-SeperateGrid");
            var toothLacked = (Image)FindResource("image_tooth_lacked");

            var width = 12d;
            var height = 12d;

            // Each missing tooth gets a full-width line redrawn over its row. It also gets a 12x12
            // icon centred on the step-1 line (x = gridLeft + ColumnWidth) rather than on any
            // particular step.
            for (int i = 0; i < ToothLacked.Count; i++)
            {
                int point = ToothLacked[i];
                Point startPosition = new Point(gridLeft, gridTop + (point - 1) * RowHeight);
                Point endPosition = new Point(gridLeft + grid.ActualWidth, gridTop + (point - 1) * RowHeight);

                drawingContext.DrawLine(pen, startPosition, endPosition);

                Point imagePosition = new Point(ColumnWidth + gridLeft - width / 2, (point - 1) * RowHeight + gridTop - height / 2);
                drawingContext.DrawImage(toothLacked.Source, new Rect(imagePosition, new Size(width, height)));
            }
        }

        /// <summary>
        /// 附件标志
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawToothAttachmentInfo(DrawingContext drawingContext)
        {
            if (AttachmentInfo == null)
                return;

            var toothattachement = (Image)FindResource("image_tooth_attachement");

            var width = 9d;
            var height = 9d;

            // Icons are centred on the crossing of step i's line and the tooth's line by
            // subtracting half their size. Null or empty step entries are skipped.
            for (int i = 0; i < AttachmentInfo.Count; i++)
            {
                if (AttachmentInfo[i] == null)
                    continue;
                if (AttachmentInfo[i].Count == 0)
                    continue;

                var toothAattacementnums = AttachmentInfo[i];
                for (int j = 0; j < toothAattacementnums.Count; j++)
                {
                    int point = toothAattacementnums[j];
                    Point startPosition = new Point(ColumnWidth * i + gridLeft - width / 2, (point - 1) * RowHeight + gridTop - height / 2);

                    drawingContext.DrawImage(toothattachement.Source, new Rect(startPosition, new Size(width, height)));
                }
            }
        }

        /// <summary>
        /// 治疗标志
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawToothTreatmentInfo(DrawingContext drawingContext)
        {
            if (ToothTreatmentInfo == null)
                return;

            var tooltreatment = (Image)FindResource("image_tooth_treatment");

            var width = 9d;
            var height = 9d;
            // Uses the same placement as attachments. Since UpdateData is the only code here that
            // fills this table, only the last step has entries.
            for (int i = 0; i < ToothTreatmentInfo.Count; i++)
            {
                if (ToothTreatmentInfo[i] == null)
                    continue;
                var toothTreatmentnums = ToothTreatmentInfo[i];
                if (toothTreatmentnums.Count == 0)
                    continue;

                for (int j = 0; j < toothTreatmentnums.Count; j++)
                {
                    int point = toothTreatmentnums[j];
                    Point startPosition = new Point(ColumnWidth * i + gridLeft - width / 2, (point - 1) * RowHeight + gridTop - height / 2);

                    drawingContext.DrawImage(tooltreatment.Source, new Rect(startPosition, new Size(width, height)));
                }
            }
        }

        /// <summary>
        /// IPR修改标志
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawToothIPRInfo(DrawingContext drawingContext)
        {
            if (ToothIPRInfo == null)
                return;

            const int iprFontSize = 7;
            for (int i = 0; i < ToothIPRInfo.Count; i++)
            {
                if (ToothIPRInfo[i] == null)
                    continue;
                if (ToothIPRInfo[i].Count == 0)
                    continue;

                foreach (var pair in ToothIPRInfo[i])
                {
                    Image toothIPR;
                    double height;
                    double width;
                    // Values above zero use the 12x6 add image; zero and below use the 12x8 minus
                    // image. The image is centred horizontally on the step line and vertically in
                    // the band between this tooth's line and the next. For example, with RowHeight
                    // 20 the add image's top sits 7 px below the tooth line.
                    if (pair.Value > 0)
                    {
                        toothIPR = (Image)FindResource("image_tooth_ipr_add");
                        width = 12d;
                        height = 6d;
                    }
                    else
                    {
                        toothIPR = (Image)FindResource("image_tooth_ipr_minus");
                        width = 12d;
                        height = 8d;
                    }
                    int point = pair.Key;
                    Point startPosition = new Point(ColumnWidth * i + gridLeft, (point - 1) * RowHeight + gridTop);

                    drawingContext.DrawImage(toothIPR.Source, new Rect(new Point(startPosition.X - width / 2, startPosition.Y + (RowHeight - height) / 2), new Size(width, height)));

                    // The printed number drops the sign and starts at the image's right edge,
                    // centred in the band by its 7-unit size. Double.ToString uses the current
                    // culture, so the decimal separator follows it.
                    double value = Math.Abs(pair.Value);
                    FormattedText formattedText = new FormattedText(value.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textTypeface, iprFontSize, Brushes.Black);

                    drawingContext.DrawText(formattedText, new Point(startPosition.X + width / 2, startPosition.Y + (RowHeight - iprFontSize) / 2));
                }
            }
        }

        /// <summary>
        /// 当前步骤标志
        /// </summary>
        /// <param name="drawingContext"></param>
        private void DrawCurrentStep(DrawingContext drawingContext)
        {
            Brush backgroundBrush = Brushes.Orange;
            Brush textBrush = Brushes.White;
            // The cast truncates, so a fractional value such as 4.7 marks step 4.
            int value = (int)(CurrentStepValue);
            var width = 26d;
            var height = 18d;
            var offset = 3d;
            // The orange box is 26 wide, centred on the step line, with its top at HeaderHeight +
            // 24 (27 minus 3), so it covers the key-step label drawn at HeaderHeight + 26. Its
            // text is centred using its measured width and drawn in the control's FontSize.
            drawingContext.DrawRectangle(backgroundBrush, null, new Rect(value * (ColumnWidth) + gridLeft - width / 2, HeaderHeight - offset + 27, width, height));
            FormattedText formattedText = new FormattedText(value.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, textTypeface, FontSize, textBrush);
            drawingContext.DrawText(formattedText, new Point(value * (ColumnWidth) + gridLeft - formattedText.Width / 2, (HeaderHeight + HeaderTextOffset) - offset / 2));
        }

        #endregion

        /// <summary>
        /// Rewrites one step's movement entry from a list where position k is tooth k+1 and
        /// IsTransformed marks a moved tooth. An index equal to the table length is pulled back to
        /// the last step, so 10 with 10 steps becomes 9. An index of -1 or an empty table changes
        /// nothing. A larger index throws out of range, and so does a table left null before
        /// StepSource is set; the property callbacks catch and log both.
        /// </summary>
        public void UpdateGridDataWithTreatInfo(int stepIndex, List<ToothTreatInfo> toothTreatInfos)
        {

            if (stepIndex == -1 || ToothTransformInfo.Count == 0)
            {
                return;
            }

            var toothTransformInfoTemp = new List<int>();
            for (int i = 0; i < toothTreatInfos.Count; i++)
            {
                if (toothTreatInfos[i].IsTransformed)
                {
                    toothTransformInfoTemp.Add(i + 1);
                }
            }

            if (stepIndex == ToothTransformInfo.Count)
            {
                stepIndex--;
            }

            // Catches negative indexes other than -1, since the step above only decrements an
            // index equal to a non-zero length.
            if (stepIndex < 0)
            {
                return;
            }

            ToothTransformInfo[stepIndex] = toothTransformInfoTemp;
            InvalidateVisual();
        }

        /// <summary>
        /// Changes no table and only requests a redraw unless stepIndex is -1, so attachment marks
        /// still come from the last UpdateData.
        /// </summary>
        public void UpdateGridDataWithAttachmentAdded(int stepIndex, List<StepAttachment> attachmentAddeds)
        {
            if (stepIndex == -1)
            {
                return;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Builds a tooth-number-to-value map from the items, skipping nulls; when two items name
        /// the same site, the later one wins. Values are stored as given, without the ConvertValue
        /// rounding used in UpdateData. The index is then clamped as in
        /// UpdateGridDataWithTreatInfo.
        /// </summary>
        public void UpdateGridDataWithIPRAdded(int stepIndex, List<IPR> iprAddeds)
        {
            if (stepIndex == -1)
            {
                return;
            }
            var toothIPRInfoTemp = new Dictionary<int, double>();

            for (int i = 0; i < iprAddeds.Count; i++)
            {
                var iprAdded = iprAddeds[i];
                if (iprAdded is null) continue;

                // Convert.ToInt32 throws if the site number cannot be converted, ending the update
                // before the table is touched.
                var targetSiteNumber = Convert.ToInt32(iprAdded.TargetSiteNumber);
                toothIPRInfoTemp[targetSiteNumber] = iprAdded.Value;
            }

            if (stepIndex == ToothIPRInfo.Count)
            {
                stepIndex--;
            }
            if (ToothIPRInfo.Count <= 0 || stepIndex < 0)
            {
                return;
            }
            ToothIPRInfo[stepIndex] = toothIPRInfoTemp;
            InvalidateVisual();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        private void UpdateData(ObservableCollection<StepBase> steps)
        {
            // Replaces the four tables with one empty slot per step, so every index lines up with
            // the steps. Anything written earlier through the UpdateGridDataWith… methods is
            // discarded.
            ToothTransformInfo = new List<List<int>>();
            AttachmentInfo = new List<List<int>>();
            ToothTreatmentInfo = new List<List<int>>();
            ToothIPRInfo = new List<Dictionary<int, double>>();
            for (int i = 0; i < steps.Count; i++)
            {
                ToothTransformInfo.Add(new List<int>());
                AttachmentInfo.Add(new List<int>());
                ToothTreatmentInfo.Add(new List<int>());
                ToothIPRInfo.Add(new Dictionary<int, double>());
            }

            //每个步骤转换的牙齿集合
            List<ToothTreatInfo> lastToothTreatInfo;
            // A tooth counts as moved at step i when its real transformation differs, per
            // IsSameMatrix, from the same tooth's transformation at step i-1. When the current one
            // is null, the step's own IsTransformed flag decides instead. Teeth are matched by
            // list position, so each step's TreatInfos needs at least as many entries as the next
            // step's. Step 0 is never marked.
            for (int i = 1; i < steps.Count; i++)
            {
                var curStep = steps[i];
                lastToothTreatInfo = steps[i - 1].TreatInfos.ToList();
                var curToothTransInfo = curStep.TreatInfos.ToList();
                for (int j = 0; j < curToothTransInfo.Count; j++)
                {
                    if (curToothTransInfo[j].RealTransformation != null)
                    {
                        if (!cymeTo.Algorithm3D.Model.CommonMethod.IsSameMatrix(curToothTransInfo[j].RealTransformation, lastToothTreatInfo[j].RealTransformation))
                        {
                            ToothTransformInfo[i].Add(j + 1);
                        }
                    }
                    else
                    {
                        if (curToothTransInfo[j].IsTransformed)
                        {
                            ToothTransformInfo[i].Add(j + 1);
                        }
                    }
                }
            }

            for (int i = 0; i < steps.Count; i++)
            {
                // IPR marks come from the main window's IPR site list, not from the steps. Each
                // site whose IprIndex equals the step index writes its rounded value under its
                // site number, and later sites overwrite earlier ones with the same number. Sites
                // whose index matches no step are ignored.
                var targetEditZoneInfos = cyleLio.Common.Helper.GetMainWindow().VM.DentureViewerVM.IPRSpaceManager.IPRSiteInfos.Where(t => t.IPR != null && t.IPR.IprIndex == i).ToList();

                if (targetEditZoneInfos != null)
                {
                    foreach (var info in targetEditZoneInfos)
                    {
                        if (info is null) continue;

                        var targetSiteNumber = Convert.ToInt32(info.IPR.TargetSiteNumber);
                        ToothIPRInfo[i][targetSiteNumber] = ConvertValue(info.IPR.Value);
                    }
                }


                // Only DentalTreatmentStep items contribute attachment tooth numbers, collected in
                // the local named iprinfo. All other steps keep an empty list.
                var curstep = steps[i] as DentalTreatmentStep;
                var iprinfo = new List<int>();
                if (curstep != null)
                {
                    #region 附件标志

                    if (curstep.Attachments != null)
                    {
                        var attachments = curstep.Attachments;
                        for (int j = 0; j < attachments.Count; j++)
                        {
                            iprinfo.Add(Convert.ToInt32(attachments[j].TargetNum));
                        }
                    }


                    #endregion
                }
                AttachmentInfo[i].AddRange(iprinfo);
            }

            // With no steps, every loop above ran zero times. Returning here avoids indexing
            // AttachmentInfo[0] and the last treatment entry, neither of which would exist.
            if (steps.Count == 0)
                return;

            var iPRAddedsAll = new List<int>();
            // Drops repeated tooth numbers from step 0's attachments while keeping the order of
            // first appearance; for example, [3, 5, 3] becomes [3, 5].
            foreach (var iPR in AttachmentInfo[0])
            {
                if (iPRAddedsAll == null)
                {
                    iPRAddedsAll = new List<int>();
                }
                if (!iPRAddedsAll.Contains(iPR))
                {
                    iPRAddedsAll.Add(iPR);
                }
            }
            AttachmentInfo[0] = iPRAddedsAll;
            // The same list object now backs both step 0's attachments and the last step's
            // treatment marks, so a change to one shows in the other. The treatment layer thus
            // marks, at the final step, each tooth that has an attachment at step 0. With a single
            // step, both entries are index 0.
            ToothTreatmentInfo[ToothTreatmentInfo.Count - 1] = iPRAddedsAll;
        }

        /// <summary>
        /// Rounds to two decimals, then cuts to one decimal toward zero while keeping the sign:
        /// 0.26 becomes 0.2, -0.26 becomes -0.2, and 0 stays 0. Math.Round's default rounds
        /// midpoints to even.
        /// </summary>
        private double ConvertValue(double k)
        {
            if (k < 0)
            {
                return Math.Floor(Math.Round(k, 2) * -10) / -10;
            }
            else
            {
                return Math.Floor(Math.Round(k, 2) * 10) / 10;
            }
        }

        /// <summary>
        /// Redraws the whole chart whenever the slider moves, so every layer and the step marker
        /// are painted from the values current at that moment.
        /// </summary>
        private void upperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Acts only through the main window's PlayBarVM, clearing its IsOpenStagOn flag.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            cyleLio.Common.Helper.GetMainWindow().VM.PlayBarVM.IsOpenStagOn = false;
        }

        /// <summary>
        /// Clears IsOpenStagOn first and then sets IsOpenStepOn, in that order, on the main
        /// window's PlayBarVM.
        /// </summary>
        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            cyleLio.Common.Helper.GetMainWindow().VM.PlayBarVM.IsOpenStagOn = false;
            cyleLio.Common.Helper.GetMainWindow().VM.PlayBarVM.IsOpenStepOn = true;
        }
    }
}
