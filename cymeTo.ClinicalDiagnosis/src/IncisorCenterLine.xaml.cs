/*
 * Draws two light-green guide lines over its content: a vertical line from VerticalPoint down to
 * the bottom edge, and a horizontal line from HorizontalPoint across to the right. Changing either
 * point property calls InvalidateVisual, which makes WPF run OnRender again with the new
 * coordinates.
 */
namespace cymeTo.ClinicalDiagnosis
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// IncisorCenterLine.xaml 的交互逻辑
    /// </summary>
    public partial class IncisorCenterLine : UserControl
    {
        public Point HorizontalPoint
        {
            get
            {
                return (Point)this.GetValue(HorizontalPointProperty);
            }

            set
            {
                this.SetValue(HorizontalPointProperty, value);
            }
        }

        public static readonly DependencyProperty HorizontalPointProperty =
            DependencyProperty.Register("HorizontalPoint", typeof(Point), typeof(IncisorCenterLine), new PropertyMetadata(OnHorizontalPointChanged));

        private static void OnHorizontalPointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var d = obj as IncisorCenterLine;

            // Without this redraw request, the line would stay at its old position until some
            // other change caused a render.
            d.InvalidateVisual();
        }

        public Point VerticalPoint
        {
            get
            {
                return (Point)this.GetValue(VerticalPointProperty);
            }

            set
            {
                this.SetValue(VerticalPointProperty, value);
            }
        }

        public static readonly DependencyProperty VerticalPointProperty =
            DependencyProperty.Register("VerticalPoint", typeof(Point), typeof(IncisorCenterLine), new PropertyMetadata(OnVerticalPointChanged));

        private static void OnVerticalPointChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var d = obj as IncisorCenterLine;

            d.InvalidateVisual();
        }

        public double OperatableHeight
        {
            get
            {
                return (double)this.GetValue(OperatableHeightProperty);
            }

            set
            {
                this.SetValue(OperatableHeightProperty, value);
            }
        }

        public static readonly DependencyProperty OperatableHeightProperty =
            DependencyProperty.Register("OperatableHeight", typeof(double), typeof(IncisorCenterLine), new PropertyMetadata(10.0));

        public IncisorCenterLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The vertical line keeps VerticalPoint.X and ends at ActualHeight, so it reaches the
        /// bottom edge whatever VerticalPoint.Y is. The horizontal line keeps HorizontalPoint.Y and
        /// ends at Margin.Left * 1.3 + ActualWidth; for example, Margin.Left 20 and ActualWidth 300
        /// give an end X of 326, past the right edge.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // One 2-unit light-green pen is created on each render and shared by both lines.
            Pen pen = new Pen(Brushes.LightGreen, 2);

            //绘制竖线
            drawingContext.DrawLine(
                pen,
                VerticalPoint,
                new Point(VerticalPoint.X, this.ActualHeight));

            //绘制横线
            drawingContext.DrawLine(
                pen,
                HorizontalPoint,
                new Point(this.Margin.Left * 1.3 + this.ActualWidth, HorizontalPoint.Y));

            base.OnRender(drawingContext);
        }
    }
}
