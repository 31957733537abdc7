/*
 * Code-behind for a label control that shows a StandardMPoint with a tip on its left or right
 * side. A change to IsSelected recolours both text borders: orange when selected, dark grey
 * otherwise. RefreshPosition stores the measure type and shifts four of the types 50 units to the
 * left. It then calls RefreshVisible, which puts the tip on the left for those same four types and
 * on the right for all others.
 */
using cymeTo.SkullMeasurements.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// PointTipControl.xaml 的交互逻辑
    /// </summary>
    public partial class PointTipControl : UserControl
    {
        public StandardMPoint Point
        {
            get { return (StandardMPoint)GetValue(PointProperty); }
            set { SetValue(PointProperty, value); }
        }

        public static readonly DependencyProperty PointProperty =
            DependencyProperty.Register("Point", typeof(StandardMPoint), typeof(PointTipControl));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(PointTipControl), new PropertyMetadata(false, OnSelectedChanged));


        /// <summary>
        /// Only RefreshPosition assigns this field. RefreshVisible takes the type as a parameter
        /// and leaves the field unchanged.
        /// </summary>
        public MeasureType PointType;
        /// <summary>
        /// The callback runs only when the value changes. Until IsSelected first changes away from
        /// its default of false, the borders keep their starting background.
        /// </summary>
        private static void OnSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            PointTipControl ptc = (PointTipControl)obj;
            if ((bool)args.NewValue)
            {
                ptc.borderTxt1.Background = Brushes.Orange;
                ptc.borderTxt2.Background = Brushes.Orange;
            }
            else
            {
                // The colour is opaque RGB 51,51,51, and a new brush is created on every deselect.
                ptc.borderTxt1.Background = new SolidColorBrush(Color.FromArgb(0xFF, 51, 51, 51));
                ptc.borderTxt2.Background = new SolidColorBrush(Color.FromArgb(0xFF, 51, 51, 51));
            }
        }

        public Visibility LeftTipVisible
        {
            get { return (Visibility)GetValue(LeftTipVisibleProperty); }
            set { SetValue(LeftTipVisibleProperty, value); }
        }

        /// <summary>
        /// The defaults, left collapsed and right visible, match the default branch of
        /// RefreshVisible when visible is true.
        /// </summary>
        public static readonly DependencyProperty LeftTipVisibleProperty =
            DependencyProperty.Register("LeftTipVisible", typeof(Visibility), typeof(PointTipControl), new PropertyMetadata(Visibility.Collapsed));

        public Visibility RightTipVisible
        {
            get { return (Visibility)GetValue(RightTipVisibleProperty); }
            set { SetValue(RightTipVisibleProperty, value); }
        }

        public static readonly DependencyProperty RightTipVisibleProperty =
            DependencyProperty.Register("RightTipVisible", typeof(Visibility), typeof(PointTipControl), new PropertyMetadata(Visibility.Visible));

        public PointTipControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new StandardMPoint is built from the title and brush.
        /// </summary>
        public PointTipControl(string title, Brush brush)
        {
            InitializeComponent();
            this.Point = new StandardMPoint() { Name = title, Color = brush };
        }

        public void RefreshPosition(MeasureType type, bool visible)
        {
            PointType = type;
            switch (type)
            {
                case MeasureType.UpperRoot:
                case MeasureType.LowerIncisor:
                case MeasureType.LowerRoot:
                case MeasureType.UpperCusp:
                    // The shift is relative to the current Margin, so each call moves the control
                    // another 50 units left. For example, a Left of 200 becomes 150 and then 100
                    // after two calls. The right and bottom margins are reset to 0.
                    this.Margin = new Thickness(this.Margin.Left - 50, this.Margin.Top, 0, 0);
                    break;
                default:
                    break;

            }

            RefreshVisible(type, visible);
        }


        public void RefreshVisible(MeasureType type, bool visible)
        {
            switch (type)
            {
                case MeasureType.UpperRoot:
                case MeasureType.LowerIncisor:
                case MeasureType.LowerRoot:
                case MeasureType.UpperCusp:
                    // When visible is false, Hidden hides the tip but keeps its layout space. The
                    // unused side is always Collapsed, which frees its space.
                    LeftTipVisible = visible ? Visibility.Visible : Visibility.Hidden;
                    RightTipVisible = Visibility.Collapsed;
                    break;
                default:
                    LeftTipVisible = Visibility.Collapsed;
                    RightTipVisible = visible ? Visibility.Visible : Visibility.Hidden;
                    break;
            }
        }
    }
}
