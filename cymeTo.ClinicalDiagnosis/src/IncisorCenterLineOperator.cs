/*
 * User control that lets two line handles be dragged: the vertical handle moves only along X by
 * changing VerLineStartPoint, and the horizontal handle moves only along Y by changing
 * HoriLineStartPoint. A left-button press sets a per-handle dragging flag, records the pointer
 * position and captures the mouse. Each move then adds the distance travelled since the last
 * recorded point. Releasing the button clears the flag and releases the capture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace cymeTo .ClinicalDiagnosis  
{
    /// <summary>
    /// IncisorCenterLineOperator.xaml 的交互逻辑
    /// </summary>
    public partial class IncisorCenterLineOperator : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the start point is (0,0) until it is set.
        /// </summary>
        public static readonly DependencyProperty HoriLineStartPointProperty =
            DependencyProperty.Register("HoriLineStartPoint", typeof(Point), typeof(IncisorCenterLineOperator));
        public Point HoriLineStartPoint
        {
            get { return (Point)GetValue(HoriLineStartPointProperty); }
            set { SetValue(HoriLineStartPointProperty, value); }
        }

        public static readonly DependencyProperty VerLineStartPointProperty =
            DependencyProperty.Register("VerLineStartPoint", typeof(Point), typeof(IncisorCenterLineOperator));
        public Point VerLineStartPoint
        {
            get { return (Point)GetValue(VerLineStartPointProperty); }
            set { SetValue(VerLineStartPointProperty, value); }
        }

        /// <summary>
        /// Falls back to 10.0 when no value is assigned.
        /// </summary>
        public static readonly DependencyProperty LineMarginProperty =
            DependencyProperty.Register("LineMargin", typeof(double), typeof(IncisorCenterLineOperator), new PropertyMetadata(10.0));
        public double LineMargin
        {
            get { return (double)GetValue(LineMarginProperty); }
            set { SetValue(LineMarginProperty, value); }
        }

        public IncisorCenterLineOperator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only between a left-button press and release on the vertical handle; moves outside
        /// that window are ignored.
        /// </summary>
        bool _isVertialDragging;
        Point _verticalPoint;
        private void verticalLineOperator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._isVertialDragging = true;
            // The position is taken relative to this control, not the handle, so moving the handle
            // does not shift the frame the deltas are measured in.
            this._verticalPoint = e.GetPosition(this);

            (sender as UIElement).CaptureMouse();
        }

        private void verticalLineOperator_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this._isVertialDragging)
            {
                return;
            }

            Point currentPoint = e.GetPosition(this);
            // If the last point had X 100 and the pointer is now at 112, the delta is 12 and the
            // line's X grows by 12 while its Y stays the same.
            double x = currentPoint.X - this._verticalPoint.X;

            this.VerLineStartPoint = new Point(this.VerLineStartPoint.X + x, this.VerLineStartPoint.Y);
            // Storing the new point keeps each delta incremental; without it every move would
            // re-add the whole distance since the press.
            this._verticalPoint = currentPoint;
        }

        private void verticalLineOperator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The capture is released next so other elements receive mouse input again.
            this._isVertialDragging = false;

            (sender as UIElement).ReleaseMouseCapture();
        }

        bool _isHorizontalDragging;
        Point _horizontalPoint;
        private void horizontalLineOperator_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._isHorizontalDragging = true;
            this._horizontalPoint = e.GetPosition(this);

            (sender as UIElement).CaptureMouse();
        }

        private void horizontalLineOperator_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this._isHorizontalDragging)
            {
                return;
            }

            Point currentPoint = e.GetPosition(this);
            // Only the vertical offset is applied; going from Y 50 to 45 moves the line up by 5.
            double y = currentPoint.Y - this._horizontalPoint.Y;

            this.HoriLineStartPoint = new Point(this.HoriLineStartPoint.X, this.HoriLineStartPoint.Y + y);
            this._horizontalPoint = currentPoint;
        }

        private void horizontalLineOperator_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this._isHorizontalDragging = false;

            (sender as UIElement).ReleaseMouseCapture();
        }
    }
}
