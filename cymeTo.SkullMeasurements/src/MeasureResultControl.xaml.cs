/*
 * Builds and shows the skull measurement results, computing each one from the landmark points held
 * in MeasurePoints. LoadData runs from the constructor when those points are present. It takes a
 * localized title for each MeasureItemTypes member from its LocalizableDescriptionAttribute, calls
 * one Get…Result method per item and stores the fourteen results in MeasureResultList. Each method
 * turns landmarks into Points, often intersects two lines, and takes an included angle in degrees
 * or a distance. It then grades the value as 0, 1 or 2 against the mean ± spread shown in Average.
 * SNA and SNB write the fields sna and snb, which ANB reads, so the call order matters; selecting
 * a result switches the view model into CheckResult mode and raises a bubbling routed event.
 */
using devDept.Geometry;
using cymeTo.SkullMeasurements.Common;
using cymeTo.SkullMeasurements.Enums;
using cymeTo.SkullMeasurements.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// MeasureResultControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureResultControl : UserControl
    {
        #region DependencyProperty
        /// <summary>
        /// MeasureResultListProperty
        /// </summary>
        public static readonly DependencyProperty MeasureResultListProperty =
            DependencyProperty.Register("MeasureResultList", typeof(List<MeasureResult>), typeof(MeasureResultControl),new PropertyMetadata(new List<MeasureResult>()));
        /// <summary>
        /// Holds the results built by LoadData, which replaces the whole list rather than adding to
        /// it; UpdateLocalization searches it by ItemType.
        /// </summary>
        public List<MeasureResult> MeasureResultList
        {
            get { return (List<MeasureResult>)GetValue(MeasureResultListProperty); }
            set { SetValue(MeasureResultListProperty, value); }
        }
        /// <summary>
        /// SeletecdMeasureItemProperty
        /// </summary>
        public static readonly DependencyProperty SeletecdMeasureItemProperty =
            DependencyProperty.Register("SeletecdMeasureItem", typeof(MeasureResult), typeof(MeasureResultControl));
        public MeasureResult SeletecdMeasureItem
        {
            get { return (MeasureResult)GetValue(SeletecdMeasureItemProperty); }
            set { SetValue(SeletecdMeasureItemProperty, value); }
        }
        /// <summary>
        /// VM
        /// </summary>
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(SkullMeasurementViewModel), typeof(MeasureResultControl));
        /// <summary>
        /// View model whose MeasureMode ListBox_SelectionChanged sets; it has to be assigned before
        /// the user selects an item, since the handler dereferences it without a check.
        /// </summary>
        public SkullMeasurementViewModel VM
        {
            get { return (SkullMeasurementViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }
        /// <summary>
        /// BackgroundColor
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(MeasureResultControl));

        public SolidColorBrush BackgroundColor
        {
            get { return (SolidColorBrush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// TextColorProperty
        /// </summary>
        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register("TextColor", typeof(string), typeof(MeasureResultControl), new PropertyMetadata("#222222", TextColorChanged));
        public string TextColor
        {
            get { return (string)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        /// <summary>
        /// Copies each new value into the static Helper.DefaultTextColor, so with several controls
        /// it holds whichever value was set last on any of them; the default "#222222" does not
        /// pass through here, because a default value raises no change callback.
        /// </summary>
        public static void TextColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            Common.Helper.DefaultTextColor = args.NewValue.ToString();
        }
        /// <summary>
        /// ItemForegroundProperty
        /// </summary>
        public static readonly DependencyProperty ItemForegroundProperty =
            DependencyProperty.Register("ItemForeground", typeof(SolidColorBrush), typeof(MeasureResultControl));

        public SolidColorBrush ItemForeground
        {
            get { return (SolidColorBrush)GetValue(ItemForegroundProperty); }
            set { SetValue(ItemForegroundProperty, value); }
        }
        /// <summary>
        /// Measure_ProjectProperty
        /// </summary>
        public static readonly DependencyProperty Measure_ProjectProperty =
            DependencyProperty.Register("Measure_Project", typeof(string), typeof(MeasureResultControl), new PropertyMetadata(null));

        public string Measure_Project
        {
            get { return (string)GetValue(Measure_ProjectProperty); }
            set { SetValue(Measure_ProjectProperty, value); }
        }
        /// <summary>
        /// Measure_BeforeProperty
        /// </summary>
        public static readonly DependencyProperty Measure_BeforeProperty =
            DependencyProperty.Register("Measure_Before", typeof(string), typeof(MeasureResultControl), new PropertyMetadata(null));

        public string Measure_Before
        {
            get { return (string)GetValue(Measure_BeforeProperty); }
            set { SetValue(Measure_BeforeProperty, value); }
        }
        /// <summary>
        /// Measure_AverageProperty
        /// </summary>
        public static readonly DependencyProperty Measure_AverageProperty =
            DependencyProperty.Register("Measure_Average", typeof(string), typeof(MeasureResultControl), new PropertyMetadata(null));

        public string Measure_Average
        {
            get { return (string)GetValue(Measure_AverageProperty); }
            set { SetValue(Measure_AverageProperty, value); }
        }
        /// <summary>
        /// TitleVisibleByPrepareProperty
        /// </summary>
        public static readonly DependencyProperty TitleVisibleByPrepareProperty =
            DependencyProperty.Register("TitleVisibleByPrepare", typeof(Visibility), typeof(MeasureResultControl), new PropertyMetadata(Visibility.Collapsed));

        public Visibility TitleVisibleByPrepare
        {
            get { return (Visibility)GetValue(TitleVisibleByPrepareProperty); }
            set { SetValue(TitleVisibleByPrepareProperty, value); }
        }
        /// <summary>
        /// TitleVisibleProperty
        /// </summary>
        public static readonly DependencyProperty TitleVisibleProperty =
            DependencyProperty.Register("TitleVisible", typeof(Visibility), typeof(MeasureResultControl), new PropertyMetadata(Visibility.Visible));

        public Visibility TitleVisible
        {
            get { return (Visibility)GetValue(TitleVisibleProperty); }
            set { SetValue(TitleVisibleProperty, value); }
        }
        #endregion

        /// <summary>
        /// SelectionChanged事件
        /// </summary>
        public event RoutedEventHandler MeasureResultSelectionChanged
        {
            add { AddHandler(MeasureResultSelectionChangedEvent, value); }
            remove { RemoveHandler(MeasureResultSelectionChangedEvent, value); }
        }
        public static readonly RoutedEvent MeasureResultSelectionChangedEvent =
            EventManager.RegisterRoutedEvent("MeasureResultSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MeasureResultControl));
        /// <summary>
        /// RaiseEvent makes this control the source, and as the event bubbles, handlers on ancestor
        /// elements receive it too.
        /// </summary>
        private void OnMeasureResultSelectionChanged()
        {
            RoutedEventArgs simnleEvent = new RoutedEventArgs();
            simnleEvent.RoutedEvent = MeasureResultSelectionChangedEvent;
            RaiseEvent(simnleEvent);
        }

        public MeasureResultControl()
        {
            try
            {
                InitializeComponent();
                // Results are computed only when the landmark points are present; otherwise
                // MeasureResultList keeps its default empty list until LoadData is called.
                if (MeasurePoints.PointsIsNotNull())
                {
                    LoadData();
                }

                // The handler is attached to a static event while this control is loaded, so the
                // static event does not keep an unloaded control reachable.
                cymeTo.Resources.LocalizableResourceCulture.FollowWhileLoaded(this, (sender, args) =>
                {
                    // Runs on each culture change while the control is loaded and refreshes the
                    // title of the Y-axis result only.
                    UpdateLocalization();
                });
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // Rethrowing with "throw ex" resets the stack trace to this line; Debugger.Break
                // stops here only when a debugger is attached.
                throw ex;
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Titles come from the descriptions on MeasureItemTypes; the indexer throws
            // KeyNotFoundException if any of the fourteen members used below has no
            // LocalizableDescriptionAttribute.
            var localizableResourceEnumList = GetLocalizableStringFromEnum(typeof(MeasureItemTypes));
            List<MeasureResult> list = new List<MeasureResult>();
            // GetSNAResult and GetSNBResult must run before GetANBResult, because they store sna
            // and snb, which ANB subtracts; the Add order here is also the order of items in
            // MeasureResultList.
            list.Add(this.GetSNAResult(localizableResourceEnumList[MeasureItemTypes.SNA_dg]));
            list.Add(this.GetSNBResult(localizableResourceEnumList[MeasureItemTypes.SNB_dg]));
            list.Add(this.GetANBResult(localizableResourceEnumList[MeasureItemTypes.ANB_dg]));
            list.Add(this.GetU1_NA_TResult(localizableResourceEnumList[MeasureItemTypes.U1_NA_mm]));
            list.Add(this.GetU1_NA_RResult(localizableResourceEnumList[MeasureItemTypes.U1_NA_dg]));
            list.Add(this.GetL1_NB_TResult(localizableResourceEnumList[MeasureItemTypes.L1_NB_mm]));
            list.Add(this.GetL1_NB_RResult(localizableResourceEnumList[MeasureItemTypes.L1_NB_dg]));
            list.Add(this.GetU1_L1Result(localizableResourceEnumList[MeasureItemTypes.U1_L1_dg]));
            list.Add(this.GetU1_SNResult(localizableResourceEnumList[MeasureItemTypes.U1_SN_dg]));
            list.Add(this.GetGoGn_SNResult(localizableResourceEnumList[MeasureItemTypes.GoGn_Sn_dg]));
            list.Add(this.GetYResult(localizableResourceEnumList[MeasureItemTypes.AxisY_dg]));
            list.Add(this.GetFMAResult(localizableResourceEnumList[MeasureItemTypes.FMA_dg]));
            list.Add(this.GetIMPAResult(localizableResourceEnumList[MeasureItemTypes.IMPA_dg]));
            list.Add(this.GetFMIAResult(localizableResourceEnumList[MeasureItemTypes.FMIA_dg]));

            // Setting a new list instance changes the dependency property value, so anything bound
            // to MeasureResultList is notified with the new results.
            this.MeasureResultList = list;
        }


        /// <summary>
        /// Maps each field of the enum type that carries a LocalizableDescriptionAttribute to that
        /// attribute's description; a null type gives null and a type with no such field gives an
        /// empty dictionary.
        /// </summary>
        private Dictionary<MeasureItemTypes, string> GetLocalizableStringFromEnum(Type enumType)
        {
            if (enumType == null) { return null; }
            Dictionary<MeasureItemTypes, string> localizableResourceEnumList = new Dictionary<MeasureItemTypes, string>();
            // For an enum, GetFields with no flags returns the instance field that holds the
            // underlying value as well as one public static field per member.
            FieldInfo[] infos = enumType.GetFields();
            for (int i = 0; i < infos.Length; i++)
            {
                foreach (object attribute in infos[i].GetCustomAttributes(false))
                {
                    LocalizableDescriptionAttribute descriptionAttribute = attribute as LocalizableDescriptionAttribute;
                    if (descriptionAttribute != null)
                    {
                        // The key is the field's position minus one, cast to MeasureItemTypes, so
                        // it names the right member only when one non-member field comes first and
                        // the members follow in value order 0, 1, 2 and so on; if a field had
                        // several such attributes, the last one would win.
                        localizableResourceEnumList[(MeasureItemTypes)(i - 1)] = descriptionAttribute.Description;
                    }
                }
            }
            return localizableResourceEnumList;
        }

        #region 选择指标事件
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a change that adds an item switches the view model to CheckResult; clearing the
            // selection leaves the mode as it is, yet the event below is raised in both cases.
            if (e.AddedItems.Count > 0)
            {
                this.VM.MeasureMode = MeasureMode.CheckResult;
            }

            this.OnMeasureResultSelectionChanged();
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// Scales a point from a 600 by 600 reference space to the given size, each axis
        /// separately: (300, 150) with width 1200 and height 900 gives (600, 225). A width or
        /// height of zero puts every point at zero on that axis.
        /// </summary>
        private Point GetActualPointWithZoomXRay(Point originPoint,double actualWidth,double actualHeight)
        {
            double scaleX = actualWidth / 600;
            double scaleY = actualHeight / 600;
            double x = originPoint.X * scaleX;
            double y = originPoint.Y * scaleY;
            return new Point(x, y);
        }
        /// <summary>
        /// Degrees from GetSNAResult and GetSNBResult, kept for GetANBResult; both start at 0, so
        /// ANB computed before them would be 0.
        /// </summary>
        double sna;
        double snb;

        #region 测量算法
        /// <summary>
        /// SNA值
        /// </summary>
        /// <returns></returns>
        private MeasureResult GetSNAResult(string title)
        {
            // GetIncludeAngle returns radians, and the result is converted to degrees; NasalPoint
            // sits in the middle argument between SaddlePoint and UpperSlotPoint, the position the
            // intersection point takes in the later angle methods.
            double result = sna = GeometryUtility.GetIncludeAngle(ConvertToPoint(MeasurePoints.SaddlePoint),
                                                    ConvertToPoint(MeasurePoints.NasalPoint),
                                                    ConvertToPoint(MeasurePoints.UpperSlotPoint)) / Math.PI * 180;
            // Grading shared by every method here: 1 inside the inclusive range mean ± spread, 0
            // below it, 2 above it. For SNA, 82.5 ± 4.0 gives 78.5 to 86.5, so 77.0 grades 0, 80.0
            // grades 1 and 88.0 grades 2.
            int status = 1;
            if (result < 78.5)
            {
                status = 0;
            }
            else if (result > 86.5)
            {
                status = 2;

            }
            // The status key is handed to the MeasureResult constructor, and MeasurePoints lists
            // the landmarks this measurement used.
            return new MeasureResult(status, "MeasureResult_Status_SNA")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.SNA_dg,
                Average = "82.5±4.0",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.SaddlePoint, MeasurePoints.UpperSlotPoint }
            };
        }

        /// <summary>
        /// SNB值
        /// </summary>
        private MeasureResult GetSNBResult(string title)
        {
            // Same angle as SNA with LowerSlotPoint in place of UpperSlotPoint; the value is also
            // stored in snb for ANB.
            double result = snb = GeometryUtility.GetIncludeAngle(ConvertToPoint(MeasurePoints.SaddlePoint),
                                       ConvertToPoint(MeasurePoints.NasalPoint),
                                       ConvertToPoint(MeasurePoints.LowerSlotPoint)) / Math.PI * 180;

            int status = 1;
            // The bounds are 80.1 − 3.9 and 80.1 + 3.9, matching Average, so 79.0 grades 1 and
            // 85.0 grades 2.
            if (result < 76.19999999999999)
            {
                status = 0;
            }
            else if (result > 84)
            {
                status = 2;

            }
            MeasureResult model = new MeasureResult(status, "MeasureResult_Status_SNB")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.SNB_dg,
                Average = "80.1±3.9",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.SaddlePoint, MeasurePoints.LowerSlotPoint }
            };
            return model;
        }


        private MeasureResult GetANBResult(string title)
        {
            // ANB keeps its sign: SNA 80 and SNB 83 give -3, below the norm (mandible ahead).
            double result = sna - snb;
            // Bounds are 2.7 − 2.0 and 2.7 + 2.0; SNA 82 with SNB 80 gives ANB 2, which grades 1.
            int status = 1;
            if (result < 0.7000000000000002)
            {
                status = 0;
            }
            else if (result > 4.7)
            {
                status = 2;

            }
            return new MeasureResult(status, "MeasureResult_Status_ANB") { Title = title, Value = result, ItemType = MeasureItemTypes.ANB_dg, Average = "2.7±2.0", MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.SaddlePoint, MeasurePoints.UpperSlotPoint, MeasurePoints.LowerSlotPoint } };
        }

        /// <summary>
        /// Multiplier for the two distance results, U1-NA in mm and L1-NB in mm; at its default of
        /// 1 they stay in the units of the landmark coordinates. Changing it affects only results
        /// built by a later LoadData.
        /// </summary>
        public double Temp = 1;
        private MeasureResult GetU1_NA_TResult(string title)
        {
            #region  垂直长度
            // Distance from the upper incisor point to the point that
            // CalculateIntersectionPointWithPointVerticalLine returns for that point and line
            // NasalPoint–UpperSlotPoint, then multiplied by Temp.
            double result = GeometryUtility.GetLengthWithTwoPoints(
                ConvertToPoint(MeasurePoints.UpperIncisorPoint),
                GeometryUtility.CalculateIntersectionPointWithPointVerticalLine(
                ConvertToPoint(MeasurePoints.NasalPoint),
                ConvertToPoint(MeasurePoints.UpperSlotPoint),
                ConvertToPoint(MeasurePoints.UpperIncisorPoint))) * Temp;
            #endregion

            int status = 1;
            // 5.1 ± 2.4 gives 2.7 to 7.5, so 4.0 grades 1 and 8.0 grades 2.
            if (result < 2.6999999999999997)
            {
                status = 0;
            }
            else if (result > 7.5)
            {
                status = 2;

            }

            return new MeasureResult(status, "MeasureResult_Status_U1NA_mm")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.U1_NA_mm,
                Average = "5.1±2.4",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.UpperIncisorPoint, MeasurePoints.NasalPoint, MeasurePoints.UpperSlotPoint }
            }
            ;
        }

        /// <summary>
        /// U1_NA_R值
        /// </summary>
        private MeasureResult GetU1_NA_RResult(string title)
        {

            #region  计算鼻根点与上中切牙点连线与鼻根点的上齿槽的延长线的交点

            Point p1 = ConvertToPoint(MeasurePoints.NasalPoint);
            Point p2 = ConvertToPoint(MeasurePoints.UpperSlotPoint);
            Point p3 = ConvertToPoint(MeasurePoints.UpperRootPoint);
            Point p4 = ConvertToPoint(MeasurePoints.UpperIncisorPoint);

            // Intersection of line NasalPoint–UpperSlotPoint with the upper incisor axis
            // UpperRootPoint–UpperIncisorPoint; it is passed as the middle point of the angle
            // below.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion


            // Included angle with the intersection in the middle, between NasalPoint and
            // UpperRootPoint, converted to degrees.
            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.NasalPoint),
            result1,
            ConvertToPoint(MeasurePoints.UpperRootPoint)) / Math.PI * 180;

            int status = 1;
            // 22.8 ± 5.7 gives 17.1 to 28.5.
            if (result < 17.1)
            {
                status = 0;
            }
            else if (result > 28.5)
            {

                status = 2;

            }
            MeasureResult u1_NA_R = new MeasureResult(status, "MeasureResult_Status_U1NA_dg")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.U1_NA_dg,
                Average = "22.8±5.7",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.UpperSlotPoint, MeasurePoints.UpperIncisorPoint, MeasurePoints.UpperRootPoint }
            };
            return u1_NA_R;
        }

        /// <summary>
        /// L1_NB_T值
        /// </summary>
        private MeasureResult GetL1_NB_TResult(string title)
        {
            #region  垂直长度
            // Same distance as U1-NA, taken for the lower incisor point against line
            // NasalPoint–LowerSlotPoint and also multiplied by Temp.
            double result = GeometryUtility.GetLengthWithTwoPoints(
                ConvertToPoint(MeasurePoints.LowerIncisorPoint),
                GeometryUtility.CalculateIntersectionPointWithPointVerticalLine(
                ConvertToPoint(MeasurePoints.NasalPoint),
                ConvertToPoint(MeasurePoints.LowerSlotPoint),
                ConvertToPoint(MeasurePoints.LowerIncisorPoint))) * Temp; ;
            #endregion

            int status = 1;
            // 6.7 ± 2.1 gives 4.6 to 8.8.
            if (result < 4.6)
            {
                status = 0;
            }
            else if (result > 8.8)
            {
                status = 2;

            }

            return new MeasureResult(status, "MeasureResult_Status_U1NB_mm")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.L1_NB_mm,
                Average = "6.7±2.1",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.LowerIncisorPoint, MeasurePoints.NasalPoint, MeasurePoints.LowerSlotPoint }
            };
        }

        /// <summary>
        /// L1_NB_R值
        /// </summary>
        private MeasureResult GetL1_NB_RResult(string title)
        {
            #region  计算鼻根点与下齿槽座点连线与下中切牙轴线的交点
            Point p1 = ConvertToPoint(MeasurePoints.LowerSlotPoint);
            Point p2 = ConvertToPoint(MeasurePoints.NasalPoint);
            Point p3 = ConvertToPoint(MeasurePoints.LowerRootPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerIncisorPoint);

            // Intersection of line LowerSlotPoint–NasalPoint with the lower incisor axis
            // LowerRootPoint–LowerIncisorPoint, used as the middle point below.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion


            // Included angle with the intersection in the middle, between LowerSlotPoint and
            // LowerRootPoint, in degrees.
            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.LowerSlotPoint),
            result1,
            ConvertToPoint(MeasurePoints.LowerRootPoint)) / Math.PI * 180;

            int status = 1;
            // Range 30.3 ± 5.8 gives 24.5 to 36.1.
            if (result < 24.5)
            {
                status = 0;
            }
            else if (result > 36.1)
            {
                status = 2;
            }

            MeasureResult L1_NB_R = new MeasureResult(status, "MeasureResult_Status_U1NB_dg")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.L1_NB_dg,
                Average = "30.3±5.8",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.LowerSlotPoint, MeasurePoints.LowerRootPoint, MeasurePoints.LowerIncisorPoint }
            };
            return L1_NB_R;
        }
        /// <summary>
        /// U1_L1值
        /// </summary>
        private MeasureResult GetU1_L1Result(string title)
        {
            #region  计算上下切牙齿轴线的夹角的交点
            Point p1 = ConvertToPoint(MeasurePoints.UpperRootPoint);
            Point p2 = ConvertToPoint(MeasurePoints.UpperIncisorPoint);
            Point p3 = ConvertToPoint(MeasurePoints.LowerRootPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerIncisorPoint);

            // Intersection of the upper and lower incisor axes; the angle below is taken between
            // the two root points, on the root side of that crossing.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion

            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.UpperRootPoint),
            result1,
            ConvertToPoint(MeasurePoints.LowerRootPoint)) / Math.PI * 180;

            int status = 1;
            // 124.2 ± 8.2 gives 116 to 132.4.
            if (result < 116)
            {
                status = 0;
            }
            else if (result > 132.4)
            {
                status = 2;
            }

            return new MeasureResult(status, "MeasureResult_Status_U1L1")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.U1_L1_dg,
                Average = "124.2±8.2",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.UpperRootPoint, MeasurePoints.UpperIncisorPoint, MeasurePoints.LowerRootPoint, MeasurePoints.LowerIncisorPoint }
            };
        }
        /// <summary>
        /// U1_SN值
        /// </summary>
        private MeasureResult GetU1_SNResult(string title)
        {
            #region  计算上中切牙牙轴线与鼻根点蝶骨连接交点
            Point p1 = ConvertToPoint(MeasurePoints.UpperRootPoint);
            Point p2 = ConvertToPoint(MeasurePoints.UpperIncisorPoint);
            Point p3 = ConvertToPoint(MeasurePoints.NasalPoint);
            Point p4 = ConvertToPoint(MeasurePoints.SaddlePoint);

            // Intersection of the upper incisor axis with line N to S; the angle opens toward the
            // upper root and toward S.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion

            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.UpperRootPoint),
            result1,
            ConvertToPoint(MeasurePoints.SaddlePoint)) / Math.PI * 180;

            int status = 1;
            // 105.7 ± 6.3 gives 99.4 to 112.
            if (result < 99.4)
            {
                status = 0;
            }
            else if (result > 112)
            {
                status = 2;
            }

            return new MeasureResult(status, "MeasureResult_Status_U1SN")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.U1_SN_dg,
                Average = "105.7±6.3",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.UpperRootPoint, MeasurePoints.UpperIncisorPoint, MeasurePoints.NasalPoint, MeasurePoints.SaddlePoint }
            };
        }

        /// <summary>
        /// GoGn_SN值
        /// </summary>
        private MeasureResult GetGoGn_SNResult(string title)
        {
            #region  计算下颌平面与前颅底平面的交点
            Point p1 = ConvertToPoint(MeasurePoints.NasalPoint);
            Point p2 = ConvertToPoint(MeasurePoints.SaddlePoint);
            Point p3 = ConvertToPoint(MeasurePoints.ChinPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerAnglePoint);

            // Intersection of line NasalPoint–SaddlePoint with line ChinPoint–LowerAnglePoint, the
            // middle point of the angle below.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion

            // Angle between SaddlePoint and LowerAnglePoint with the intersection in the middle,
            // in degrees.
            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.SaddlePoint),
            result1,
            ConvertToPoint(MeasurePoints.LowerAnglePoint)) / Math.PI * 180;

            int status = 1;
            // 32.5 ± 5.2 gives 27.3 to 37.7.
            if (result < 27.3)
            {
                status = 0;
            }
            else if (result > 37.7)
            {
                status = 2;
            }

            return new MeasureResult(status, "MeasureResult_Status_GoGnSN")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.GoGn_Sn_dg,
                Average = "32.5±5.2",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.NasalPoint, MeasurePoints.SaddlePoint, MeasurePoints.LowerAnglePoint, MeasurePoints.ChinPoint }
            };

        }
        /// <summary>
        /// Y值
        /// </summary>
        private MeasureResult GetYResult(string title)
        {
            #region  计算蝶鞍点颏后点连线与耳眶线的交点
            Point p1 = ConvertToPoint(MeasurePoints.OrbitalPoint);
            Point p2 = ConvertToPoint(MeasurePoints.EarPoint);
            Point p3 = ConvertToPoint(MeasurePoints.ChinPoint);
            Point p4 = ConvertToPoint(MeasurePoints.SaddlePoint);

            // Intersection of line OrbitalPoint–EarPoint with line ChinPoint–SaddlePoint.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion
            // Angle between OrbitalPoint and ChinPoint with the intersection in the middle, in
            // degrees.
            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.OrbitalPoint),
            result1,
            ConvertToPoint(MeasurePoints.ChinPoint)) / Math.PI * 180;

            int status = 1;
            // 65.8 ± 4.2 gives 61.6 to 70, so 63 grades 1.
            if (result < 61.599999999999994)
            {
                status = 0;
            }
            else if (result > 70)
            {
                status = 2;

            }

            return new MeasureResult(status, "MeasureResult_Status_AxisY")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.AxisY_dg,
                Average = "65.8±4.2",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.OrbitalPoint, MeasurePoints.EarPoint, MeasurePoints.ChinPoint, MeasurePoints.SaddlePoint }
            };

        }
        /// <summary>
        /// FMA值
        /// </summary>
        private MeasureResult GetFMAResult(string title)
        {

            #region  计算下颌平面与耳眶线的交点
            Point p1 = ConvertToPoint(MeasurePoints.OrbitalPoint);
            Point p2 = ConvertToPoint(MeasurePoints.EarPoint);
            Point p3 = ConvertToPoint(MeasurePoints.ChinPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerAnglePoint);

            // Line OrbitalPoint–EarPoint meets line ChinPoint–LowerAnglePoint here, while the Y
            // axis uses ChinPoint–SaddlePoint; the angle below keeps the same OrbitalPoint and
            // ChinPoint ends.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion
            double result = GeometryUtility.GetIncludeAngle(
            ConvertToPoint(MeasurePoints.OrbitalPoint),
            result1,
            ConvertToPoint(MeasurePoints.ChinPoint)) / Math.PI * 180;

            int status = 1;
            // 31.5 ± 5.0 gives 26.5 to 36.5.
            if (result < 26.5)
            {
                status = 0;
            }
            else if (result > 36.5)
            {
                status = 2;

            }

            return new MeasureResult(status, "MeasureResult_Status_FMA")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.FMA_dg,
                Average = "31.5±5.0",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.OrbitalPoint, MeasurePoints.EarPoint, MeasurePoints.ChinPoint, MeasurePoints.LowerAnglePoint }
            };

        }
        /// <summary>
        /// IMPA值
        /// </summary>
        private MeasureResult GetIMPAResult(string title)
        {
            #region  计算下颌平面与下中切牙轴线的交点
            Point p1 = ConvertToPoint(MeasurePoints.LowerAnglePoint);
            Point p2 = ConvertToPoint(MeasurePoints.ChinPoint);
            Point p3 = ConvertToPoint(MeasurePoints.LowerIncisorPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerRootPoint);

            // Intersection of line LowerAnglePoint–ChinPoint with the lower incisor axis
            // LowerIncisorPoint–LowerRootPoint.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion

            // Angle between LowerAnglePoint and LowerIncisorPoint with the intersection in the
            // middle, in degrees.
            double result = GeometryUtility.GetIncludeAngle(
             ConvertToPoint(MeasurePoints.LowerAnglePoint),
             result1,
             ConvertToPoint(MeasurePoints.LowerIncisorPoint)) / Math.PI * 180;

            int status = 1;
            // 93.9 ± 6.2 gives 87.7 to 100.1.
            if (result < 87.7)
            {
                status = 0;
            }
            else if (result > 100.10000000000001)
            {
                status = 2;
            }

            return new MeasureResult(status, "MeasureResult_Status_IMPA")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.IMPA_dg,
                Average = "93.9±6.2",
                MeasurePoints = new List<MeasurePoint>()
                        { MeasurePoints.LowerAnglePoint,
                      MeasurePoints.ChinPoint,
                        MeasurePoints.LowerIncisorPoint,
                        MeasurePoints.LowerRootPoint}
            };
        }
        /// <summary>
        /// FMIA值
        /// </summary>
        private MeasureResult GetFMIAResult(string title)
        {
            #region  计算下中切牙轴线与耳眶线的交点
            Point p1 = ConvertToPoint(MeasurePoints.EarPoint);
            Point p2 = ConvertToPoint(MeasurePoints.OrbitalPoint);
            Point p3 = ConvertToPoint(MeasurePoints.LowerRootPoint);
            Point p4 = ConvertToPoint(MeasurePoints.LowerIncisorPoint);

            // Intersection of line EarPoint–OrbitalPoint with the lower incisor axis
            // LowerRootPoint–LowerIncisorPoint.
            Point result1 = GeometryUtility.CalculateIntersectionPointWithTwoLine(p1, p2, p3, p4);
            #endregion
            // Angle between EarPoint and LowerRootPoint with the intersection in the middle, in
            // degrees.
            double result = GeometryUtility.GetIncludeAngle(ConvertToPoint(MeasurePoints.EarPoint),
             result1,
            ConvertToPoint(MeasurePoints.LowerRootPoint)) / Math.PI * 180;

            int status = 1;
            // 54.9 ± 6.1 gives 48.8 to 61.
            if (result < 48.8)
            {
                status = 0;
            }
            else if (result > 61)
            {
                status = 2;

            }
            return new MeasureResult(status, "MeasureResult_Status_FMIA")
            {
                Title = title,
                Value = result,
                ItemType = MeasureItemTypes.FMIA_dg,
                Average = "54.9±6.1",
                MeasurePoints = new List<MeasurePoint>() { MeasurePoints.EarPoint, MeasurePoints.OrbitalPoint, MeasurePoints.LowerRootPoint, MeasurePoints.LowerIncisorPoint }
            };
        }


        /// <summary>
        /// 提供和devdept中点的一致格式
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private Point ConvertToPoint(MeasurePoint p)
        {
            // Copies X and Y into a new Point for GeometryUtility; a null landmark throws
            // NullReferenceException here.
            return new Point(p.X, p.Y);


        }
        #endregion

        #region Devdept算法

        /// <summary>
        /// Angle in degrees between the directions a–b and c–d, from the arc cosine of the dot
        /// product of the two normalized vectors, so it lies from 0 to 180. For example, a (0,0), b
        /// (1,0), c (0,0), d (0,1) gives 90, and d (−1,0) gives 180.
        /// </summary>
        public static double AngleBetweenFourPoints(Point2D a, Point2D b, Point2D c, Point2D d)
        {
            var vec1 = new Vector2D(a, b);
            var vec2 = new Vector2D(c, d);
            vec1.Normalize();
            vec2.Normalize();

            return RadianToAngle(Math.Acos(Vector2D.Dot(vec1, vec2)));
        }


        /// <summary>
        /// Angle at b between b–a and b–c, in degrees from 0 to 180: a (1,0), b (0,0), c (1,1)
        /// gives 45.
        /// </summary>
        public static double AngleBetweenThreePoints(Point2D a, Point2D b, Point2D c)
        {
            var vec1 = new Vector2D(b, a);
            var vec2 = new Vector2D(b, c);
            vec1.Normalize();
            vec2.Normalize();

            return RadianToAngle(Math.Acos(Vector2D.Dot(vec1, vec2)));
        }



        /// <summary>
        /// 计算两个平面之间的夹角
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static double AngleBetweenTwoPlane(Plane a, Plane b)
        {
            // Arc cosine of the dot product of the two planes' AxisZ vectors; with unit normals,
            // parallel planes whose normals point opposite ways give 180 rather than 0.
            return RadianToAngle(Math.Acos(Vector3D.Dot(a.AxisZ, b.AxisZ)));
        }

        /// <summary>
        /// 计算一点到两点连线的垂直距离
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static double PointDistanceToTwoPoints(Point2D a, Point2D b, Point2D c)
        {
            // The distance is measured from a to the Segment2D built from b and c.
            return a.DistanceTo(new Segment2D(b, c));
        }

        /// <summary>
        /// 弧度转角度(大于90度的角度返回锐角)
        /// </summary>
        /// <param name="rad"></param>
        /// <returns></returns>
        public static double RadianToSharpAngle(double rad)
        {
            // Angles above a right angle fold to their supplement: 2π/3 (120 degrees) returns 60,
            // while exactly π/2 returns 90.
            if (rad > Math.PI / 2)
            {
                return (Math.PI - rad) * 180 / Math.PI;
            }

            return rad * 180 / Math.PI;
        }

        /// <summary>
        /// 角度转锐角
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double AngleToSharpAngle(double angle)
        {
            // Same folding in degrees: 120 returns 60 and 90 returns 90; there is no other check,
            // so −30 comes back as −30.
            if (angle > 90)
            {
                return 180 - angle;
            }

            return angle;
        }

        /// <summary>
        /// 弧度转角度
        /// </summary>
        /// <param name="rad"></param>
        /// <returns></returns>
        public static double RadianToAngle(double rad)
        {
            // π returns 180.
            return rad * 180 / Math.PI;
        }

        /// <summary>
        /// 角度转弧度
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double AngleToRadian(double angle)
        {
            // 180 returns π.
            return angle * Math.PI / 180;
        }
        #endregion

        /// <summary>
        /// Reads the description of MeasureItemTypes.AxisY_dg again and writes it into that
        /// result's Title; the other results keep the titles LoadData gave them.
        /// </summary>
        private void UpdateLocalization()
        {
            string axisYResultString = string.Empty;
            // If the field has no LocalizableDescriptionAttribute, the loop ends with the empty
            // string, and the title is then set to it.
            foreach (object attribute in typeof(MeasureItemTypes).GetField(MeasureItemTypes.AxisY_dg.ToString()).GetCustomAttributes(false))
            {
                LocalizableDescriptionAttribute descriptionAttribute = attribute as LocalizableDescriptionAttribute;
                if (descriptionAttribute != null)
                {
                    axisYResultString = descriptionAttribute.Description;
                    break;
                }
            }
            // SingleOrDefault gives null when the list holds no Y-axis item, for example before
            // LoadData has run, and throws InvalidOperationException if it holds more than one.
            MeasureResult axisYMeasureResult = MeasureResultList.SingleOrDefault(item => item.ItemType == MeasureItemTypes.AxisY_dg);
            if (axisYMeasureResult != null) { axisYMeasureResult.Title = axisYResultString; }
        }
        #endregion

    }


}
