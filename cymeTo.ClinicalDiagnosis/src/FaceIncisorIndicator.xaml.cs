/*
 * Hosts a shared viewport layout element inside this control while the control is visible, and
 * hands it back to its earlier Border when the control is hidden. On becoming visible, the layout
 * is detached from its current Border parent and placed in borderViewportLayout, and that parent
 * is remembered in _vplParent; on becoming hidden the move is reversed. A left mouse press pushes
 * the control behind its siblings by lowering its ZIndex, and the release restores the saved
 * value.
 */
namespace cymeTo.ClinicalDiagnosis
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// FaceIncisorIndicator.xaml 的交互逻辑
    /// </summary>
    public partial class FaceIncisorIndicator : UserControl
    {
        public BitmapImage ImageUrl
        {
            get
            {
                return (BitmapImage)this.GetValue(ImageUrlProperty);
            }

            set
            {
                this.SetValue(ImageUrlProperty, value);
            }
        }

        public double LineMargin
        {
            get
            {
                return (double)this.GetValue(LineMarginProperty);
            }

            set
            {
                this.SetValue(LineMarginProperty, value);
            }
        }

        public static readonly DependencyProperty ImageUrlProperty =
            DependencyProperty.Register("ImageUrl", typeof(BitmapImage), typeof(FaceIncisorIndicator));

        public static readonly DependencyProperty LineMarginProperty =
            DependencyProperty.Register("LineMargin", typeof(double), typeof(IncisorCenterLine), new PropertyMetadata(10.0));

        public cyleLio.Core.Model.DrawTriggerViewportLayout ViewportLayout
        {
            get
            {
                return (cyleLio.Core.Model.DrawTriggerViewportLayout)this.GetValue(ViewportLayoutProperty);
            }

            set
            {
                this.SetValue(ViewportLayoutProperty, value);
            }
        }

        public static readonly DependencyProperty ViewportLayoutProperty =
    DependencyProperty.Register("ViewportLayout", typeof(cyleLio.Core.Model.DrawTriggerViewportLayout), typeof(FaceIncisorIndicator));

        /// <summary>
        /// Holds the ZIndex saved on mouse press and restored on release; it stays 0 if a release
        /// arrives without a press before it.
        /// </summary>
        private int panelIndex;
        /// <summary>
        /// The Border that held ViewportLayout before this control took it; it is set when the
        /// control is shown and cleared once the layout is returned.
        /// </summary>
        private Border _vplParent;

        public FaceIncisorIndicator()
        {
            InitializeComponent();
        }

        private void _this_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //当左键按下的时候，ZIndex设置为-3,以免挡住其它控件
            panelIndex = Panel.GetZIndex(this);
            Panel.SetZIndex(this, -3);
        }

        private void _this_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Panel.SetZIndex(this, panelIndex);
        }

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool wasVisible = ((bool)e.OldValue);

            bool isVisible = ((bool)e.NewValue);

            // Relies on ViewportLayout already being the child of a Border at the moment the
            // control becomes visible.
            if (!wasVisible && isVisible)
            {
                Border vrLayoutParent = ViewportLayout.Parent as Border;

                // A WPF element can have only one parent, so the layout must be removed from the
                // old Border before it is assigned as Child here.
                vrLayoutParent.Child = null;

                this.borderViewportLayout.Child = this.ViewportLayout;

                _vplParent = vrLayoutParent;
            }
            if (wasVisible && !isVisible)
            {
                // The layout is detached from the hosting Border first and then given back to the
                // remembered parent; if it has no Border parent, there is nothing to return and
                // the handler exits.
                Border iBorder = ViewportLayout.Parent as Border;

                if (object.ReferenceEquals(iBorder, null))
                {
                    return;
                }

                iBorder.Child = null;

                _vplParent.Child = this.ViewportLayout;

                _vplParent = null;
            }
        }
    }
}
