/*
 * Holds an upper and a lower BitmapImage for the view as dependency properties, so each can be set
 * or data-bound from outside; the CLR properties only read and write those registered values.
 */
namespace cymeTo.ClinicalDiagnosis
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// DentalCheckView.xaml 的交互逻辑
    /// </summary>
    public partial class DentalCheckView : UserControl
    {
        public BitmapImage UpperBitmapImage
        {
            get
            {
                return (BitmapImage)this.GetValue(UpperBitmapImageProperty);
            }

            set
            {
                this.SetValue(UpperBitmapImageProperty, value);
            }
        }

        public BitmapImage LowerBitmapImage
        {
            get
            {
                return (BitmapImage)this.GetValue(LowerBitmapImageProperty);
            }

            set
            {
                this.SetValue(LowerBitmapImageProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so the value starts as null and no change callback runs
        /// when it is set.
        /// </summary>
        public static readonly DependencyProperty UpperBitmapImageProperty =
            DependencyProperty.Register("UpperBitmapImage", typeof(BitmapImage), typeof(DentalCheckView));

        public static readonly DependencyProperty LowerBitmapImageProperty =
            DependencyProperty.Register("LowerBitmapImage", typeof(BitmapImage), typeof(DentalCheckView));

        public DentalCheckView()
        {
            // InitializeComponent loads the paired XAML and must run before any named element of
            // the view is used.
            InitializeComponent();
        }
    }
}
