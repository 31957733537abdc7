/*
 * Displays either a frontal face image or a skull X-ray, chosen by ClinicalType, beneath a ruler
 * element the user can drag and resize with the mouse. Pressing the left button on the Border
 * sender sets _isDragging, records the pointer position and captures the mouse. Each move then
 * shifts ruler.Margin by the pointer's offset since the previous event, and releasing the button
 * clears the flag and the capture. The mouse wheel grows or shrinks ruler in steps of _zoomSpeed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// FaceStandardLineView.xaml 的交互逻辑 
    /// </summary>
    public partial class FaceStandardLineView : UserControl
    {
        private bool _isDragging;

        public ClinicalTypes ClinicalType
        {
            get { return (ClinicalTypes)GetValue(ClinicalTypeProperty); }
            set { SetValue(ClinicalTypeProperty, value); }
        }
        /// <summary>
        /// Only a change of ClinicalType updates img. FaceBitmapSource and SkullXRayImage have no
        /// change callback, so an image set after the type is not shown until ClinicalType changes
        /// again.
        /// </summary>
        public static readonly DependencyProperty ClinicalTypeProperty =
      DependencyProperty.Register("ClinicalType", typeof(ClinicalTypes), typeof(FaceStandardLineView),
          new PropertyMetadata(new PropertyChangedCallback(OnClinicalTypeChanged)));

        private static void OnClinicalTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FaceStandardLineView line = (FaceStandardLineView)obj;
            var clinicalType = (ClinicalTypes)args.NewValue;
            if (clinicalType == ClinicalTypes.Face_AnterView)
            {
                line.img.Source = line.FaceBitmapSource;
            }
            else if (clinicalType == ClinicalTypes.Face_SideView)
            {
                line.img.Source = line.SkullXRayImage;
            }
            else
            {
                // Any type other than the two face views leaves the image empty.
                line.img.Source = null;
            }
        }

        public BitmapImage FaceBitmapSource
        {
            get { return (BitmapImage)GetValue(FaceBitmapSourceProperty); }
            set { SetValue(FaceBitmapSourceProperty, value); }
        }
        public static readonly DependencyProperty FaceBitmapSourceProperty =
            DependencyProperty.Register("FaceBitmapSource", typeof(BitmapImage), typeof(FaceStandardLineView));

        public BitmapImage SkullXRayImage
        {
            get { return (BitmapImage)GetValue(SkullXRayImageProperty); }
            set { SetValue(SkullXRayImageProperty, value); }
        }
        public static readonly DependencyProperty SkullXRayImageProperty =
            DependencyProperty.Register("SkullXRayImage", typeof(BitmapImage), typeof(FaceStandardLineView));

        /// <summary>
        /// This is a plain CLR property, not a dependency property, so bindings are not notified
        /// when it changes.
        /// </summary>
        public string Remarks
        {
            get { return remarkes; }
            set { remarkes = value; }
        }
        private string remarkes = "常见面型：均面型、短面型、长面型";

        /// <summary>
        /// Last pointer position relative to this control, replaced on each move so offsets are
        /// incremental: pressing at (100,50) and moving to (104,47) shifts the ruler's left margin
        /// by +4 and its top margin by -3.
        /// </summary>
        Point _point = new Point(0, 0);

        /// <summary>
        /// Amount added to or removed from both the ruler's width and height on each wheel event.
        /// </summary>
        int _zoomSpeed = 5;
        public FaceStandardLineView()
        {
            InitializeComponent();
            this.Loaded += FaceStandardLineView_Loaded;
        }

        private void FaceStandardLineView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void GrdGtandardLine_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RenderedTextRemarks();
        }
        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = true;
            _point = e.GetPosition(this);
            (sender as Border).CaptureMouse();
        }

        private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging) { return; }

            var currentPostion = e.GetPosition(this);
            var offX = currentPostion.X - _point.X;
            var offY = currentPostion.Y - _point.Y;

            var margin = ruler.Margin;

            margin.Left += offX;

            margin.Top += offY;

            ruler.Margin = margin;

            _point = currentPostion;
        }

        private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            (sender as Border).ReleaseMouseCapture();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ruler.Width += _zoomSpeed;
                ruler.Height += _zoomSpeed;
            }
            else
            {
                // Shrinking stops when either side is below one step, so sizes never go negative:
                // a width of 4 stays 4, while a width of 5 can reach 0.
                if (ruler.Width < _zoomSpeed || ruler.Height < _zoomSpeed)
                {
                    return;
                }
                ruler.Width -= _zoomSpeed;
                ruler.Height -= _zoomSpeed;
            }
        }

        private void RenderedTextRemarks()
        {
           
        }

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

    }
}
