/*
 * A WPF user control that shows clinical check items in three list boxes (facial, mouth, others),
 * each with a toggle button acting as its section header, and is driven through dependency
 * properties. Setting SelectedItemIndex clears every list, then uses CurrentItem to pick one list,
 * check its toggle button, scroll to the item and select it, so CurrentItem must be set first. A
 * routed save command posts the ClinicalDatas JSON to the server and is enabled only while that
 * data is complete. Scrolling moves each toggle button to follow its section's border, with a
 * fixed floor per button so they stack at the top.
 */
using cyleLio.Common;
using cyleLio.Properties;
using cyleLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using cymeTo.ClinicalDiagnosis;
using cymeTo.ClinicalDiagnosis.Model;
using static cyleLio.ViewModel.DentureViewerViewModel;
using System.Windows.Media.Effects;
namespace cyleLio.View
{
    /// <summary>
    /// 插入临床表格
    /// </summary>
    public partial class InsertClinicalSummaryTable : UserControl,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region 属性
        /// <summary>
        /// Source of the JSON sent by SaveToServer and of the completeness check in CanSave.
        /// </summary>
        public static readonly DependencyProperty ClinicalDatasProperty =
            DependencyProperty.Register(nameof(ClinicalDatas), typeof(ClinicalDatas), typeof(InsertClinicalSummaryTable));
        public ClinicalDatas ClinicalDatas
        {
            get { return (ClinicalDatas)this.GetValue(ClinicalDatasProperty); }
            set { this.SetValue(ClinicalDatasProperty, value); }
        }

        /// <summary>
        /// Chooses which of the three lists SelectedItemIndex refers to; its callback is empty, so
        /// changing CurrentItem alone changes no selection.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(ClinicalItems), typeof(InsertClinicalSummaryTable), new PropertyMetadata(new PropertyChangedCallback(OnCurrentItemChangedCallBack)));
        public ClinicalItems CurrentItem
        {
            get { return (ClinicalItems)this.GetValue(CurrentItemProperty); }
            set { this.SetValue(CurrentItemProperty, value); }
        }
        private static void OnCurrentItemChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// The callback runs only when the value actually changes, so assigning the same index
        /// twice does not select or scroll again.
        /// </summary>
        public static readonly DependencyProperty SelectedItemIndexProperty =
            DependencyProperty.Register(nameof(SelectedItemIndex), typeof(int), typeof(InsertClinicalSummaryTable), new PropertyMetadata(new PropertyChangedCallback(OnSelectedItemIndexChangedCallBack)));
        public int SelectedItemIndex
        {
            get { return (int)this.GetValue(SelectedItemIndexProperty); }
            set { this.SetValue(SelectedItemIndexProperty, value); }
        }
        private static void OnSelectedItemIndexChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InsertClinicalSummaryTable o = d as InsertClinicalSummaryTable;
            int index = (int)e.NewValue;
            // -1 means no selection; returning here leaves the existing selections in all lists as
            // they are.
            if (index == -1)
            {
                return;
            }
            ListBox listBox = null;
            // All three lists are cleared first so that at most one item stays selected across the
            // sections.
            o.lbxFacialCheck.UnselectAll();
            o.lbxMouthCheck.UnselectAll();
            o.lbxOthers.UnselectAll();
            // Besides choosing the list, each case checks the matching toggle button so the header
            // reflects the section being shown.
            switch (o.CurrentItem)
            {
                case ClinicalItems.FaceCheck:
                    listBox = o.lbxFacialCheck;
                    o.tbtnFacialCheck.IsChecked = true;
                    break;
                case ClinicalItems.MouthInsideCheck:
                    listBox = o.lbxMouthCheck;
                    o.tbtnMouthCheck.IsChecked = true;
                    break;
                case ClinicalItems.OthersCheck:
                    listBox = o.lbxOthers;
                    o.tbtnOthersCheck.IsChecked = true;
                    break;
            }

            o.ScrollIntoView(listBox, index);
        }
        /// <summary>
        /// Index must lie within listBox.Items; the cast expects the list's items to be ListBoxItem
        /// elements themselves. For example, index 2 scrolls the third item into view and marks it
        /// selected.
        /// </summary>
        private void ScrollIntoView(ListBox listBox, int index)
        {
            listBox.ScrollIntoView(listBox.Items[index]);
            (listBox.Items[index] as ListBoxItem).IsSelected = true;
        }
        #region 图片
        public static readonly DependencyProperty PhotosProperty =
            DependencyProperty.Register(nameof(Photos), typeof(PatientPhoto), typeof(InsertClinicalSummaryTable));
        public PatientPhoto Photos
        {
            get { return (PatientPhoto)this.GetValue(PhotosProperty); }
            set { this.SetValue(PhotosProperty, value); }
        }
        #endregion
        /// <summary>
        /// View model that owns this panel; btnClose_Click calls it, so it must be set before the
        /// close button is used.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register(nameof(VM), typeof(DentureViewerViewModel), typeof(InsertClinicalSummaryTable), new PropertyMetadata(null));
        public DentureViewerViewModel VM
        {
            get { return (DentureViewerViewModel)this.GetValue(VMProperty); }
            set { this.SetValue(VMProperty, value); }
        }
        #endregion
        #region 构造函数
        public InsertClinicalSummaryTable()
        {
            // When a debugger is attached, a failure while loading the XAML stops at this point
            // before the exception is rethrown to the caller.
            try { InitializeComponent(); }
            catch (Exception ex) { if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break(); throw ex; }
        }
        #endregion
        #region 事件
        #region 保存
        /// <summary>
        /// Executed handler of the save command: serializes ClinicalDatas, posts it, and reads a
        /// Result whose code 0 means success.
        /// </summary>
        private void SaveToServer(object sender, ExecutedRoutedEventArgs e)
        {
            var jsonData = ClinicalDatas.GenerateJsonData();
            try
            {
                // The "assurl" resource is a format string with the JSON data as {0} and the
                // patient id as {1}. The JSON is escaped only in the URL; the JSON body keeps it as is.
                string url = string.Format(Rs.GetStringValue("assurl"), Uri.EscapeDataString(jsonData), Helper.PatientInfo.id);
                var webClient = new System.Net.WebClient();
                webClient.Headers.Add("content-type", "application/json;charset=utf-8");
                // The request goes to DAL.URL followed by the formatted relative address, and the
                // response text is parsed as a Result.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<cymeTo.Core.Model.Result>(webClient.UploadString(new Uri(DAL.URL + url), string.Format(Rs.GetStringValue("assurl"), jsonData, Helper.PatientInfo.id)));
                if (result.code == 0)
                {
                    Helper.MessageBox(Rs.GetStringValue("Save_Success"), Common.MessageBoxButton.OK, Common.MessageBoxImage.Success);
                }
                else
                {
                    Helper.MessageBox(Rs.GetStringValue("Save_Error"), Common.MessageBoxButton.OK, Common.MessageBoxImage.Error);
                }
            }
            catch (System.Net.WebException ex2)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Common.Helper.WebExceptionHandle(ex2);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }
        /// <summary>
        /// CanExecute handler: saving stays disabled while there is no data or HasNullData reports
        /// a missing value.
        /// </summary>
        private void CanSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ClinicalDatas != null && (!ClinicalDatas.HasNullData()));
        }
        #endregion
        #region 关闭
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.VM.CloseInsertClinicalContrast();
        }
        #endregion
        #region ScrollViewer滚动事件
        /// <summary>
        /// Each toggle button's top margin is set to 10 above its section border's current position
        /// inside the scroll viewer, so the headers move with the content.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            var pointFacial = GetPositionRelativeToScrollViewer(borderFacialCheck, scrollViewer);
            var pointMouth = GetPositionRelativeToScrollViewer(borderMouthCheck, scrollViewer);
            var pointOthers = GetPositionRelativeToScrollViewer(borderOtherCheck, scrollViewer);
            {
                // Example: a facial border at Y=120 gives Top 110; after scrolling it to Y=-50 the
                // value -60 is clamped to -10.
                Thickness margin = new Thickness(tbtnFacialCheck.Margin.Left, pointFacial.Y - 10, tbtnFacialCheck.Margin.Right, tbtnFacialCheck.Margin.Bottom);
                if (margin.Top <= -10)
                {
                    margin.Top = -10;
                }
                tbtnFacialCheck.Margin = margin;
            }
            {
                Thickness margin = new Thickness(tbtnMouthCheck.Margin.Left, pointMouth.Y - 10, tbtnMouthCheck.Margin.Right, tbtnMouthCheck.Margin.Bottom);
                // The floors -10, 38 and 86 are 48 apart, so buttons scrolled past stay stacked in
                // order at the top. Example: a mouth border at Y=30 gives 20, which is raised to
                // 38.
                if (margin.Top <= 38)
                {
                    margin.Top = 38;
                }
                tbtnMouthCheck.Margin = margin;
            }
            {
                Thickness margin = new Thickness(tbtnOthersCheck.Margin.Left, pointOthers.Y - 10, tbtnOthersCheck.Margin.Right, tbtnOthersCheck.Margin.Bottom);
                if (margin.Top <= 86)
                {
                    margin.Top = 86;
                }
                tbtnOthersCheck.Margin = margin;
            }
        }
        #endregion
        #endregion
        #region 方法
        /// <summary>
        /// Maps elem's top-left corner (0,0) into container coordinates; Y is negative once elem
        /// has scrolled above the container's top. Both visuals must share a visual tree, or
        /// TransformToVisual throws.
        /// </summary>
        private Point GetPositionRelativeToScrollViewer(Visual elem, Visual container)
        {

            GeneralTransform gt = elem.TransformToVisual(container);
            return gt.Transform(new Point(0, 0));

        }
        #endregion
    }
}
