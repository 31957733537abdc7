/*
 * A WPF user control that exposes a bindable VM view model and, whenever it resizes, fits its
 * right scroll viewer beside the left border within the main window's width.
 */
using System.Windows;
using System.Windows.Controls;
using cyleLio.Common;
using cyleLio.ViewModel;

namespace cyleLio.View
{
    /// <summary>
    /// Interaction logic for InsertMeasure.xaml
    /// </summary>
    public partial class InsertMeasure : UserControl
    {
        /// <summary>
        /// Registered so VM can be bound from XAML; it defaults to null until a binding supplies
        /// it.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(DentureViewerViewModel), typeof(InsertMeasure), new PropertyMetadata(null));
        public DentureViewerViewModel VM
        {
            get { return (DentureViewerViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public InsertMeasure()
        {
            InitializeComponent();
        }

        private void grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ss = dg.ItemsSource;
            var list = VM.InsertMeasureViewModel.InsertContrastMeasure.MeasureResultList;
        }

        private void _this_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double main_window_width = Helper.GetMainWindow().ActualWidth;
            // A 1200-wide main window with a 300-wide left border gives the scroll viewer 900.
            main_right_sv.Width = main_window_width - main_left_border.ActualWidth;
        }
    }
}
