/*
 * A WPF user control that shows the signed-in doctor's cases one page at a time, in either an
 * in-process or a completed mode chosen by IsProcess. Changing IsProcess, SearchText or PageIndex
 * runs a callback that fetches a page through DAL.GetPatientListInfoByPageIndex. The fetch derives
 * each row's status from its event fields, sorts the rows and assigns PatientList, whose callback
 * numbers the rows and rebuilds the summary texts. On Loaded the control prepares the case folder,
 * loads the list, checks the licence with a web call and then opens any case requested at
 * start-up. Opening a row either shows a third-party viewer or raises OnOpenFile with a per-case
 * folder, while the licence dialog and the account menu post to the server or close the main
 * window.
 */
using cyleLio.Common;
using cyleLio.Properties;
using cymeTo.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cyleLio.View.DialogViews;
using cyleLio.Model;
using Newtonsoft.Json;
using System.IO;

namespace cyleLio
{
    /// <summary>
    ///PatientControl.xaml 的交互逻辑
    /// </summary>
    public partial class PatientControl : UserControl
    {
        #region --DependencyProperty--
        /// <summary>
        /// Name shown for the signed-in doctor; PatientControl_Loaded fills it from
        /// DAL.CurrentInfo, or leaves it empty when there is no current user.
        /// </summary>
        public static readonly DependencyProperty DoctorNameProperty =
          DependencyProperty.Register("DoctorName", typeof(string), typeof(PatientControl), new PropertyMetadata(string.Empty));
        public string DoctorName
        {
            get { return (string)GetValue(DoctorNameProperty); }
            set { SetValue(DoctorNameProperty, value); }
        }

        /// <summary>
        /// Holds only the rows of the current page. PatientListChanged runs only when a new list
        /// object is assigned, so changing items inside the existing list does not renumber rows or
        /// refresh the totals.
        /// </summary>
        public static readonly DependencyProperty PatientListProperty =
          DependencyProperty.Register("PatientList", typeof(List<PatientListInfo>), typeof(PatientControl), new PropertyMetadata(new PropertyChangedCallback(PatientListChanged)));
        public List<PatientListInfo> PatientList
        {
            get { return (List<PatientListInfo>)GetValue(PatientListProperty); }
            set { SetValue(PatientListProperty, value); }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", MessageId = "Reviewed.")]
        public static void PatientListChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The callback is registered only on PatientControl, so d is this control.
            PatientControl pc = d as PatientControl;

            // Numbering runs first so the rows already read 1..n when the texts below are rebuilt.
            pc.InitPatientListIndex();

            if (pc.IsProcess)
            {
                // In process mode this counts only the rows of the loaded page whose color equals
                // systemColor, not PatientCount across all pages; e.g. 15 rows of which 4 match
                // gives a count of 4.
                pc.ProcessTotalText = string.Format(Rs.GetStringValue("Form.MainForm.lbProSurplus"), pc.PatientList.Where(t => t.color == pc.systemColor).Count());
            }
            else
            {
                // In completed mode the text shows PatientCount, the server's total over all
                // pages.
                pc.CompletedTotalText = string.Format(Rs.GetStringValue("Form.MainForm.lbTotalCompleted") + ":{0}", pc.PatientCount);
            }

            // The first argument is PageSize, not the number of rows received; with 31 cases and
            // the default PageSize of 15, every page, including the last one with a single row, is
            // formatted with 15 and 31.
            pc.PatientListTotal = string.Format(Rs.GetStringValue("Exception.PageInfo.lbPatientsNumber"), pc.PageSize, pc.PatientCount);

        }

        /// <summary>
        /// The default is formatted once, when the static field is initialised, so it stays in
        /// whatever language Rs returned at that moment until a list arrives and replaces it.
        /// </summary>
        public static readonly DependencyProperty ProcessTotalTextProperty =
           DependencyProperty.Register("ProcessTotalText", typeof(string), typeof(PatientControl), new PropertyMetadata(string.Format(Rs.GetStringValue("Form.MainForm.lbProSurplus"), 0)));
        public string ProcessTotalText
        {
            get { return (string)GetValue(ProcessTotalTextProperty); }
            set { SetValue(ProcessTotalTextProperty, value); }
        }

        public static readonly DependencyProperty CompletedTotalTextProperty =
          DependencyProperty.Register("CompletedTotalText", typeof(string), typeof(PatientControl), new PropertyMetadata(null));
        public string CompletedTotalText
        {
            get { return (string)GetValue(CompletedTotalTextProperty); }
            set { SetValue(CompletedTotalTextProperty, value); }
        }

        public static readonly DependencyProperty PatientListTotalProperty =
          DependencyProperty.Register("PatientListTotal", typeof(string), typeof(PatientControl), new PropertyMetadata(string.Format(Rs.GetStringValue("Exception.PageInfo.lbPatientsNumber"), 0, 0)));
        public string PatientListTotal
        {
            get { return (string)GetValue(PatientListTotalProperty); }
            set { SetValue(PatientListTotalProperty, value); }
        }

        /// <summary>
        /// Default true, which GetPatientInfoFromWeb sends to the server as state 1; false sends
        /// state 2.
        /// </summary>
        public static readonly DependencyProperty IsProcessProperty =
          DependencyProperty.Register("IsProcess", typeof(bool), typeof(PatientControl), new PropertyMetadata(true, IsProcessChanged));
        public bool IsProcess
        {
            get { return (bool)GetValue(IsProcessProperty); }
            set { SetValue(IsProcessProperty, value); }
        }
        public static void IsProcessChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                // The fetch uses the current PageIndex before it is reset. WPF calls
                // PageIndexChanged only when the value actually changes, so from page 3 the new
                // mode is loaded twice (page 3, then page 1), but from page 1 it is loaded only
                // once.
                var pc = d as PatientControl;
                pc.GetPatientInfoFromWeb();
                pc.PageIndex = 1;
            }
            catch (WebException ex)
            {
                // Breaks into an attached debugger before handing the error to the shared
                // handlers, so web and other failures never leave this callback.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Passed as the search filter with every page request; the default is an empty string.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
         DependencyProperty.Register("SearchText", typeof(string), typeof(PatientControl), new PropertyMetadata("", SearchTextChanged));
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }
        public static void SearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // This callback has no try/catch, so an error from the fetch, which
            // GetPatientInfoFromWeb logs and rethrows, reaches the code that set SearchText, such
            // as Button_Clear_Click.
            PatientControl pc = d as PatientControl;
            pc.GetPatientInfoFromWeb();
            pc.PageIndex = 1;
        }

        public static readonly DependencyProperty PageIndexProperty =
       DependencyProperty.Register("PageIndex", typeof(int), typeof(PatientControl), new PropertyMetadata(1, PageIndexChanged));
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }
        /// <summary>
        /// Fires only when the value really changes, so setting PageIndex to its current value does
        /// not reload the page.
        /// </summary>
        public static void PageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            try
            {
                PatientControl pc = d as PatientControl;
                // PageSize and SearchText are read from the control here, so they must hold the
                // values wanted for this request before PageIndex changes.
                pc.GetPatientInfoFromWeb();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }

        }

        /// <summary>
        /// The number of rows requested per page, also used as the divisor for PageCount.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
      DependencyProperty.Register("PageSize", typeof(int), typeof(PatientControl), new PropertyMetadata(15));
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// GetPatientInfoFromWeb keeps this at 1 or more, including when the server returns
        /// nothing, so the paging commands always compare against a positive count.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
      DependencyProperty.Register("PageCount", typeof(int), typeof(PatientControl), new PropertyMetadata(1));
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        /// <summary>
        /// Set only when the server returns page information; after an empty reply it keeps its
        /// previous total.
        /// </summary>
        public static readonly DependencyProperty PatientCountProperty =
       DependencyProperty.Register("PatientCount", typeof(int), typeof(PatientControl), new PropertyMetadata(0));
        public int PatientCount
        {
            get { return (int)GetValue(PatientCountProperty); }
            set { SetValue(PatientCountProperty, value); }
        }

        /// <summary>
        /// Root folder under which OpenPatient creates one subfolder per case id; it is read from
        /// and written to the XML configuration.
        /// </summary>
        public static readonly DependencyProperty PatientFolderProperty =
          DependencyProperty.Register("PatientFolder", typeof(string), typeof(PatientControl), new PropertyMetadata(string.Empty));
        public string PatientFolder
        {
            get { return (string)GetValue(PatientFolderProperty); }
            set { SetValue(PatientFolderProperty, value); }
        }

        /// <summary>
        /// Text that states the remaining licence time, in days or in hours.
        /// </summary>
        public static readonly DependencyProperty LicenseTooltipProperty =
          DependencyProperty.Register("LicenseTooltip", typeof(string), typeof(PatientControl), new PropertyMetadata(string.Empty));
        public string LicenseTooltip
        {
            get { return (string)GetValue(LicenseTooltipProperty); }
            set { SetValue(LicenseTooltipProperty, value); }
        }

        /// <summary>
        /// Null until CheckLicense succeeds. Dataoss_Click and OpenPatientModel treat null in the
        /// same way as an expired licence.
        /// </summary>
        public static readonly DependencyProperty ActivationInfoProperty =
        DependencyProperty.Register("ActivationInfo", typeof(ActivationInfo), typeof(PatientControl), new PropertyMetadata(null));
        public ActivationInfo ActivationInfo
        {
            get { return (ActivationInfo)GetValue(ActivationInfoProperty); }
            set { SetValue(ActivationInfoProperty, value); }
        }

        /// <summary>
        /// Made Visible while the activation dialog is open and collapsed again when the dialog is
        /// cancelled or the activation succeeds.
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
        DependencyProperty.Register("Mask", typeof(System.Windows.Visibility), typeof(PatientControl), new PropertyMetadata(Visibility.Collapsed));
        public System.Windows.Visibility Mask
        {
            get { return (System.Windows.Visibility)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// The last login time read from configuration; when none is stored, the current time is
        /// used instead.
        /// </summary>
        public static readonly DependencyProperty LoginTimeProperty =
        DependencyProperty.Register("LoginTime", typeof(string), typeof(PatientControl), new PropertyMetadata(null));
        public string LoginTime
        {
            get { return (string)GetValue(LoginTimeProperty); }
            set { SetValue(LoginTimeProperty, value); }
        }

        /// <summary>
        /// Cleared while Button_Refresh_Click reloads the lists and set again afterwards.
        /// </summary>
        public static readonly DependencyProperty IsHitVisibleProperty =
        DependencyProperty.Register("IsHitVisible", typeof(bool), typeof(PatientControl), new PropertyMetadata(true));
        public bool IsHitVisible
        {
            get { return (bool)GetValue(IsHitVisibleProperty); }
            set { SetValue(IsHitVisibleProperty, value); }
        }
        #endregion


        #region --自定义事件--
        /// <summary>
        /// Raised when the title bar is dragged, so that the hosting window can move itself.
        /// </summary>
        public delegate void DragMove(MouseEventArgs args);
        public event DragMove OnDragMove;

        /// <summary>
        /// Raised when the title bar is double-clicked, with the original mouse arguments passed
        /// through.
        /// </summary>
        public delegate void DoubleClick(MouseButtonEventArgs args);
        public event DoubleClick OnDoubleClick;

        /// <summary>
        /// Raised by OpenPatient with the case folder path and the chosen row, once that folder
        /// exists.
        /// </summary>
        public delegate void OpenFile(string file, PatientListInfo patientInfo);
        public event OpenFile OnOpenFile;


        #endregion

        #region --Constructor--
        /// <summary>
        /// Only wiring happens here. Data loading waits for Loaded, when elements such as dg and
        /// the license state are in use.
        /// </summary>
        public PatientControl()
        {
            try
            {
                InitializeComponent();
                // Subscribed for as long as the control exists, so every culture change reformats
                // the localized texts and reloads the lists.
                LocalizableResourceCulture.CultureChanged += Common_LanguageEvent;
                this.Loaded += PatientControl_Loaded;
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region --PatientControl_Loaded--
        /// <summary>
        /// systemColor is compared with each row's color to count the remaining cases; processColor
        /// is the hover background of the account menu items.
        /// </summary>
        string systemColor = "#757575";
        string processColor = "#FF00D435";
        /// <summary>
        /// Re-runs every piece of text built with Rs so that it appears in the new language.
        /// </summary>
        void Common_LanguageEvent(object sender, EventArgs e)
        {
            try
            {
                this.PatientListTotal = string.Format(Rs.GetStringValue("Exception.PageInfo.lbPatientsNumber"), this.PageSize, this.PatientCount);
                if (this.ActivationInfo != null)
                {
                    // A positive RestDays selects the days message; otherwise the hours message is
                    // shown with RestHours, e.g. RestDays 0 and RestHours 5 shows the hours text
                    // with 5.
                    this.LicenseTooltip = ActivationInfo.RestDays > 0 ? string.Format(Rs.GetStringValue("Form.Permissions.licenseTips1"), this.ActivationInfo == null ? 0 : this.ActivationInfo.RestDays) : string.Format(Rs.GetStringValue("Form.Permissions.licenseTips"), this.ActivationInfo == null ? 0 : this.ActivationInfo.RestHours);

                }

                // Reloading both lists fires PatientListChanged again, which rebuilds the process
                // and completed totals in the new language.
                ChangeRadioButtonBackground();
            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        void PatientControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //获得患者文件目录
                PatientFolder = Helper.ReadXml(ConfigNode.PatientFolder.ToString());
                // When no folder is configured, a default path under the application base path is
                // stored, so later runs read the saved value.
                if (string.IsNullOrEmpty(PatientFolder))
                {
                    PatientFolder = Helper.ApplicationBasePath + "\\" + Rs.GetStringValue("Form.CaseFile.path");
                    Helper.WriteXml(ConfigNode.PatientFolder.ToString(), PatientFolder);
                }
                // The folder is created here so that OpenPatient can place case subfolders under
                // it without checking the root.
                if (!Directory.Exists(PatientFolder))
                {
                    Directory.CreateDirectory(PatientFolder);
                }
                //读取上次登录时间
                LoginTime = Helper.ReadXml(ConfigNode.LastLoginTime.ToString());
                if (string.IsNullOrEmpty(LoginTime))
                {
                    // Formats the current time as a Chinese-style date with hours and minutes.
                    LoginTime = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm");
                }

                DoctorName = DAL.CurrentInfo == null ? string.Empty : DAL.CurrentInfo.name;
                // The order matters: the list is loaded first, CheckLicense then sets
                // ActivationInfo, and OpenPatientModel needs both to find and open the requested
                // case.
                ChangeRadioButtonBackground();
                CheckLicense();
                OpenPatientModel();
            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion



        #region --TitleUserControl_OnShutdown-- 程序关闭

        /// <summary>
        /// Ends the whole application, not just the window that holds this control.
        /// </summary>
        private void TitleUserControl_OnShutdown(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
        #endregion

        #region --Title_OnDragMove--窗体拖动事件

        /// <summary>
        /// Only forwards the drag to subscribers; with no subscriber nothing happens.
        /// </summary>
        private void Title_OnDragMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (OnDragMove != null)
                {
                    this.OnDragMove(e);
                }
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region --Title_OnDoubleClick--标题栏鼠标按下事件

        /// <summary>
        /// Only forwards the double-click to subscribers; with no subscriber nothing happens.
        /// </summary>
        private void Title_OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (OnDoubleClick != null)
                {
                    this.OnDoubleClick(e);
                }
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region --刷新、搜索、清空--

        /// <summary>
        /// Reloads both modes through ChangeRadioButtonBackground, which leaves the control in
        /// process mode, and then shows a success tip.
        /// </summary>
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsHitVisible = false;
                ChangeRadioButtonBackground();
                Helper.ShowSmileTip(Rs.GetStringValue("Form.MainForm.refreshSuc"));
                IsHitVisible = true;
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Clearing SearchText triggers SearchTextChanged and a reload from page 1; if the text was
        /// already empty, nothing is fetched.
        /// </summary>
        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchText = string.Empty;
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Reloads the current page with the current SearchText and does not reset PageIndex.
        /// </summary>
        private void Button_Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GetPatientInfoFromWeb();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        /// <summary>
        /// A click opens the case under the mouse, but only in process mode and only with a valid
        /// licence.
        /// </summary>
        private void Dataoss_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!IsProcess)
                {
                    return;
                }
                if (ActivationInfo == null || ActivationInfo.IsTimeOver)
                {
                    Helper.MessageBox(Rs.GetStringValue("Form.Permissions.licenseTimeOver"));
                    return;
                }

                // The hit test runs at the click position relative to dg and returns the innermost
                // element under the mouse.
                Point currentPosition = e.GetPosition(dg);

                // 得到当前鼠标位置下的UI对象
                object hitElement = dg.InputHitTest(currentPosition);

                if (hitElement is DependencyObject)
                {
                    DependencyObject depObj = (DependencyObject)hitElement;
                    // Walks up the visual tree until it reaches a DataGridRow. A click on a header
                    // or on an empty area reaches the root, where depObj becomes null, and does
                    // nothing.
                    while (depObj != null)
                    {
                        var parent = VisualTreeHelper.GetParent(depObj);
                        if (depObj is DataGridRow)
                        {
                            // The row is read from dg.SelectedItem rather than from the row that
                            // was found by the hit test.
                            PatientListInfo cells = dg.SelectedItem as PatientListInfo;

                            //显示第三方的模型
                            if (cells.third_company_id > 0)
                            {
                                // Rows with a third_company_id above zero first try the
                                // third-party viewer, based on the case's step list.
                                List<StepInfo> steps = DAL.GetStepByPaientID(2, cells.id);
                                if (steps != null && steps.Count > 0)
                                {
                                    // Picks the step marked with confirm_flag 1. SingleOrDefault
                                    // throws if more than one step is marked, and that error
                                    // reaches the generic catch.
                                    var beginStep = steps.Where(t => t.confirm_flag == 1).SingleOrDefault();

                                    // With no marked step, the first step in the list is used.
                                    StepInfo beginStep1 = beginStep == null ? steps[0] : beginStep;

                                    // A pro_type of 0, or an empty step list, falls through to the
                                    // normal open path below.
                                    if (beginStep1.pro_type != 0)
                                    {
                                        string ver_num = "";

                                        // The version number comes from the first prepared model;
                                        // without one, the fixed default is passed.
                                        var ppmMode = DAL.GetPrepareModelPathByPaientID(1, cells.id);
                                        if (ppmMode != null && ppmMode.Count > 0)
                                        {
                                            ver_num = ppmMode[0].ver_num;
                                        }
                                        else
                                        {
                                            ver_num = "1.0.0.0";
                                        }

                                        // The viewer is given the case id, the step's path, id and
                                        // version, the current user's token and identity, the
                                        // server URL, the status as an int and the pro_type. It is
                                        // shown without blocking, and the return skips the normal
                                        // open path.
                                        new cymeTo.ThirdPartyCheck.ThirdPartyCheck(
                                            cells.id, beginStep1.path, beginStep1.step_id, DAL.CurrentInfo.token
                                      , DAL.CurrentInfo.login_name, DAL.CurrentInfo.role_id, DAL.CurrentInfo.user_from, DAL.CurrentInfo.user_id
                                      , ver_num, beginStep1.ver_num, DAL.URL, (int)cells.status, beginStep1.pro_type).Show();
                                        return;
                                    }
                                }
                            }

                            // Without a selected row there is nothing to open.
                            if (cells == null) return;
                            // Cases whose event_id is below 6 only get a message and cannot be
                            // opened.
                            if (cells.event_id < 6)
                            {
                                Helper.MessageBox(Rs.GetStringValue("Form.MainForm.notOperation"));
                                return;
                            }
                            OpenPatient(cells);
                            // Stops the walk up the tree once a row has been handled.
                            break;
                        }

                        depObj = parent;
                    }
                }
            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// 记录dataGrid选中的行索引
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// selectedIndex keeps the last non-negative index. A reload that clears the selection
        /// (index -1) leaves it unchanged, so ChangeRadioButtonBackground can restore it.
        /// </summary>
        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            this.selectedIndex = dg.SelectedIndex < 0 ? this.selectedIndex : dg.SelectedIndex;

        }

        #region --选择病例文件夹触发的事件--
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", MessageId = "Reviewed.")]
        private void Button_Folder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A WinForms folder picker; cancelling it leaves PatientFolder and the
                // configuration unchanged.
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Both the bound property and the stored configuration are updated, so the
                    // next start and the next OpenPatient use the new root.
                    PatientFolder = dialog.SelectedPath;
                    Helper.WriteXml(ConfigNode.PatientFolder.ToString(), dialog.SelectedPath);
                }
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }

        }
        #endregion

        #region --TitleUserControl_ChineseEvent--汉语语言切换

        private void TitleUserControl_ChineseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks the Chinese item in the main window's title bar; the language switch
                // itself happens wherever that item is handled.
                Helper.GetMainWindow().titleBar.miChinese.IsChecked = true;

            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region --TitleUserControl_EnglishEvent--英文语言切换

        private void TitleUserControl_EnglishEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks the English item in the main window's title bar, in the same way as the
                // Chinese handler.
                Helper.GetMainWindow().titleBar.miEnglish.IsChecked = true;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        #endregion

        #region --授权码--
        /// <summary>
        /// Kept as a field so that Dialog_ActivateClickHandle can close the dialog after a
        /// successful activation.
        /// </summary>
        ActivatorDialog dialog;
        private void Permissions_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The mask is shown before the modal dialog opens and is hidden here only when
                // ShowDialog returns false.
                Mask = Visibility.Visible;
                dialog = new ActivatorDialog();
                // The handler runs while the dialog is still open; ShowDialog returns only after
                // the dialog closes.
                dialog.ActivateClickHandle += Dialog_ActivateClickHandle;
                if (!dialog.ShowDialog().Value)
                {
                    Mask = Visibility.Collapsed;
                }
            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        /// <summary>
        /// Posts an activation request for the current user and, when the server returns code 0,
        /// closes the dialog and reloads the licence.
        /// </summary>
        private void Dialog_ActivateClickHandle(string name, string tel, string code, string licence)
        {
            try
            {
                WebClient web = new WebClient();
                web.Headers.Add("Content-Type", "application/json");
                // The four trimmed fields are joined without separators into one string, e.g. "A",
                // "1", "X", "Y" gives "A1XY".
                var entryStr = name.Trim() + tel.Trim() + code.Trim() + licence.Trim();
                // JsonConvert.ToString quotes and escapes the joined text, so quotes or line
                // breaks in the input do not break the JSON body. user_id is inserted as a bare
                // number and validity_period is always 1.
                var data = "{\n\"user_id\":" + DAL.CurrentInfo.user_id + ",\n\"company_name\":" + JsonConvert.ToString(entryStr) + ",\n\"validity_period\":1}";
                var posdata = web.UploadData(new Uri(string.Format("{0}/Company/Auth/DirectActivation", DAL.URL)), "post"
                                          , Encoding.UTF8.GetBytes(data));
                // Only a result code of 0 counts as success; any other code shows the error
                // message and leaves the dialog and mask as they are.
                if (JsonConvert.DeserializeObject<cymeTo.Core.Model.Result>(Encoding.UTF8.GetString(posdata)).code == 0)
                {
                    Helper.MessageBox(Rs.GetStringValue("Form.Permissions.licenseSuc"), Common.MessageBoxImage.Success);
                    // The field is cleared after closing the dialog, so a later activation event
                    // has no old dialog to close.
                    if (dialog != null)
                    {
                        dialog.CloseWindow();
                        dialog = null;
                    };

                    // Reloads ActivationInfo and the tooltip, so opening cases works at once
                    // without reloading the control.
                    CheckLicense();
                    Mask = Visibility.Collapsed;
                }
                else
                {
                    Helper.MessageBox(Rs.GetStringValue("Form.Permissions.licenseError"), Common.MessageBoxImage.Information);
                }
            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }


        #endregion

        #region --ChangeRadioButtonBackground--
        /// <summary>
        /// Cycles IsProcess through false and then true so that both lists are fetched, and always
        /// ends in process mode on page 1.
        /// </summary>
        void ChangeRadioButtonBackground()
        {
            // With j = 2 IsProcess is set to false, with j = 1 it is set to true. Because
            // IsProcessChanged runs only on a real change, starting from true gives two fetches
            // (completed, then process); starting from false skips the first assignment and
            // fetches only the process list.
            int j = 2;
            while (j > 0)
            {
                this.IsProcess = j == 2 ? false : true;
                j--;
            }
            // Restores the row remembered by dg_SelectionChanged after PatientList has been
            // replaced.
            dg.SelectedIndex = selectedIndex;
        }

        #endregion

        #region --CheckLicense--检查授权是否合法
        /// <summary>
        /// Asks the server for the current user's licence and stores it in ActivationInfo and
        /// LicenseTooltip. Errors are logged and rethrown, so callers must catch them.
        /// </summary>
        public void CheckLicense()
        {
            try
            {
                // Without a local connection a message is shown and ActivationInfo keeps its
                // previous value.
                if (!DAL.LocalConnectionStatus())
                {
                    Helper.MessageBox(Rs.GetStringValue("Exception.HandleWEb.connectOut"));
                    return;
                }
                WebClient web = new WebClient();
                web.Headers.Add("Content-Type", "application/json");
                // type 1 is sent together with the user id; the body is built by hand, with
                // user_id as a bare number.
                var data = "{\"user_id\":" + DAL.CurrentInfo.user_id + ",\"type\":1}";
                var posdata = web.UploadData(new Uri(string.Format("{0}/Company/Auth/GetAuth", DAL.URL)), "post"
                                          , Encoding.UTF8.GetBytes(data));
                cymeTo.Core.Model.Result result = JsonConvert.DeserializeObject<cymeTo.Core.Model.Result>(Encoding.UTF8.GetString(posdata));
                if (result.code == 0)
                {
                    // ActivationInfo is null between these two statements, and anything bound to
                    // it sees it cleared before the new value arrives.
                    this.ActivationInfo = null;
                    this.ActivationInfo = JsonConvert.DeserializeObject<ActivationInfo>(result.data.ToString());
                    // Uses the same days-or-hours choice as Common_LanguageEvent: a positive
                    // RestDays gives the days message, otherwise the hours message.
                    LicenseTooltip = ActivationInfo.RestDays > 0 ? string.Format(Rs.GetStringValue("Form.Permissions.licenseTips1"), this.ActivationInfo == null ? 0 : this.ActivationInfo.RestDays) : string.Format(Rs.GetStringValue("Form.Permissions.licenseTips"), this.ActivationInfo == null ? 0 : this.ActivationInfo.RestHours);
                    return;
                }

                else if (result.code == -1)
                {
                    // Code -1 shows a fixed localized message; code -2 shows the text the server
                    // returned in data. Any other non-zero code shows nothing and leaves
                    // ActivationInfo unchanged.
                    Helper.MessageBox(Rs.GetStringValue("Form.Permissions.link"));
                    return;
                }
                else if (result.code == -2)
                {
                    Helper.MessageBox(result.data.ToString());
                }


            }
            catch (WebException ex)
            {
                System.Diagnostics.Debugger.Break();
                // Only the stack trace and message are logged before the exception is rethrown to
                // the caller.
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }
        #endregion


        /// <summary>
        /// Maps IsProcess to the server state: true sends 1, false sends 2. DAL.CurrentInfo must be
        /// set, because user_id is read from it.
        /// </summary>
        private void GetPatientInfoFromWeb()
        {
            GetPatientInfoFromWeb(DAL.CurrentInfo.user_id, IsProcess ? 1 : 2);
        }

        #region --PageOperator--

        /// <summary>
        /// Fetches one page and replaces PatientList with rows whose status has been derived and
        /// which are sorted by id in descending order. The sort covers only this page.
        /// </summary>
        void GetPatientInfoFromWeb(int user_id, int state)
        {
            try
            {
                List<PatientListInfo> patients = null;
                // PageIndex, PageSize and SearchText are all read from the control at call time.
                var pageInfo = DAL.GetPatientListInfoByPageIndex(user_id, state, this.PageIndex, this.PageSize, SearchText);
                // A null reply resets PageCount to 1 and yields an empty list, which still
                // replaces PatientList so the grid is cleared.
                if (pageInfo == null)
                {
                    this.PageCount = 1;
                    patients = new List<PatientListInfo>();
                }
                else
                {
                    // Rounds up: 31 cases with PageSize 15 gives 31 / 15 = 2, plus 1 for the
                    // remainder of 1, so 3 pages. Zero cases gives 0, which is then stored as 1.
                    int pageCount = pageInfo.count / PageSize + (pageInfo.count % PageSize > 0 ? 1 : 0);
                    PageCount = pageCount <= 0 ? 1 : pageCount;
                    PatientCount = pageInfo.count;
                    // The rows are deserialized from the data field of the page reply.
                    patients = JsonConvert.DeserializeObject<List<PatientListInfo>>(pageInfo.data.ToString());
                }
                // Each row's status is derived here, and the whole list is then sorted by id in
                // descending order and assigned to PatientList, which fires PatientListChanged.
                foreach (var item in patients)
                {
                    // The key is the first four characters of event_time, or Helper.T4 when
                    // event_time is empty. Substring throws if event_time is non-empty but shorter
                    // than four characters.
                    string eventType = string.IsNullOrEmpty(item.event_time) ? Helper.T4 : item.event_time.Substring(0, 4);
                    // For event_id 6, only the T0, T1 and T9 keys map to specific statuses; every
                    // other key becomes SubmitLastStep.
                    if (item.event_id == 6)
                    {
                        if (eventType.Equals(Helper.T0))
                        {
                            item.status = PatientStatus.ApproveOcclus;
                        }
                        else if (eventType.Equals(Helper.T1))
                        {
                            item.status = PatientStatus.ApproveOcclusAgain;
                        }
                        else if (eventType.Equals(Helper.T9))
                        {
                            item.status = PatientStatus.SubmitOcclus;
                        }
                        else
                        {
                            item.status = PatientStatus.SubmitLastStep;
                        }
                    }
                    else if (item.event_id == 8)
                    {
                        // For event_id 8, keys that match none of the listed values leave the
                        // deserialized status unchanged, and rows with any other event_id are not
                        // touched.
                        if (eventType.Equals(Helper.T0))
                        {
                            item.status = PatientStatus.ApproveLastStep;
                        }
                        else if (eventType.Equals(Helper.T1))
                        {
                            item.status = PatientStatus.ApproveLastStepAgain;
                        }
                        else if (eventType.Equals(Helper.T3))
                        {
                            item.status = PatientStatus.SubmitPlan;
                        }
                        else if (eventType.Equals(Helper.T4))
                        {
                            item.status = PatientStatus.ApprovePlan;
                        }
                        else if (eventType.Equals(Helper.T5))
                        {
                            item.status = PatientStatus.ApprovePlanAgain;
                        }
                        else if (eventType.Equals(Helper.T8))
                        {
                            item.status = PatientStatus.SubmitLastStepAgain;
                        }
                        else if (eventType.Equals(Helper.T9))
                        {
                            item.status = PatientStatus.SubmitPlanAgain;
                        }
                        else if (eventType.Equals(Helper.T2))
                        {
                            item.status = PatientStatus.SubmitAnimation;
                        }
                        else if (eventType.Equals(Helper.T6))
                        {
                            item.status = PatientStatus.ApproveAnimation;
                        }
                        else if (eventType.Equals(Helper.T7))
                        {
                            item.status = PatientStatus.PatientApprove;
                        }
                    }
                }

                //按病例id倒序排列
                this.PatientList = patients.OrderByDescending(item => item.id).ToList();
            }
            catch (WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }

        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", MessageId = "Reviewed.")]
        void InitPatientListIndex()
        {
            //人工修正病例索引
            for (int i = 0; i < this.PatientList.Count; i++)
            {
                // Numbers the rows 1..n within the page, so the first row of every page reads 1.
                // The list must not be null here.
                this.PatientList[i].index = i + 1;
            }

        }
        #endregion

        /// <summary>
        /// If the app was opened with a case id, that case is opened only when it is on the page
        /// already loaded and the licence check has passed, as opening from the list does.
        /// Otherwise a licence or not-found message is shown. The loop always exits after one
        /// pass.
        /// </summary>
        public void OpenPatientModel()
        {
            #region -----打开工作中用户点击的病例-------
            // Helper.PatientID_Web above zero marks a case requested from outside the list; the
            // search covers only the rows of PatientList.
            PatientListInfo cells = null;
            while (true)
            {
                if (Helper.PatientID_Web > 0)
                {
                    if (ActivationInfo == null || ActivationInfo.IsTimeOver)
                    {
                        Helper.MessageBox(Rs.GetStringValue("Form.Permissions.licenseTimeOver"));
                        break;
                    }
                    // SingleOrDefault throws if the page holds two rows with the same id.
                    cells = PatientList.Where(t => t.id == Helper.PatientID_Web).SingleOrDefault();

                    if (cells != null)
                        OpenPatient(cells);
                    else
                        Helper.MessageBox("未找到该病例");

                }
                break;
            }

            #endregion
        }

        #region --OpenPatient--

        /// <summary>
        /// Opens a case only when the server lists a prepared model for it; otherwise the download
        /// error message is shown and nothing is raised.
        /// </summary>
        void OpenPatient(PatientListInfo patientInfo)
        {
            List<PrepareModelInfo> prepareModels = DAL.GetPrepareModelPathByPaientID(1, patientInfo.id);
            if (prepareModels == null || prepareModels.Count <= 0)
            {
                Helper.MessageBox(Rs.GetStringValue("Forms.NewMainWindow.downError"));
                return;
            }

            // The case folder is the root plus the case id, e.g. root "D:\\Cases" and id 42 gives
            // "D:\\Cases\\42". It is created on first open.
            string caseFolder = PatientFolder + "\\" + patientInfo.id;
            if (!Directory.Exists(caseFolder))
            {
                Directory.CreateDirectory(caseFolder);
            }

            // With no subscriber the folder is still created, but nothing opens.
            if (OnOpenFile != null)
            {
                OnOpenFile(caseFolder, patientInfo);
            }
        }
        #endregion

        #region --PageControl--
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "2", Justification = "Reviewed.")]
        private void Command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The first-page command is enabled only when not already on page 1.
            e.CanExecute = PageCount > 1 && PageIndex > 1;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "1", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "0", Justification = "Reviewed.")]
        private void Command_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting PageIndex to 1 fires PageIndexChanged and loads the first page.
            PageIndex = 1;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "2", Justification = "Reviewed.")]
        private void CommandPrevious_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous is enabled on any page after the first, so PageIndex never goes below 1
            // through this command.
            e.CanExecute = PageCount > 1 && PageIndex > 1;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "1", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "0", Justification = "Reviewed.")]
        private void CommandPrevious_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The decrement fires PageIndexChanged, which loads the new page.
            PageIndex--;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "2", Justification = "Reviewed.")]
        private void CommandNext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Next is enabled only before the last page, so PageIndex never exceeds PageCount
            // through this command.
            e.CanExecute = PageCount > 1 && PageIndex < PageCount;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "1", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "0", Justification = "Reviewed.")]
        private void CommandNext_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PageIndex++;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "2", Justification = "Reviewed.")]
        private void CommandLast_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same rule as Next: disabled on the last page.
            e.CanExecute = PageCount > 1 && PageIndex < PageCount;
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "1", Justification = "Reviewed.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validateargumentsofpubliclyvisiblemethods", MessageId = "0", Justification = "Reviewed.")]
        private void CommandLast_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Jumps to the last page; PageCount was computed by the most recent fetch.
            PageIndex = PageCount;
        }

        /// <summary>
        /// Jumps to the typed page, clamped to 1..PageCount.
        /// </summary>
        private void btnGo_Click(object sender, MouseButtonEventArgs e)
        {
            int page;
            // Empty text, or digits too large for an int, fail to parse and leave the page
            // unchanged.
            if (!int.TryParse(tbGo.Text, out page)) return;
            // E.g. with PageCount 3, typing 7 gives 3, typing 0 gives 1 and typing 2 stays 2.
            PageIndex = page > PageCount ? PageCount : (page <= 0 ? 1 : page);
            // Writes the clamped value back so the box shows the page that is actually displayed.
            tbGo.Text = PageIndex.ToString();
        }

        private void tbGo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[^0-9]+");
            // Any typed text that contains a non-digit is marked handled and never reaches the
            // box.
            e.Handled = reg.IsMatch(e.Text);
        }

        private void tbGo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // btnGo_Click reads neither sender nor e, so passing null is enough for Enter to
                // act like the Go button.
                btnGo_Click(null, null);
            }
      
        }
        #endregion

        #region LogoutAndChangeUser

        /// <summary>
        /// 账户列表加载时触发
        /// </summary>
        private void User_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem item;

            // The switch list is built only when saved accounts exist and the current account is
            // among them.
            if (GlobalManager.SaveAccounts == null) return;
            if (GlobalManager.SaveAccounts.Count(acc => acc.Equals(GlobalManager.CurrentAccount)) < 1) return;

            MenuItem menu = sender as MenuItem;
            // Once the menu has been filled, later Loaded events return here, so the entries are
            // not added twice.
            if (menu.HasItems) return;

            // Adds one entry per saved account except the current one, skipping accounts without a
            // stored password.
            foreach (var acc in GlobalManager.SaveAccounts)
            {
                if (acc.Equals(GlobalManager.CurrentAccount)) continue;
                if (string.IsNullOrEmpty(acc.pwd)) continue;

                item = new MenuItem();
                item.Background = Brushes.White;
                item.Header = acc.log_name;
                // The header holds log_name, which SwitchUser_Click uses to find the account
                // again.
                item.Click += SwitchUser_Click; //切换用户
                item.MouseEnter += AccountItem_MouseEnter;
                item.MouseLeave += AccountItem_MouseLeave; //鼠标离开时背景为白色

                menu.Items.Add(item);
            }
        }

        /// <summary>
        /// Restores the white background set when the item was created.
        /// </summary>
        private void AccountItem_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as MenuItem).Background = Brushes.White;
        }

        /// <summary>
        /// Parses processColor into a new brush each time the mouse enters an item.
        /// </summary>
        private void AccountItem_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as MenuItem).Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(processColor));
        }

        /// <summary>
        /// Sets the switch flags on App and then closes the main window, leaving the rest of the
        /// switch to whatever handles that close.
        /// </summary>
        private void SwitchUser_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            App.IsLogout = true;
            // Takes the first saved account whose log_name equals the clicked header, so duplicate
            // names resolve to the earliest one, and null when none matches.
            App.SwitchUser = GlobalManager.SaveAccounts.FirstOrDefault(temp => temp.log_name.Equals(item.Header.ToString())); //切换用户

            App.CurrentMainWindow.Close(); //关闭软件
        }


        /// <summary>
        /// 点击退出登录触发
        /// </summary>
        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The logout flag is set before Close, so it can be read while the window is
                // closing.
                App.IsLogout = true;
                App.CurrentMainWindow.Close();
            }
            catch (WebException)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }

        }

        #endregion
    }
}
