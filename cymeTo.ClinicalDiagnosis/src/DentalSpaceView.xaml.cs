using System;
using System.Windows;
using System.Windows.Controls;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// DentalSpaceView.xaml 的交互逻辑
    /// </summary>
    public partial class DentalSpaceView : UserControl
    {
        public static readonly DependencyProperty VMProperty =
           DependencyProperty.Register("VM", typeof(ClinicalDiagnosisViewModel), typeof(DentalSpaceView));

        public ClinicalDiagnosisViewModel VM
        {
            get { return (ClinicalDiagnosisViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public DentalSpaceView()
        {
            InitializeComponent();
            this.Loaded += DentalSpaceView_Loaded;
        }

        /// <summary>
        /// Subscribes on every Loaded, so a view loaded twice handles each mode change twice; VM
        /// must be set before the view loads.
        /// </summary>
        private void DentalSpaceView_Loaded(object sender, RoutedEventArgs e)
        {
            VM.DentalShowingModeChanged += VM_DentalShowingModeChanged;
        }

        /// <summary>
        /// Site numbers up to 15 (upper arch) show only in upper mode and higher numbers only in other
        /// modes; for example, 12 is visible for the upper arch and 18 is not.
        /// </summary>
        private void VM_DentalShowingModeChanged(object sender, ClinicalDiagnosisViewModel.DentalShowingModeChangedEventArgs args)
        {
            bool visible = args.NewMode == cyleLio.Core.DentalShowingMode.DentalShowingUpper;
            foreach (var item in VM.IPRSiteInfos)
            {
                item.Visible = (Convert.ToInt32(item.Number) <= 15) == visible;
            }
        }
    }
}
