/*
 * Draws measurement overlays on a displayed X-ray image inside a WPF user control: polylines,
 * extended lines, arcs and value labels are added to the grid grdContainer, which sits over
 * imgXRay. Setting SkullXRayImage computes a static reference frame 600 units high with the
 * image's aspect ratio. Every stored point is read as lying in that frame and is scaled to the
 * image's current displayed size before it is drawn. Setting ItemType or resizing the image clears
 * the grid and redraws one predefined measurement from the landmark points in MeasurePointList,
 * matched by their point type. Separately, points selected in the itemControls list are collected
 * in order: two of them give a distance in distance mode, three give an angle in angle mode, and
 * the next mouse press on the list wipes that drawing. The image must be set before any drawing,
 * because the scale divides by the reference size, which is zero until then.
 */
using cymeTo.SkullMeasurements.Common;
using cymeTo.SkullMeasurements.Enums;
using cymeTo.SkullMeasurements.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// Interaction logic for XRayEditView.xaml
    /// </summary>
    public partial class XRayEditView : UserControl
    {
        /// <summary>
        /// Landmark points used by DrawLinesAndAngles. The default list is one object created when
        /// the property is registered, so every control that never sets the property reads that
        /// same instance. Adding to or removing from the list raises no change notification; only
        /// assigning a new list does.
        /// </summary>
        public static readonly DependencyProperty MeasurePointListProperty =
                               DependencyProperty.Register("MeasurePointList",
                               typeof(List<MeasurePoint>),
                               typeof(XRayEditView),
                               new PropertyMetadata(new List<MeasurePoint>(), OnMeasurePointListChanged));

        /// <summary>
        /// Has an empty body, so assigning a new list does not redraw anything. The new points
        /// appear only on the next ItemType change or image resize, both of which call
        /// DrawLinesAndAngles.
        /// </summary>
        private static void OnMeasurePointListChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        public List<MeasurePoint> MeasurePointList
        {
            get { return (List<MeasurePoint>)GetValue(MeasurePointListProperty); }
            set { SetValue(MeasurePointListProperty, value); }
        }

        /// <summary>
        /// Selects which predefined measurement is drawn. The default None matches no case in
        /// DrawLinesAndAngles, so with None the overlay is only cleared. WPF calls the callback
        /// only when the value actually changes, so setting the same type a second time does not
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty ItemTypeProperty =
                               DependencyProperty.Register("ItemType",
                               typeof(MeasureItemTypes),
                               typeof(XRayEditView),
                               new PropertyMetadata(MeasureItemTypes.None, OnMeasureItemTypeChanged));

        private static void OnMeasureItemTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The property is registered with XRayEditView as owner, so obj is the control whose
            // ItemType changed. The redraw uses the new type together with whatever
            // MeasurePointList holds at that moment.
            XRayEditView Instance = obj as XRayEditView;

            // You now have the more specific instance that contains
            // this dependency property. Perform any necessary handling.
            Instance.DrawLinesAndAngles((MeasureItemTypes)args.NewValue, Instance.MeasurePointList);
        }

        public MeasureItemTypes ItemType
        {
            get { return (MeasureItemTypes)GetValue(ItemTypeProperty); }
            set { SetValue(ItemTypeProperty, value); }
        }

        public static readonly DependencyProperty IsHitableProperty =
                               DependencyProperty.Register("IsHitable",
                               typeof(bool),
                               typeof(XRayEditView),
                               new PropertyMetadata(false));

        public bool IsHitable
        {
            get { return (bool)GetValue(IsHitableProperty); }
            set { SetValue(IsHitableProperty, value); }
        }

        /// <summary>
        /// Chooses how selections in the list are interpreted: MeasureDistance draws a two-point
        /// length and MeasureAngle draws a three-point angle. Any other mode collects points
        /// without drawing anything.
        /// </summary>
        public static readonly DependencyProperty MeasureModeProperty =
                               DependencyProperty.Register("MeasureMode",
                               typeof(MeasureMode),
                               typeof(XRayEditView),
                               new PropertyMetadata(OnMeasureModeChanged));

        private static void OnMeasureModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // UnselectAll raises SelectionChanged with every selected item in RemovedItems, and
            // itemControls_SelectionChanged then takes them out of _customMeasurePointList. The
            // custom point collection therefore starts empty in the new mode. Shapes already in
            // grdContainer remain until the next clear.
            XRayEditView Instance = obj as XRayEditView;

            // You now have the more specific instance that contains
            // this dependency property. Perform any necessary handling.
            Instance.itemControls.UnselectAll();
        }

        public MeasureMode MeasureMode
        {
            get { return (MeasureMode)GetValue(MeasureModeProperty); }
            set { SetValue(MeasureModeProperty, value); }
        }

        /// <summary>
        /// Holds the displayed X-ray bitmap. Its change callback recomputes the static reference
        /// frame that GetActualPointWithZoomXRay divides by.
        /// </summary>
        public static readonly DependencyProperty SkullXRayImageProperty =
                               DependencyProperty.Register("SkullXRayImage",
                               typeof(BitmapImage),
                               typeof(XRayEditView),
                               new PropertyMetadata(OnSkullXRayImageChanged));

        private static void OnSkullXRayImageChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Recomputes XRayPixelWidth and XRayPixelHeight from the new bitmap's pixel size.
            // Overlays already drawn are not rescaled here; they pick up the new frame on the next
            // redraw.
            XRayEditView Instance = obj as XRayEditView;

            // You now have the more specific instance that contains
            // this dependency property. Perform any necessary handling.

            Instance.DownloadingXRayImage();
        }

        public BitmapImage SkullXRayImage
        {
            get { return (BitmapImage)GetValue(SkullXRayImageProperty); }
            set { SetValue(SkullXRayImageProperty, value); }
        }

        /// <summary>
        /// Mirrors imgXRay.ActualWidth. It is written from imgXRay_SizeChanged so that bindings
        /// outside the control can read the displayed width; nothing in this class reads it back.
        /// </summary>
        public static readonly DependencyProperty XRayActualWidthProperty =
                               DependencyProperty.Register("XRayActualWidth",
                               typeof(double),
                               typeof(XRayEditView),
                               new PropertyMetadata(0.0));
        public double XRayActualWidth
        {
            get { return (double)GetValue(XRayActualWidthProperty); }
            set { SetValue(XRayActualWidthProperty, value); }
        }

        /// <summary>
        /// Mirrors imgXRay.ActualHeight. It is written together with XRayActualWidth on every size
        /// change of the image.
        /// </summary>
        public static readonly DependencyProperty XRayActualHeightProperty =
                               DependencyProperty.Register("XRayActualHeight",
                               typeof(double),
                               typeof(XRayEditView),
                               new PropertyMetadata(0.0));

        public double XRayActualHeight
        {
            get { return (double)GetValue(XRayActualHeightProperty); }
            set { SetValue(XRayActualHeightProperty, value); }
        }

        /// <summary>
        /// Real-world length assigned to the full displayed image width. DrawingCustomDistanceInfo
        /// labels it with "mm". Because it is static, every instance of the control uses the same
        /// value.
        /// </summary>
        public static double XRayWidthLength { get; set; } = 200;
        public static double XRayHeightLength { get; set; } = 250;

        /// <summary>
        /// Width of the reference frame that stored point coordinates are given in. It is set only
        /// by DownloadingXRayImage. Because it is static, the image most recently assigned to any
        /// instance defines the frame for all instances.
        /// </summary>
        public static double XRayPixelWidth { get; set; }
        public static double XRayPixelHeight { get; set; }

        /// <summary>
        /// Set to true once a custom distance or angle has been drawn. The next left-button press
        /// on the list sees it, clears the overlay and the collected points, and resets it to
        /// false.
        /// </summary>
        private bool isDrawingCompleted = false;
        /// <summary>
        /// Distance in display units from the vertex to the drawn arc and to the angle label. It is
        /// the same for every angle this control draws.
        /// </summary>
        private double radius = 15;
        /// <summary>
        /// Points selected in itemControls, kept in the order they were selected. For a custom
        /// angle the second entry becomes the vertex, so the order matters.
        /// </summary>
        List<MeasurePoint> _customMeasurePointList = new List<MeasurePoint>();

        /// <summary>
        /// One brush object is shared by every predefined line, polyline and arc. Changing its
        /// color at run time would recolor all of them at once.
        /// </summary>
        private SolidColorBrush lineColorBrush = new SolidColorBrush(Color.FromRgb(251, 237, 6));
        private double _lineThickness = 1.5;

        public XRayEditView()
        {
            InitializeComponent();
        }
        #region 自定义 方法区域
        /// <summary>
        /// XRay 图片SizeChanged
        /// </summary>
        private void imgXRay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The stored points are scaled to the image's current displayed size, so any resize
            // must redraw. Otherwise the overlay would stay at the old scale while the image
            // changes beneath it.
            this.XRayActualWidth = this.imgXRay.ActualWidth;
            this.XRayActualHeight = this.imgXRay.ActualHeight;
            this.DrawLinesAndAngles(ItemType, MeasurePointList);
        }
        /// <summary>
        /// 选项卡更改事件监听
        /// </summary>
        private void itemControls_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the last entry of AddedItems is recorded. A single click adds one item, but a
            // change that selects several items at once contributes one point. Any item that is
            // not a MeasurePoint throws instead of being skipped.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                MeasurePoint addedPoint = e.AddedItems[e.AddedItems.Count - 1] as MeasurePoint;
                if (addedPoint == null)
                    throw new Exception("Added item converted to type of MeasurePoint has beed failed.");
                _customMeasurePointList.Add(addedPoint);
            }
            // All removed items are removed from the collected list. List.Remove deletes only the
            // first equal entry and ignores items that are not present, so removing an unknown
            // item is harmless.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                foreach (object removedItem in e.RemovedItems)
                {
                    MeasurePoint removedPoint = removedItem as MeasurePoint;
                    if (removedPoint == null)
                        throw new Exception("Removed item converted to type of MeasurePoint has beed failed.");
                    _customMeasurePointList.Remove(removedPoint);
                }
            }

            // Sizes are read fresh on every selection change, so a custom drawing always matches
            // the image's current layout.
            double xRayActualWidth = this.imgXRay.ActualWidth;
            double xRayActualHeight = this.imgXRay.ActualHeight;

            // Each drawing method acts only on an exact count: 2 points for distance, 3 for angle.
            // With fewer points nothing is drawn, and each later click just collects another
            // point.
            if (MeasureMode == MeasureMode.MeasureDistance)
                DrawingCustomDistanceInfo(_customMeasurePointList, xRayActualWidth, xRayActualHeight);

            if (MeasureMode == MeasureMode.MeasureAngle)
                DrawingCustomMeasureInfo(_customMeasurePointList);
        }

        /// <summary>
        /// Runs as a preview event, so it executes before the ListBox handles the click. After a
        /// completed drawing, the overlay, the selection and the collected points are wiped first,
        /// and the ListBox then selects the clicked item as the first point of a new measurement.
        /// UnselectAll also raises SelectionChanged, which removes those items; the explicit Clear
        /// that follows still empties the list. Clearing grdContainer here also removes any
        /// predefined ItemType overlay.
        /// </summary>
        private void itemControls_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isDrawingCompleted)
            {
                ListBox listbox = sender as ListBox;
                grdContainer.Children.Clear();
                listbox.UnselectAll();
                _customMeasurePointList.Clear();
                isDrawingCompleted = false;
            }
        }
        /// <summary>
        /// 依XRay圖片計算像素尺寸
        /// </summary>
        private void DownloadingXRayImage()
        {
            // The frame height is fixed at 600, and the width keeps the bitmap's aspect ratio. The
            // factor 1.0 makes the division floating-point, since PixelWidth and PixelHeight are
            // integers. Example: a 1200×1500 bitmap gives 1200.0 / 1500 × 600 = 480, so stored
            // points are read in a 480×600 frame. SkullXRayImage is dereferenced directly, so this
            // expects a non-null image.
            XRayPixelHeight = 600;
            XRayPixelWidth = SkullXRayImage.PixelWidth * 1.0 / SkullXRayImage.PixelHeight * XRayPixelHeight;
        }
        /// <summary>
        /// 依據項目內容繪製線與角度
        /// </summary>
        private void DrawLinesAndAngles(MeasureItemTypes measureItemType, ICollection<MeasurePoint> points)
        {
            // Clearing first makes each call replace the overlay entirely. An empty or null point
            // list therefore leaves the grid blank.
            grdContainer.Children.Clear();

            if ((points == null) || (points.Count == 0))
            {
                return;
            }

            // Each case assigns only the out shapes it produces. The others stay null and are
            // skipped when children are added below, so one shared add sequence serves every
            // measurement kind.
            Polyline polyLine = null, polylineANB = null;
            Path arcPath = null;
            Border border = null;
            Line line1 = null, line2 = null;
            double actualWidth = this.imgXRay.ActualWidth;
            double actualHeight = this.imgXRay.ActualHeight;

            // Types without a case, such as None, draw nothing after the clear. Every case throws
            // if a required landmark is missing, and the exception reaches whoever set ItemType or
            // resized the image.
            switch (measureItemType)
            {
                case MeasureItemTypes.SNA_dg:
                    DrawLineAndArcForSNA(points, actualWidth, actualHeight, out polyLine, out arcPath, out border);
                    break;
                case MeasureItemTypes.SNB_dg:
                    DrawLineAndArcForSNB(points, actualWidth, actualHeight, out polyLine, out arcPath, out border);
                    break;
                // ANB returns two polylines through its own out parameters, so they are added here
                // rather than through polyLine. Its arc and label still go through the shared adds
                // below.
                case MeasureItemTypes.ANB_dg:
                    Polyline polylineSNA;
                    DrawLineAndArcForANB(points, actualWidth, actualHeight, out polylineSNA, out polylineANB, out arcPath, out border);
                    if (polylineSNA != null)
                        grdContainer.Children.Add(polylineSNA);
                    if (polylineANB != null)
                        grdContainer.Children.Add(polylineANB);
                    break;
                // Distance-style items such as this one leave arcPath null, so only lines are
                // added for them.
                case MeasureItemTypes.U1_NA_mm:
                    DrawLineAndDistanceForU1NAMM(points, actualWidth, actualHeight, out line1, out line2, out border);
                    break;
                case MeasureItemTypes.U1_NA_dg:
                    DrawLineAndArcForU1NADG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.L1_NB_mm:
                    DrawLineAndDistanceForL1NBMM(points, actualWidth, actualHeight, out line1, out line2, out border);
                    break;
                case MeasureItemTypes.L1_NB_dg:
                    DrawLineAndArcForL1NBDG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.U1_L1_dg:
                    DrawLineAndArcForU1L1DG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.U1_SN_dg:
                    DrawLineAndArcForU1SNDG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.GoGn_Sn_dg:
                    DrawLineAndArcForGoGnSnDG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.AxisY_dg:
                    DrawLineAndArcForAxisYDG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.FMA_dg:
                    DrawLineAndArcForFMADG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.IMPA_dg:
                    DrawLineAndArcForIMPADG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
                case MeasureItemTypes.FMIA_dg:
                    DrawLineAndArcForFMIADG(points, actualWidth, actualHeight, out line1, out line2, out arcPath, out border);
                    break;
            }

            // Children added later paint on top. The label border is added after the polyline and
            // the arc, but line1 and line2 come after the border and so paint above it.
            if (polyLine != null)
                grdContainer.Children.Add(polyLine);
            if (arcPath != null)
                grdContainer.Children.Add(arcPath);
            if (border != null)
                grdContainer.Children.Add(border);
            if (line1 != null)
                grdContainer.Children.Add(line1);
            if (line2 != null)
                grdContainer.Children.Add(line2);
        }

        #region 線與角度繪製
        /// <summary>
        /// SNA角度繪製
        /// </summary>
        private void DrawLineAndArcForSNA(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Polyline polyLine, out Path arcPath, out Border border)
        {
            // The polyline runs through the SaddlePoint, then the NasalPoint, then the
            // UpperSlotPoint, which puts the angle's vertex at the NasalPoint.
            polyLine = new Polyline();
            polyLine.StrokeThickness = _lineThickness;
            polyLine.Stroke = lineColorBrush;
            // Keeps only StandardMPoint entries of the three needed types. SingleOrDefault below
            // throws InvalidOperationException if the list holds two points of the same type, and
            // returns null if there are none.
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperSlotPoint)).Select(p => p as StandardMPoint).ToList();
            StandardMPoint sellaPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint nasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint upSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperSlotPoint);

            // Any missing landmark aborts the whole redraw with an exception. No partial drawing
            // is added, because the grid was already cleared and nothing has been added yet.
            if (sellaPoint == null || nasalPoint == null || upSlotPoint == null)
                throw new Exception("Point can not be null.");

            // Converts from the reference frame to displayed coordinates. All three points must
            // use the same actual size so that the drawn angle matches the one on the image.
            Point tempSellaPoint = GetActualPointWithZoomXRay(new Point(sellaPoint.X, sellaPoint.Y), actualWidth, actualHeight);
            Point tempNasalPoint = GetActualPointWithZoomXRay(new Point(nasalPoint.X, nasalPoint.Y), actualWidth, actualHeight);
            Point tempUpSlotPoint = GetActualPointWithZoomXRay(new Point(upSlotPoint.X, upSlotPoint.Y), actualWidth, actualHeight);

            polyLine.Points.Add(tempSellaPoint);
            polyLine.Points.Add(tempNasalPoint);
            polyLine.Points.Add(tempUpSlotPoint);

            // The arc and its label are both centered on the middle point, the NasalPoint, at the
            // shared radius.
            arcPath = DrawingArc(tempSellaPoint, tempNasalPoint, tempUpSlotPoint, radius);
            border = DrawingTextOnArc(tempSellaPoint, tempNasalPoint, tempUpSlotPoint, radius);
        }
        /// <summary>
        /// SNB 角度繪製
        /// </summary>
        private void DrawLineAndArcForSNB(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Polyline polyLine, out Path arcPath, out Border border)
        {
            // Same construction as SNA, but the third point is the LowerSlotPoint. The vertex
            // again sits at the NasalPoint.
            polyLine = new Polyline();
            polyLine.StrokeThickness = _lineThickness;
            polyLine.Stroke = lineColorBrush;
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerSlotPoint)).Select(p => p as StandardMPoint).ToList();
            StandardMPoint sellaPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint nasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint lowerSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerSlotPoint);

            if (sellaPoint == null || nasalPoint == null || lowerSlotPoint == null)
                throw new Exception("Point can not be null.");

            Point tempSellaPoint = GetActualPointWithZoomXRay(new Point(sellaPoint.X, sellaPoint.Y), actualWidth, actualHeight);
            Point tempNasalPoint = GetActualPointWithZoomXRay(new Point(nasalPoint.X, nasalPoint.Y), actualWidth, actualHeight);
            Point tempLowerSlotPoint = GetActualPointWithZoomXRay(new Point(lowerSlotPoint.X, lowerSlotPoint.Y), actualWidth, actualHeight);

            polyLine.Points.Add(tempSellaPoint);
            polyLine.Points.Add(tempNasalPoint);
            polyLine.Points.Add(tempLowerSlotPoint);

            arcPath = DrawingArc(tempSellaPoint, tempNasalPoint, tempLowerSlotPoint, radius);
            border = DrawingTextOnArc(tempSellaPoint, tempNasalPoint, tempLowerSlotPoint, radius);
        }
        /// <summary>
        /// ANB繪製
        /// </summary>
        private void DrawLineAndArcForANB(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Polyline polylineSNA, out Polyline polylineANB, out Path arcPath, out Border border)
        {
            // Draws two polylines: a two-point segment from the SaddlePoint to the NasalPoint, and
            // a three-point path whose vertex at the NasalPoint carries the measured angle.
            polylineSNA = new Polyline();
            polylineSNA.StrokeThickness = _lineThickness;
            polylineSNA.Stroke = lineColorBrush;
            // The NasalPoint is looked up once here and again for the second polyline. Both
            // lookups run over the same input, so they find the same point.
            List<StandardMPoint> tempListForSNA = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint)).Select(p => p as StandardMPoint).ToList();
            StandardMPoint sellaPoint = tempListForSNA.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint nasalPoint = tempListForSNA.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);

            if (sellaPoint == null || nasalPoint == null)
                throw new Exception("Point can not be null.");

            Point tempSellaPoint = GetActualPointWithZoomXRay(new Point(sellaPoint.X, sellaPoint.Y), actualWidth, actualHeight);
            Point tempNasalPoint = GetActualPointWithZoomXRay(new Point(nasalPoint.X, nasalPoint.Y), actualWidth, actualHeight);

            polylineSNA.Points.Add(tempSellaPoint);
            polylineSNA.Points.Add(tempNasalPoint);

            // The second polyline goes from the LowerSlotPoint through the NasalPoint to the
            // UpperSlotPoint. Only this path gets an arc and a label.
            polylineANB = new Polyline();
            polylineANB.StrokeThickness = _lineThickness;
            polylineANB.Stroke = lineColorBrush;
            List<StandardMPoint> tempListForANB = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.LowerSlotPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperSlotPoint)).Select(p => p as StandardMPoint).ToList();
            StandardMPoint lowerSlotPoint = tempListForANB.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerSlotPoint);
            StandardMPoint nasalPointForANB = tempListForANB.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint upperSlotPoint = tempListForANB.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperSlotPoint);

            if (lowerSlotPoint == null || nasalPointForANB == null || upperSlotPoint == null)
                throw new Exception("Point can not be null.");

            Point tempLowerSlotPoint = GetActualPointWithZoomXRay(new Point(lowerSlotPoint.X, lowerSlotPoint.Y), actualWidth, actualHeight);
            Point tempNasalPointForANB = GetActualPointWithZoomXRay(new Point(nasalPointForANB.X, nasalPointForANB.Y), actualWidth, actualHeight);
            Point tempUpperSlotPoint = GetActualPointWithZoomXRay(new Point(upperSlotPoint.X, upperSlotPoint.Y), actualWidth, actualHeight);

            polylineANB.Points.Add(tempLowerSlotPoint);
            polylineANB.Points.Add(tempNasalPointForANB);
            polylineANB.Points.Add(tempUpperSlotPoint);

            // The arc starts on the lower-slot side and sweeps clockwise. As explained at
            // DrawingArc, this argument order decides which side of the vertex the arc is drawn
            // on.
            arcPath = DrawingArc(tempLowerSlotPoint, tempNasalPointForANB, tempUpperSlotPoint, radius);
            border = DrawingTextOnArc(tempLowerSlotPoint, tempNasalPointForANB, tempUpperSlotPoint, radius);
        }

        /// <summary>
        /// Measures the angle between the line through the NasalPoint and the UpperSlotPoint and
        /// the line through the UpperRootPoint and the UpperIncisorPoint, taken at the point where
        /// the two lines cross rather than at any landmark.
        /// </summary>
        private void DrawLineAndArcForU1NADG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out System.Windows.Shapes.Line line1, out System.Windows.Shapes.Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperSlotPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperRootPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint tempUpperSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperSlotPoint);
            StandardMPoint tempUpperIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperIncisorPoint);
            StandardMPoint tempUpperRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperRootPoint);

            if (tempNasalPoint == null || tempUpperSlotPoint == null || tempUpperRootPoint == null || tempUpperIncisorPoint == null)
                throw new Exception("Point can not be null.");

            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);
            Point upperSlotPoint = GetActualPointWithZoomXRay(new Point(tempUpperSlotPoint.X, tempUpperSlotPoint.Y), actualWidth, actualHeight);
            Point upperRootPoint = GetActualPointWithZoomXRay(new Point(tempUpperRootPoint.X, tempUpperRootPoint.Y), actualWidth, actualHeight);
            Point upperIncisorPoint = GetActualPointWithZoomXRay(new Point(tempUpperIncisorPoint.X, tempUpperIncisorPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            // Both lines are drawn extended on both sides of their intersection, so each one
            // crosses the vertex of the arc.
            DrawingTwoLineWidthFourPoints(nasalPoint, upperSlotPoint, upperRootPoint, upperIncisorPoint, out intersectionPoint, out line1, out line2);
            // The rays of the angle point from the intersection toward the NasalPoint and toward
            // the UpperRootPoint. Other pairs of rays would measure a supplementary or vertical
            // angle instead.
            arcPath = DrawingArc(nasalPoint, intersectionPoint, upperRootPoint, radius);
            border = DrawingTextOnArc(nasalPoint, intersectionPoint, upperRootPoint, radius);
        }
        /// <summary>
        /// Draws the line through the NasalPoint and the UpperSlotPoint, plus a second segment from
        /// the UpperIncisorPoint to the point that GeometryUtility computes on that line.
        /// </summary>
        private void DrawLineAndDistanceForU1NAMM(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out System.Windows.Shapes.Line line1, out System.Windows.Shapes.Line line2, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperSlotPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperIncisorPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint tempUpperSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperSlotPoint);
            StandardMPoint tempUpperIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperIncisorPoint);

            if (tempNasalPoint == null || tempUpperSlotPoint == null || tempUpperIncisorPoint == null)
                throw new Exception("Point can not be null.");

            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);
            Point upperSlotPoint = GetActualPointWithZoomXRay(new Point(tempUpperSlotPoint.X, tempUpperSlotPoint.Y), actualWidth, actualHeight);
            Point upperIncisorPoint = GetActualPointWithZoomXRay(new Point(tempUpperIncisorPoint.X, tempUpperIncisorPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWithThreePoints(nasalPoint, upperSlotPoint, upperIncisorPoint, out intersectionPoint, out line1, out line2);
            border = null;
        }
        /// <summary>
        /// Same construction as U1_NA_dg, using the NasalPoint–LowerSlotPoint line and the
        /// lower-incisor line. The rays point toward the NasalPoint and toward the
        /// LowerIncisorPoint.
        /// </summary>
        private void DrawLineAndArcForL1NBDG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerSlotPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerRootPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint tempLowerSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerSlotPoint);
            StandardMPoint tempLowerIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerIncisorPoint);
            StandardMPoint tempLowerRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerRootPoint);

            if (tempNasalPoint == null || tempLowerSlotPoint == null || tempLowerIncisorPoint == null || tempLowerRootPoint == null)
                throw new Exception("Point can not be null.");

            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);
            Point lowerSlotPoint = GetActualPointWithZoomXRay(new Point(tempLowerSlotPoint.X, tempLowerSlotPoint.Y), actualWidth, actualHeight);
            Point lowerIncisorPoint = GetActualPointWithZoomXRay(new Point(tempLowerIncisorPoint.X, tempLowerIncisorPoint.Y), actualWidth, actualHeight);
            Point lowerRootPoint = GetActualPointWithZoomXRay(new Point(tempLowerRootPoint.X, tempLowerRootPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(nasalPoint, lowerSlotPoint, lowerIncisorPoint, lowerRootPoint, out intersectionPoint, out line1, out line2);
            arcPath = DrawingArc(nasalPoint, intersectionPoint, lowerIncisorPoint, radius);
            border = DrawingTextOnArc(nasalPoint, intersectionPoint, lowerIncisorPoint, radius);
        }

        /// <summary>
        /// Counterpart of U1_NA_mm for the lower landmarks: the line through the NasalPoint and the
        /// LowerSlotPoint, plus a segment from the LowerIncisorPoint to the computed point on it.
        /// </summary>
        private void DrawLineAndDistanceForL1NBMM(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerSlotPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerIncisorPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint tempLowerSlotPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerSlotPoint);
            StandardMPoint tempLowerIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerIncisorPoint);

            if (tempNasalPoint == null || tempLowerSlotPoint == null || tempLowerIncisorPoint == null)
                throw new Exception("Point can not be null.");

            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);
            Point lowerSlotPoint = GetActualPointWithZoomXRay(new Point(tempLowerSlotPoint.X, tempLowerSlotPoint.Y), actualWidth, actualHeight);
            Point lowerIncisorPoint = GetActualPointWithZoomXRay(new Point(tempLowerIncisorPoint.X, tempLowerIncisorPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWithThreePoints(nasalPoint, lowerSlotPoint, lowerIncisorPoint, out intersectionPoint, out line1, out line2);
            border = null;
        }
        
        /// <summary>
        /// Measures the angle between the upper incisor line, from the UpperRootPoint to the
        /// UpperIncisorPoint, and the lower incisor line, from the LowerIncisorPoint to the
        /// LowerRootPoint, at the point where they cross.
        /// </summary>
        private void DrawLineAndArcForU1L1DG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.UpperIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperRootPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerRootPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempUpperRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperRootPoint);
            StandardMPoint tempUpperIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperIncisorPoint);
            StandardMPoint tempLowerIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerIncisorPoint);
            StandardMPoint tempLowerRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerRootPoint);

            if (tempUpperIncisorPoint == null || tempUpperRootPoint == null || tempLowerIncisorPoint == null || tempLowerRootPoint == null)
                throw new Exception("Point can not be null.");

            Point upperRootPoint = GetActualPointWithZoomXRay(new Point(tempUpperRootPoint.X, tempUpperRootPoint.Y), actualWidth, actualHeight);
            Point upperIncisorPoint = GetActualPointWithZoomXRay(new Point(tempUpperIncisorPoint.X, tempUpperIncisorPoint.Y), actualWidth, actualHeight);
            Point lowerIncisorPoint = GetActualPointWithZoomXRay(new Point(tempLowerIncisorPoint.X, tempLowerIncisorPoint.Y), actualWidth, actualHeight);
            Point lowerRootPoint = GetActualPointWithZoomXRay(new Point(tempLowerRootPoint.X, tempLowerRootPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(upperRootPoint, upperIncisorPoint, lowerIncisorPoint, lowerRootPoint, out intersectionPoint, out line1, out line2);
            // line1.X1/Y1 lies beyond the intersection, on the side away from the UpperRootPoint.
            // line2.X2/Y2 lies on the same side as the LowerIncisorPoint. The label is computed
            // from the two root points instead, and both use the same intersection as vertex.
            arcPath = DrawingArc(new Point(line1.X1, line1.Y1), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
            border = DrawingTextOnArc(new Point(upperRootPoint.X, upperRootPoint.Y), intersectionPoint, new Point(lowerRootPoint.X, lowerRootPoint.Y), radius);
        }

        private void DrawLineAndArcForU1SNDG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.UpperIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.UpperRootPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempUpperIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperIncisorPoint);
            StandardMPoint tempUpperRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.UpperRootPoint);
            StandardMPoint tempSellaPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);

            if (tempUpperIncisorPoint == null || tempUpperRootPoint == null || tempSellaPoint == null || tempNasalPoint == null)
                throw new Exception("Point can not be null.");

            Point upperIncisorPoint = GetActualPointWithZoomXRay(new Point(tempUpperIncisorPoint.X, tempUpperIncisorPoint.Y), actualWidth, actualHeight);
            Point upperRootPoint = GetActualPointWithZoomXRay(new Point(tempUpperRootPoint.X, tempUpperRootPoint.Y), actualWidth, actualHeight);
            Point sellaPoint = GetActualPointWithZoomXRay(new Point(tempSellaPoint.X, tempSellaPoint.Y), actualWidth, actualHeight);
            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(upperIncisorPoint, upperRootPoint, sellaPoint, nasalPoint, out intersectionPoint, out line1, out line2);
            // line2.X2 is the sella side of the sella-to-nasal line and line1.X2 the
            // upper-incisor-root side. These choices set which of the four angles at the
            // intersection is drawn and labelled.
            arcPath = DrawingArc(new Point(line2.X2, line2.Y2), intersectionPoint, new Point(line1.X2, line1.Y2), radius);
            border = DrawingTextOnArc(new Point(line2.X2, line2.Y2), intersectionPoint, new Point(line1.X2, line1.Y2), radius);
        }

        /// <summary>
        /// Measures the angle between the SaddlePoint–NasalPoint line and the
        /// ChinPoint–LowerAnglePoint line at their intersection. Each arc endpoint, X2, is taken on
        /// the side of its line's first landmark.
        /// </summary>
        private void DrawLineAndArcForGoGnSnDG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.NasalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.ChinPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerAnglePoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempNasalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.NasalPoint);
            StandardMPoint tempSellaPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint tempChinPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.ChinPoint);
            StandardMPoint tempLowerAnglePoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerAnglePoint);

            if (tempNasalPoint == null || tempSellaPoint == null || tempChinPoint == null || tempLowerAnglePoint == null)
                throw new Exception("Point can not be null.");

            Point nasalPoint = GetActualPointWithZoomXRay(new Point(tempNasalPoint.X, tempNasalPoint.Y), actualWidth, actualHeight);
            Point sellaPoint = GetActualPointWithZoomXRay(new Point(tempSellaPoint.X, tempSellaPoint.Y), actualWidth, actualHeight);
            Point chinPoint = GetActualPointWithZoomXRay(new Point(tempChinPoint.X, tempChinPoint.Y), actualWidth, actualHeight);
            Point lowerAnglePoint = GetActualPointWithZoomXRay(new Point(tempLowerAnglePoint.X, tempLowerAnglePoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(nasalPoint, sellaPoint, chinPoint, lowerAnglePoint, out intersectionPoint, out line1, out line2);
            arcPath = DrawingArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
            border = DrawingTextOnArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
        }
        /// <summary>
        /// Measures the angle between the SaddlePoint–ChinPoint line and the EarPoint–OrbitalPoint
        /// line at their intersection. The arc and the label both use the X2 ends, which lie toward
        /// the SaddlePoint and toward the EarPoint.
        /// </summary>
        private void DrawLineAndArcForAxisYDG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.SaddlePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.ChinPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.EarPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.OrbitalPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempSellaPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.SaddlePoint);
            StandardMPoint tempChinPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.ChinPoint);
            StandardMPoint tempEarPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.EarPoint);
            StandardMPoint tempOrbitalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.OrbitalPoint);

            if (tempSellaPoint == null || tempChinPoint == null || tempEarPoint == null || tempOrbitalPoint == null)
                throw new Exception("Point can not be null.");

            Point sellaPoint = GetActualPointWithZoomXRay(new Point(tempSellaPoint.X, tempSellaPoint.Y), actualWidth, actualHeight);
            Point chinPoint = GetActualPointWithZoomXRay(new Point(tempChinPoint.X, tempChinPoint.Y), actualWidth, actualHeight);
            Point earPoint = GetActualPointWithZoomXRay(new Point(tempEarPoint.X, tempEarPoint.Y), actualWidth, actualHeight);
            Point orbitalPoint = GetActualPointWithZoomXRay(new Point(tempOrbitalPoint.X, tempOrbitalPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(sellaPoint, chinPoint, earPoint, orbitalPoint, out intersectionPoint, out line1, out line2);
            arcPath = DrawingArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
            border = DrawingTextOnArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
        }
        /// <summary>
        /// Measures the angle between the OrbitalPoint–EarPoint line and the
        /// ChinPoint–LowerAnglePoint line at their intersection. The X2 ends lie toward the
        /// OrbitalPoint and toward the ChinPoint.
        /// </summary>
        private void DrawLineAndArcForFMADG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.OrbitalPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.EarPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.ChinPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerAnglePoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempOrbitalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.OrbitalPoint);
            StandardMPoint tempEarPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.EarPoint);
            StandardMPoint tempChinPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.ChinPoint);
            StandardMPoint tempLowerAnglePoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerAnglePoint);

            if (tempOrbitalPoint == null || tempEarPoint == null || tempChinPoint == null || tempLowerAnglePoint == null)
                throw new Exception("Point can not be null.");

            Point orbitalPoint = GetActualPointWithZoomXRay(new Point(tempOrbitalPoint.X, tempOrbitalPoint.Y), actualWidth, actualHeight);
            Point earPoint = GetActualPointWithZoomXRay(new Point(tempEarPoint.X, tempEarPoint.Y), actualWidth, actualHeight);
            Point chinPoint = GetActualPointWithZoomXRay(new Point(tempChinPoint.X, tempChinPoint.Y), actualWidth, actualHeight);
            Point lowerAnglePoint = GetActualPointWithZoomXRay(new Point(tempLowerAnglePoint.X, tempLowerAnglePoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(orbitalPoint, earPoint, chinPoint, lowerAnglePoint, out intersectionPoint, out line1, out line2);
            arcPath = DrawingArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
            border = DrawingTextOnArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
        }
        /// <summary>
        /// Measures the angle between the lower incisor line, from the root to the tip, and the
        /// EarPoint–OrbitalPoint line. line1.X2 lies toward the LowerRootPoint and line2.X2 toward
        /// the EarPoint.
        /// </summary>
        private void DrawLineAndArcForFMIADG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.LowerIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerRootPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.EarPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.OrbitalPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempLowerIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerIncisorPoint);
            StandardMPoint tempLowerRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerRootPoint);
            StandardMPoint tempEarPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.EarPoint);
            StandardMPoint tempOrbitalPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.OrbitalPoint);

            if (tempLowerIncisorPoint == null || tempLowerRootPoint == null || tempEarPoint == null || tempOrbitalPoint == null)
                throw new Exception("Point can not be null.");

            Point lowerIncisorPoint = GetActualPointWithZoomXRay(new Point(tempLowerIncisorPoint.X, tempLowerIncisorPoint.Y), actualWidth, actualHeight);
            Point lowerRootPoint = GetActualPointWithZoomXRay(new Point(tempLowerRootPoint.X, tempLowerRootPoint.Y), actualWidth, actualHeight);
            Point earPoint = GetActualPointWithZoomXRay(new Point(tempEarPoint.X, tempEarPoint.Y), actualWidth, actualHeight);
            Point orbitalPoint = GetActualPointWithZoomXRay(new Point(tempOrbitalPoint.X, tempOrbitalPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(lowerRootPoint, lowerIncisorPoint, earPoint, orbitalPoint, out intersectionPoint, out line1, out line2);
            // The arc receives the line2 end first. Because DrawingArc always sweeps clockwise,
            // this order chooses which side of the vertex the arc appears on. The label's midpoint
            // comes out the same whichever order it is given.
            arcPath = DrawingArc(new Point(line2.X2, line2.Y2), intersectionPoint, new Point(line1.X2, line1.Y2), radius);
            border = DrawingTextOnArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
        }
        /// <summary>
        /// Measures the angle between the lower incisor line and the LowerAnglePoint–ChinPoint line
        /// at their intersection. The arc takes the line2 end first, which fixes its side in the
        /// same way as for FMIA.
        /// </summary>
        private void DrawLineAndArcForIMPADG(ICollection<MeasurePoint> points, double actualWidth, double actualHeight, out Line line1, out Line line2, out Path arcPath, out Border border)
        {
            List<StandardMPoint> tempList = points.Where(p => (p is StandardMPoint) && ((p as StandardMPoint).PointType == StandardMeasurePointType.LowerIncisorPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerRootPoint || (p as StandardMPoint).PointType == StandardMeasurePointType.LowerAnglePoint || (p as StandardMPoint).PointType == StandardMeasurePointType.ChinPoint)).Select(p => p as StandardMPoint).ToList();

            StandardMPoint tempLowerIncisorPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerIncisorPoint);
            StandardMPoint tempLowerRootPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerRootPoint);
            StandardMPoint tempLowerAnglePoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.LowerAnglePoint);
            StandardMPoint tempChinPoint = tempList.SingleOrDefault(point => point.PointType == StandardMeasurePointType.ChinPoint);

            if (tempLowerIncisorPoint == null || tempLowerRootPoint == null || tempLowerAnglePoint == null || tempChinPoint == null)
                throw new Exception("Point can not be null.");
            
            Point lowerIncisorPoint = GetActualPointWithZoomXRay(new Point(tempLowerIncisorPoint.X, tempLowerIncisorPoint.Y), actualWidth, actualHeight);
            Point lowerRootPoint = GetActualPointWithZoomXRay(new Point(tempLowerRootPoint.X, tempLowerRootPoint.Y), actualWidth, actualHeight);
            Point lowerAnglePoint = GetActualPointWithZoomXRay(new Point(tempLowerAnglePoint.X, tempLowerAnglePoint.Y), actualWidth, actualHeight);
            Point chinPoint = GetActualPointWithZoomXRay(new Point(tempChinPoint.X, tempChinPoint.Y), actualWidth, actualHeight);

            Point intersectionPoint;
            DrawingTwoLineWidthFourPoints(lowerIncisorPoint, lowerRootPoint, lowerAnglePoint, chinPoint, out intersectionPoint, out line1, out line2);
            arcPath = DrawingArc(new Point(line2.X2, line2.Y2), intersectionPoint, new Point(line1.X2, line1.Y2), radius);
            border = DrawingTextOnArc(new Point(line1.X2, line1.Y2), intersectionPoint, new Point(line2.X2, line2.Y2), radius);
        }

        /// <summary>
        /// 繪製圓弧
        /// </summary>
        /// <param name="p1">線的第一點</param>
        /// <param name="vertex">線的交匯點</param>
        /// <param name="p2">線的第二點</param>
        /// <param name="radius">圓弧半徑</param>
        private Path DrawingArc(Point p1, Point vertex, Point p2, double radius)
        {
            // Each arc endpoint is computed by GeometryUtility from the vertex toward p1 and
            // toward p2 at the given radius, so both endpoints lie on a circle of that radius
            // around the vertex.
            Point arcP1 = GeometryUtility.CalculateArcSegmentPoint(vertex, p1, radius);
            Point arcP2 = GeometryUtility.CalculateArcSegmentPoint(vertex, p2, radius);

            // The arc is always the smaller one and always sweeps clockwise in screen coordinates,
            // where y points down. It is centered on the vertex only when going from p1 to p2 is a
            // clockwise turn; with the points swapped, it bends the other way. Callers order their
            // arguments accordingly.
            ArcSegment arcSegment = new ArcSegment();
            arcSegment.Size = new Size(radius, radius);
            arcSegment.Point = arcP2;
            arcSegment.IsLargeArc = false;
            arcSegment.SweepDirection = SweepDirection.Clockwise;
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = false;
            pathFigure.StartPoint = arcP1;
            pathFigure.Segments.Add(arcSegment);
            PathGeometry geo = new PathGeometry();
            geo.Figures.Add(pathFigure);

            // The arc is an open figure with no fill, so only its stroke is visible. It uses the
            // same brush and thickness as the measurement lines.
            return new Path()
            {
                Data = geo,
                Stroke = lineColorBrush,
                StrokeThickness = _lineThickness
            };
        }
        /// <summary>
        /// 繪製圓弧上的文本
        /// </summary>
        private Border DrawingTextOnArc(Point p1, Point vertex, Point p2, double radius)
        {
            // Averaging p1 and p2 gives a direction that runs between the two rays. The label is
            // then placed at the same radius as the arc along that direction, roughly in the
            // middle of the arc.
            Point midPoint = new Point((p1.X + p2.X) * 0.5, (p1.Y + p2.Y) * 0.5);

            Point arcP0 = GeometryUtility.CalculateArcSegmentPoint(vertex, midPoint, radius);
            // The included angle from GeometryUtility is in radians and is converted to degrees.
            // Example: π/2 becomes 90 and is shown as "90.00°".
            double angle = GeometryUtility.GetIncludeAngle(p1, vertex, p2) / Math.PI * 180;

            return GenerateTextBlockWithSpecifiedPoint(arcP0, angle, @"°");
        }
        /// <summary>
        /// 在繪製點上繪製文本
        /// </summary>
        private Border GenerateTextBlockWithSpecifiedPoint(Point drawingPoint, double value, string postfix)
        {
            // A fixed-size rounded badge. Its width grows by 10 for each postfix character after
            // the first: "°" gives 50 and "mm" gives 60.
            Border resultBorder = new Border();
            resultBorder.Background = new SolidColorBrush(Color.FromRgb(255, 168, 0));
            resultBorder.Height = 20;
            resultBorder.Width = 50 + (postfix.Length - 1) * 10;
            resultBorder.CornerRadius = new CornerRadius(10);

            TextBlock textBlock = new TextBlock();
            // "F2" always shows two decimals, so 50 is shown as "50.00". The postfix is appended
            // with no space between.
            textBlock.Text = value.ToString("F2") + postfix;
            textBlock.Foreground = Brushes.White;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;

            // Sets the vertical placement. With offsetY = 1 the top edge sits half the height, 10,
            // below the point, so the badge hangs under it. With "mm", offsetY = -1 puts the top
            // 10 above the point, which centers the badge vertically on it.
            int offsetY = 1;
            if (postfix.Contains("mm"))
                offsetY = -1;

            resultBorder.Child = textBlock;
            // Left and top alignment make the Margin act as an absolute offset inside the grid.
            // With stretch or center alignment the margin would shift the badge by a different
            // amount. The badge's left edge is set at drawingPoint.X − Width/2, so it is centered
            // horizontally.
            resultBorder.HorizontalAlignment = HorizontalAlignment.Left;
            resultBorder.VerticalAlignment = VerticalAlignment.Top;
            resultBorder.Margin = new Thickness(drawingPoint.X - resultBorder.Width / 2, drawingPoint.Y + (offsetY * resultBorder.Height / 2), 0, 0);

            return resultBorder;
        }
        /// <summary>
        /// 繪製兩條線與四個點(直線交匯於此四個點)
        /// </summary>
        private void DrawingTwoLineWidthFourPoints(Point line1StartPoint, Point line1EndPoint, Point line2StartPoint, Point line2EndPoint, out Point intersectionPoint, out Line line1, out Line line2)
        {
            line1 = new Line();
            line2 = new Line();
            line1.StrokeThickness = _lineThickness;
            line2.StrokeThickness = _lineThickness;
            line1.Stroke = lineColorBrush;
            line2.Stroke = lineColorBrush;

            // Both lines are treated as infinite, so the intersection may lie outside either input
            // segment. The extension below still reaches it.
            intersectionPoint = GeometryUtility.CalculateIntersectionPointWithTwoLine(line1StartPoint, line1EndPoint, line2StartPoint, line2EndPoint);

            double st1 = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line1StartPoint);
            double et1 = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line1EndPoint);
            double st2 = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line2StartPoint);
            double et2 = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line2EndPoint);

            // Using the farther endpoint ensures each drawn line covers both of its input points
            // and the intersection.
            double finalLength1 = st1 >= et1 ? st1 : et1;
            double finalLength2 = st2 >= et2 ? st2 : et2;

            // The direction runs from the start point toward the intersection. If the intersection
            // coincides with the start point the vector is zero, and normalizing it yields NaN
            // coordinates.
            Vector resultVector1 = new Vector(intersectionPoint.X - line1StartPoint.X, intersectionPoint.Y - line1StartPoint.Y);
            resultVector1.Normalize();
            resultVector1 *= finalLength1;

            // resultPoint1, which becomes X1/Y1, lies past the intersection, away from the start
            // point. The negated vector gives resultPoint2, which becomes X2/Y2, on the start
            // point's side. Callers rely on this when they pick X1 or X2 as arc endpoints.
            Point resultPoint1 = new Point(intersectionPoint.X + resultVector1.X, intersectionPoint.Y + resultVector1.Y);
            resultVector1 *= -1;
            Point resultPoint2 = new Point(intersectionPoint.X + resultVector1.X, intersectionPoint.Y + resultVector1.Y);

            line1.X1 = resultPoint1.X;
            line1.Y1 = resultPoint1.Y;
            line1.X2 = resultPoint2.X;
            line1.Y2 = resultPoint2.Y;

            // Same construction for the second line. X1/Y1 lies away from line2StartPoint, and
            // X2/Y2 lies toward it.
            Vector resultVector2 = new Vector(intersectionPoint.X - line2StartPoint.X, intersectionPoint.Y - line2StartPoint.Y);
            resultVector2.Normalize();
            resultVector2 *= finalLength2;

            Point resultPoint3 = new Point(intersectionPoint.X + resultVector2.X, intersectionPoint.Y + resultVector2.Y);
            resultVector2 *= -1;
            Point resultPoint4 = new Point(intersectionPoint.X + resultVector2.X, intersectionPoint.Y + resultVector2.Y);

            line2.X1 = resultPoint3.X;
            line2.Y1 = resultPoint3.Y;
            line2.X2 = resultPoint4.X;
            line2.Y2 = resultPoint4.Y;
        }
        /// <summary>
        /// 繪製兩條線與三個點(直線由兩點與一條直線垂直交匯於此兩點)
        /// </summary>
        private void DrawingTwoLineWithThreePoints(Point line1StartPoint, Point line1EndPoint, Point outSidePoint, out Point intersectionPoint, out Line line1, out Line line2)
        {
            // Draws the base line extended symmetrically around the point GeometryUtility computes
            // from the base line and outSidePoint. It also draws a second line from outSidePoint
            // to that computed point.
            line1 = new Line();
            line2 = new Line();

            line1.StrokeThickness = _lineThickness;
            line2.StrokeThickness = _lineThickness;
            line1.Stroke = lineColorBrush;
            line2.Stroke = lineColorBrush;

            intersectionPoint = GeometryUtility.CalculateIntersectionPointWithPointVerticalLine(line1StartPoint, line1EndPoint, outSidePoint);

            // The half-length is the larger of the distances from the computed point to the two
            // base points, so the drawn base line covers both base points.
            double st = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line1StartPoint);
            double et = GeometryUtility.GetLengthWithTwoPoints(intersectionPoint, line1EndPoint);
            double finalLength = st >= et ? st : et;
            // As in the four-point version, X1/Y1 lies away from line1StartPoint and X2/Y2 toward
            // it. A computed point equal to line1StartPoint gives a zero vector, whose
            // normalization yields NaN coordinates.
            Vector resultVector = new Vector(intersectionPoint.X - line1StartPoint.X, intersectionPoint.Y - line1StartPoint.Y);
            resultVector.Normalize();
            resultVector *= finalLength;

            Point resultPoint1 = new Point(intersectionPoint.X + resultVector.X, intersectionPoint.Y + resultVector.Y);
            resultVector *= -1;
            Point resultPoint2 = new Point(intersectionPoint.X + resultVector.X, intersectionPoint.Y + resultVector.Y);

            double deg = GeometryUtility.GetIncludeAngle(resultPoint1, intersectionPoint, outSidePoint) / Math.PI;
            line1.X1 = resultPoint1.X;
            line1.Y1 = resultPoint1.Y;
            line1.X2 = resultPoint2.X;
            line1.Y2 = resultPoint2.Y;

            // The second line runs from outSidePoint to the computed point on the base line; its
            // length is the distance between the two.
            line2.X1 = outSidePoint.X;
            line2.Y1 = outSidePoint.Y;
            line2.X2 = intersectionPoint.X;
            line2.Y2 = intersectionPoint.Y;
        }
        #endregion

        /// <summary>
        /// 獲取按比例縮放後XRay上的實際點
        /// </summary>
        private Point GetActualPointWithZoomXRay(Point originPoint, double actualWidth, double actualHeight)
        {
            // Scales x and y separately, from the reference frame to the displayed size. Example:
            // a 480×600 frame shown at 240×300 gives zoom factors of 0.5, so the stored point
            // (100,200) is drawn at (50,100). If the displayed aspect differs from the frame's,
            // the points stretch with it.
            double zoomX = actualWidth / XRayPixelWidth;
            double zoomY = actualHeight / XRayPixelHeight;

            double tempX = originPoint.X * zoomX;
            double tempY = originPoint.Y * zoomY;

            return new Point(tempX, tempY);
        }
        /// <summary>
        /// 轉化MeasurePoint到point類型
        /// </summary>
        private Point ConvertMeasurePointToPoint(MeasurePoint mpoint)
        {
            return new Point(mpoint.X, mpoint.Y);
        }

        private void DrawingCustomMeasureInfo(List<MeasurePoint> points)
        {
            // Acts only when exactly three points are collected: the first and third set the rays
            // and the second is the vertex. The shapes are added without clearing the grid, so an
            // existing predefined overlay stays visible beneath them.
            if (points.Count == 3)
            {
                // No StrokeThickness is set on this polyline, so it uses the Shape default of 1.
                // Its brush is also separate from lineColorBrush.
                Polyline polyLine = new Polyline();
                polyLine.Stroke = Brushes.LawnGreen;

                double xRayActualWidth = this.imgXRay.ActualWidth;
                double xRayActualHeight = this.imgXRay.ActualHeight;

                Point originPoint1 = new Point(points[0].X, points[0].Y);
                Point originPoint2 = new Point(points[1].X, points[1].Y);
                Point originPoint3 = new Point(points[2].X, points[2].Y);

                // The variable names are reused from SNA, but these are simply the three points in
                // the order they were selected.
                Point tempSellaPoint = GetActualPointWithZoomXRay(originPoint1, xRayActualWidth, xRayActualHeight);
                Point tempNasalPoint = GetActualPointWithZoomXRay(originPoint2, xRayActualWidth, xRayActualHeight);
                Point tempUpSlotPoint = GetActualPointWithZoomXRay(originPoint3, xRayActualWidth, xRayActualHeight);

                polyLine.Points.Add(tempSellaPoint);
                polyLine.Points.Add(tempNasalPoint);
                polyLine.Points.Add(tempUpSlotPoint);

                Path arcPath = DrawingArc(tempSellaPoint, tempNasalPoint, tempUpSlotPoint, radius);
                Border border = DrawingTextOnArc(tempSellaPoint, tempNasalPoint, tempUpSlotPoint, radius);

                grdContainer.Children.Add(polyLine);
                grdContainer.Children.Add(arcPath);
                grdContainer.Children.Add(border);

                // Marks the drawing as complete so that the next press on the list starts a new
                // measurement instead of adding a fourth point.
                isDrawingCompleted = true;
            }
        }

        private void DrawingCustomDistanceInfo(List<MeasurePoint> points, double actualWidth, double actualHeight)
        {
            // Acts only when exactly two points are collected. The line joins them in displayed
            // coordinates, and its label sits at their midpoint.
            if (points.Count == 2)
            {
                Line line = new Line();
                line.Stroke = Brushes.Orange;
                Point originPoint1 = new Point(points[0].X, points[0].Y);
                Point originPoint2 = new Point(points[1].X, points[1].Y);

                Point tempSellaPoint = GetActualPointWithZoomXRay(originPoint1, actualWidth, actualHeight);
                Point tempNasalPoint = GetActualPointWithZoomXRay(originPoint2, actualWidth, actualHeight);

                line.X1 = tempSellaPoint.X;
                line.Y1 = tempSellaPoint.Y;
                line.X2 = tempNasalPoint.X;
                line.Y2 = tempNasalPoint.Y;

                Point resultPoint = new Point((tempSellaPoint.X + tempNasalPoint.X) / 2, (tempSellaPoint.Y + tempNasalPoint.Y) / 2);
                // The length is measured in displayed units, which depend on the current zoom of
                // the image.
                double lengthWithTwoPoints = GeometryUtility.GetLengthWithTwoPoints(tempSellaPoint, tempNasalPoint);
                // Converts displayed units to real units by assuming the displayed width spans
                // XRayWidthLength. Example: with a displayed width of 400 and a segment of 100,
                // the result is 200 / 400 × 100 = 50, shown as "50.00mm". The result does not
                // change when the image is resized, because both the width and the length scale
                // together.
                double tempValue = XRayWidthLength / actualWidth * lengthWithTwoPoints;
                Border border = GenerateTextBlockWithSpecifiedPoint(resultPoint, tempValue, @"mm");
                                                                                   
                grdContainer.Children.Add(line);
                grdContainer.Children.Add(border);

                // As with the custom angle, the flag makes the next press on the list clear this
                // line and its label before a new distance is started.
                isDrawingCompleted = true;
            }
        }
        #endregion
    }
}
