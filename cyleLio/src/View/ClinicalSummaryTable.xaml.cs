/*
 * Shows a patient's clinical data in a sectioned table with facial, mouth-inside, other and X-ray
 * sections, each led by a toggle button. To select an entry in a list section, set CurrentItem to
 * the section first, then set SelectedItemIndex. As the scroll viewer moves, each section's button
 * follows its section's border but stops at a fixed floor. The X-ray section builds its
 * measurement-result control on first check, and an upload command posts the bound ClinicalDatas
 * as JSON with the patient id, reporting the outcome in a message box.
 */
using cyleLio.Common;
using cyleLio.Properties;
using cymeTo.ClinicalDiagnosis;
using cymeTo.ClinicalDiagnosis.Model;
using cymeTo.Core.Model;
using cymeTo.Resources;
using cymeTo.SkullMeasurements;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace cyleLio.View
{
    /// <summary>
    /// ClinicalSummaryTable.xaml 的交互逻辑
    /// </summary>
    public partial class ClinicalSummaryTable : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising with no subscribers is a no-op because of the null check.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Plain dependency property with no change callback; upload and culture refresh read
        /// whatever object is bound here at the time.
        /// </summary>
        public static readonly DependencyProperty ClinicalDatasProperty =
            DependencyProperty.Register("ClinicalDatas", typeof(ClinicalDatas), typeof(ClinicalSummaryTable));

        public ClinicalDatas ClinicalDatas
        {
            get { return (ClinicalDatas)GetValue(ClinicalDatasProperty); }
            set { SetValue(ClinicalDatasProperty, value); }
        }

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(ClinicalItems), typeof(ClinicalSummaryTable),
            new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChanged)));

        public ClinicalItems CurrentItem
        {
            get { return (ClinicalItems)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        private static void OnCurrentItemChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The int default is 0, and WPF skips the callback when the same value is set again, so
        /// reselecting the same index after a user click does nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedItemIndexProperty =
            DependencyProperty.Register("SelectedItemIndex", typeof(int), typeof(ClinicalSummaryTable),
            new PropertyMetadata(new PropertyChangedCallback(OnSelectedItemIndexChanged)));

        public int SelectedItemIndex
        {
            get { return (int)GetValue(SelectedItemIndexProperty); }
            set { SetValue(SelectedItemIndexProperty, value); }
        }

        private static void OnSelectedItemIndexChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback reads CurrentItem at this moment, so CurrentItem must already hold the
            // target section or the index lands in the wrong list or in none.
            var stack = (sender as ClinicalSummaryTable);
            var idx = (int)e.NewValue;
            // -1 returns before the UnselectAll calls, so existing selections stay as they are.
            if (idx == -1) return;

            ListBox lbx = null;
            // All three lists are cleared, so at most one entry stays selected across the sections
            // after the switch.
            stack.lbxFacialCheck.UnselectAll();
            stack.lbxMouthCheck.UnselectAll();
            stack.lbxOthers.UnselectAll();
            var currItem = stack.CurrentItem;
            // For any CurrentItem other than the three list sections, lbx stays null and
            // nothing is shown on a list.
            switch (currItem)
            {
                case ClinicalItems.FaceCheck:
                    lbx = stack.lbxFacialCheck;
                    stack.tbtnFacialCheck.IsChecked = true;
                    break;
                case ClinicalItems.MouthInsideCheck:
                    lbx = stack.lbxMouthCheck;
                    stack.tbtnMouthCheck.IsChecked = true;
                    break;
                case ClinicalItems.OthersCheck:
                    lbx = stack.lbxOthers;
                    stack.tbtnOthersCheck.IsChecked = true;
                    break;
            }

            if (lbx == null) return;
            stack.ShowOnList(lbx, idx);
        }

        /// <summary>
        /// Handler for the static culture event. It calls NotifyPropertyDatas on the current data
        /// and does nothing when no data is bound.
        /// </summary>
        private void OnCultureChanged(object sender, EventArgs e)
        {
            if (ClinicalDatas != null)
            {
                ClinicalDatas.NotifyPropertyDatas();
            }
        }

        /// <summary>
        /// Requires idx to be within lbx.Items and that entry to be a ListBoxItem. An out-of-range
        /// index throws, and any other item type makes the as-cast null and the next line throws.
        /// The list is scrolled before the entry is selected.
        /// </summary>
        private void ShowOnList(ListBox lbx, int idx)
        {
            lbx.ScrollIntoView(lbx.Items[idx]);
            (lbx.Items[idx] as ListBoxItem).IsSelected = true;
        }

        /// <summary>
        /// Plain dependency property with no change callback.
        /// </summary>
        public static readonly DependencyProperty PhotosProperty =
            DependencyProperty.Register("Photos",
            typeof(PatientPhoto), typeof(ClinicalSummaryTable));

        public PatientPhoto Photos
        {
            get { return (PatientPhoto)GetValue(PhotosProperty); }
            set { SetValue(PhotosProperty, value); }
        }

        public ClinicalSummaryTable()
        {
            try
            {
                InitializeComponent();
                // The handler is attached only after InitializeComponent has succeeded.
                LocalizableResourceCulture.CultureChanged += OnCultureChanged;
            }
            catch (Exception e)
            {
                // When a debugger is attached, it breaks here first. The exception is then
                // rethrown, so construction still fails for the caller.
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        private void TbtnXRayTable_Checked(object sender, RoutedEventArgs e)
        {
            // The result control is built only the first time the button is checked; later checks
            // find Child set and keep that same control and binding.
            if (borderMeasureResults.Child == null)
            {
                MeasureResultControl control = new MeasureResultControl();
                control.HorizontalAlignment = HorizontalAlignment.Stretch;
                control.Background = Brushes.Transparent; //Background遮罩
                control.TextColor = Properties.Resources.DiagnosticResultStyle;
                control.ItemForeground = new SolidColorBrush(Color.FromArgb(255, 16, 16, 16)); //更改相对应的Foreground
                // Picking a result switches the skull measurement to CheckResult, so the list gets the
                // editor's skull measurement view model (the one its skull measurement panel uses).
                control.SetBinding(MeasureResultControl.VMProperty, new System.Windows.Data.Binding("VM.SkullMeasurementVM")
                {
                    RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(DentureCompositeEditor), 1)
                });
                borderMeasureResults.Child = control; //添加Child UserControl
            }
        }

        private void UploadDatas_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Upload is enabled only when data is bound and HasNullData reports false; WPF
            // re-queries this as commands are re-evaluated.
            e.CanExecute = ClinicalDatas != null && !ClinicalDatas.HasNullData();
        }

        private void UploadDatas_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The single ClinicalDatas is wrapped in a one-element array, so the JSON sent is an
            // array such as [ {...} ].
            string data = JsonConvert.SerializeObject(new ClinicalDatas[] { ClinicalDatas });
            try
            {
                // The JSON is URL-encoded so it fits in a form-style value. The patient id is read
                // from Helper.PatientInfo at click time.
                string query = string.Format("data={0}&patientId={1}", WebUtility.UrlEncode(data), Helper.PatientInfo.id);
                WebClient client = new WebClient();
                client.Headers.Add("Accept-Type", "application/json");
                // UploadString sends a POST by default. The same query string goes both after "?"
                // in the address and as the body, and the reply is read as a Result whose code 0
                // means success.
                if (JsonConvert.DeserializeObject<Result>(client.UploadString(new Uri(string.Format("{0}?{1}", DAL.URL, query)), query)).code == 0)
                {
                    Helper.MessageBox(Rs.GetStringValue("NetSaveSuccess"), cyleLio.Common.MessageBoxButton.OK, cyleLio.Common.MessageBoxImage.Success);
                }
                else
                {
                    Helper.MessageBox(Rs.GetStringValue("NetSaveFailed"), cyleLio.Common.MessageBoxButton.OK, cyleLio.Common.MessageBoxImage.Error);
                }
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Each button's top margin follows its border's Y offset inside the scroll viewer minus
        /// 10, with a floor of -10, 38, 86 and 134 for the four buttons in order. The floors rise
        /// by 48 per button, so buttons whose sections have scrolled past stay pinned at these
        /// offsets in section order.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer src = sender as ScrollViewer;
            Point posFacialCheck = GetLocation(borderFacialCheck, src);
            Thickness newThickness1 = new Thickness(tbtnFacialCheck.Margin.Left,
                  posFacialCheck.Y - 10,
                  tbtnFacialCheck.Margin.Right,
                  tbtnFacialCheck.Margin.Bottom);
            // Example: if borderFacialCheck is at Y = -200 after scrolling, Top becomes -210 and
            // is raised to -10. At Y = 150 it stays 140.
            if (newThickness1.Top <= -10)
            {
                newThickness1.Top = -10.0;
            }
            tbtnFacialCheck.Margin = newThickness1;

            Point posMouthCheck = GetLocation(borderMouthCheck, src);
            Thickness newThickness2 = new Thickness(tbtnMouthCheck.Margin.Left,
                 posMouthCheck.Y - 10,
                 tbtnMouthCheck.Margin.Right,
                 tbtnMouthCheck.Margin.Bottom);
            // Example: with borderMouthCheck at Y = 20, Top would be 10 and is raised to 38; at Y
            // = 300 it is 290.
            if (newThickness2.Top <= 38)
            {
                newThickness2.Top = 38.0;
            }
            tbtnMouthCheck.Margin = newThickness2;

            Point posOtherCheck = GetLocation(borderOtherCheck, src);
            Thickness newThickness3 = new Thickness(tbtnOthersCheck.Margin.Left,
                 posOtherCheck.Y - 10,
                 tbtnOthersCheck.Margin.Right,
                 tbtnOthersCheck.Margin.Bottom);
            if (newThickness3.Top <= 86)
            {
                newThickness3.Top = 86.0;
            }
            tbtnOthersCheck.Margin = newThickness3;

            Point posXRayTable = GetLocation(borderXRayTable, src);
            Thickness newThickness4 = new Thickness(tbtnXRayTable.Margin.Left,
                 posXRayTable.Y - 10,
                 tbtnXRayTable.Margin.Right,
                 tbtnXRayTable.Margin.Bottom);
            if (newThickness4.Top <= 134)
            {
                newThickness4.Top = 134.0;
            }
            tbtnXRayTable.Margin = newThickness4;
        }

        /// <summary>
        /// Maps the origin of targetVisual into anotherTarget's coordinates, giving targetVisual's
        /// top-left relative to anotherTarget. Y goes negative once the element is scrolled above
        /// the viewer's top.
        /// </summary>
        private Point GetLocation(Visual targetVisual, Visual anotherTarget)
        {
            GeneralTransform gt = targetVisual.TransformToVisual(anotherTarget);
            Point gs = gt.Transform(new Point(0, 0));
            return gs;
        }
    }
}
