/*
 * Runs the title bar's routed commands and menu clicks, each by one call into the view models
 * reached through VM, or by opening a dialog, a portal page or a tool window. Every Execute and
 * Click handler wraps its work the same way: a WebException goes to Helper.WebExceptionHandle and
 * any other exception to Helper.ExceptionHandle, each after a debugger break when one is attached,
 * so errors are handed to Helper instead of propagating out of the handler. The CanExecute
 * handlers enable the secondary-view and gallery commands only once a denture viewer step is
 * loaded, and the plan commands only once a plan is loaded. The changes and comments windows are
 * kept one of each kind in the shared MainWindowVM.ToolWindows list, which is searched before any
 * window is created.
 */
using System.Diagnostics;

namespace cyleLio
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Resources;
    using cyleLio.Common;
    using cyleLio.ViewModel;
    using Microsoft.Win32;

    /// <summary>
    /// TitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class TitleBar : UserControl
    {
        /// <summary>
        /// Execute handler for the right buccal overjet view; the work is a single call on the
        /// viewer model, and everything else here is the shared error handling that the other
        /// handlers repeat.
        /// </summary>
        private void SecondaryViewRightBuccalOverjetExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Any exception thrown inside the viewer model call, including a WebException from
                // network work it does, lands in the catch blocks below instead of reaching WPF's
                // command routing.
                VM.DentureViewerVM.SecondaryViewRightBuccalOverjet();
            }
            catch (WebException ex)
            {
                // Debugger.Break fires only with a debugger attached, so a developer can inspect
                // the exception at the point it was caught; in a normal run this line does nothing
                // and the exception goes straight to Helper.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                // Reached for every exception other than WebException; the specific catch has to
                // stay above this one, because C# rejects a catch for a derived type placed after
                // a catch for its base type.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// The null tests run left to right and short-circuit, so DentureViewerVM is read only when
        /// VM is set and Step only when the viewer model is set; a null at any link leaves the
        /// command disabled rather than throwing.
        /// </summary>
        private void SecondaryViewRightBuccalOverjetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Same pattern as the right buccal overjet handler, switching the secondary view to the
        /// anterior overjet.
        /// </summary>
        private void SecondaryViewAnteriorOverjetExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewAnteriorOverjet();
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
        /// Same guard as every secondary-view command, so all of them become enabled or disabled
        /// together; WPF re-evaluates it whenever CommandManager requeries, and the buttons follow
        /// a step being loaded or cleared.
        /// </summary>
        private void SecondaryViewAnteriorOverjetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Left-side counterpart of the right buccal overjet handler.
        /// </summary>
        private void SecondaryViewLeftBuccalOverjetExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewLeftBuccalOverjet();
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

        private void SecondaryViewLeftBuccalOverjetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Calls SecondaryViewRightLingual on the viewer model; the handler name puts Lingual
        /// before Right, the model method puts it after.
        /// </summary>
        private void SecondaryViewLingualRightExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewRightLingual();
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

        private void SecondaryViewLingualRightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Switches the secondary view to the right distal molar view.
        /// </summary>
        private void SecondaryViewRightDistalMolarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewRightDistalMolar();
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

        private void SecondaryViewRightDistalMolarCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Switches the secondary view to the lingual incisor view.
        /// </summary>
        private void SecondaryViewLingualIncisorExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewLingualIncisor();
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

        private void SecondaryViewLingualIncisorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Runs the viewer model's SecondaryViewLeftDistalMolar; SecondaryViewLeftLingual is
        /// reached through the handler that follows this one.
        /// </summary>
        private void SecondaryViewLingualLeftExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewLeftDistalMolar();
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

        private void SecondaryViewLingualLeftCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Switches the secondary view to the left lingual view.
        /// </summary>
        private void SecondaryViewLeftLingualExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewLeftLingual();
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

        private void SecondaryViewLeftLingualCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Switches the secondary view to the posterior view; this is the last of the
        /// secondary-view commands sharing one guard.
        /// </summary>
        private void SecondaryViewPosteriorExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.SecondaryViewPosterior();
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

        private void SecondaryViewPosteriorCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// The gallery commands write GalleryViewMode on VM.WorkAreaVM instead of calling a viewer
        /// method; the 1x0 command selects Single.
        /// </summary>
        private void Gallery1x0ViewModeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Setting the property is the whole action; any layout change that follows is left
                // to whatever reacts to the new value.
                VM.WorkAreaVM.GalleryViewMode = Common.GalleryViewMode.Single;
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
        /// The gallery commands use the same viewer-step guard as the secondary views, so the
        /// gallery layouts become available at the same moment as those views.
        /// </summary>
        private void Gallery1x0ViewModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Selects the Occlusal gallery mode.
        /// </summary>
        private void GalleryOcclusalModeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.WorkAreaVM.GalleryViewMode = Common.GalleryViewMode.Occlusal;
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

        private void GalleryOcclusalModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// The 1x1 command selects the Dual gallery mode.
        /// </summary>
        private void Gallery1x1ViewModeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.WorkAreaVM.GalleryViewMode = Common.GalleryViewMode.Dual;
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

        private void Gallery1x1ViewModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// The 4x1 command selects the Composite gallery mode.
        /// </summary>
        private void Gallery4x1ViewModeExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.WorkAreaVM.GalleryViewMode = Common.GalleryViewMode.Composite;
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

        private void Gallery4x1ViewModeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        /// <summary>
        /// Opens the portal work room page through OpenExchangeUrl, passing four numeric arguments
        /// along with the address.
        /// </summary>
        private void SeeWorkRoomExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                OpenExchangeUrl("http://www.portal.example/EnterpriseWeb/ENTERPRISE_ID/WorkRoom.aspx", 8, 30, 1300, 700);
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
            finally
            {
                // Runs after success and after either catch, so the wait tip is collapsed even
                // when opening the page throws.
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Executed handler bound to the rename command; its action is to open a portal index page
        /// through OpenExchangeUrl, with the same numeric arguments as the work room command.
        /// </summary>
        private void RenamePlan(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                OpenExchangeUrl("http://www.portal.example/EnterpriseWeb/ENTERPRISE_ID/index.aspx;", 8, 30, 1300, 700);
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
        /// Enabled only when VM and its Plan are set and the main window model holds a denture
        /// viewer model; the checks short-circuit in that order.
        /// </summary>
        private void RenamePlanCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.Plan != null && this.VM.MainWindowVM.DentureViewerVM != null;
        }

        /// <summary>
        /// 压缩
        /// </summary>
        private void CompressPlanExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The dialog title is looked up in the resource string table by key, and the
                // filter offers only .zip files.
                var sfd = new SaveFileDialog
                {
                    Title = cyleLio.Properties.Rs.Instance.GetString("Choose_another_file_to_save_To"),
                    Filter = "牙齿文件(*.zip)|*.zip",
                };
                // ShowDialog returns bool?, and comparing with true treats both false and null as
                // no choice, so CompressPlanTo runs only after a file name was confirmed; passing
                // the main window makes the dialog modal over it.
                if (sfd.ShowDialog(Helper.GetMainWindow()) == true)
                {
                    // The chosen path is handed on as is; if writing the archive throws, the catch
                    // blocks below report the error.
                    this.CompressPlanTo(sfd.FileName);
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
        /// Same plan-loaded guard as the rename command, so compressing is possible only while a
        /// plan is open.
        /// </summary>
        private void CompressPlanCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.Plan != null && this.VM.MainWindowVM.DentureViewerVM != null;
        }

        /// <summary>
        /// Works on the editor model, not the viewer model used by the view commands, and toggles
        /// the display of tooth movement difficulty.
        /// </summary>
        private void ToggleTooToothMovementDifficultyExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.VM.DentureEditorVM.ToggleToothMovementDifficulty();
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

        private void ToggleTooToothMovementDifficultyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Guards on the editor model and its Step, matching the object the Execute handler
            // calls, so the toggle is disabled until an editor step exists.
            e.CanExecute = this.VM != null && this.VM.DentureEditorVM != null && this.VM.DentureEditorVM.Step != null;
        }

        /// <summary>
        /// 关闭方案
        /// </summary>
        private void ClosePlan(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The plan is closed only when the prompt returns true; any other answer leaves
                // the plan open and unchanged.
                if (Helper.MessageBox(Properties.Rs.GetStringValue("TitleSave_the_current_plan"), Common.MessageBoxButton.OKCancel, Common.MessageBoxImage.Information))
                {
                    this.VM.MainWindowVM.ClosePlanFile();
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
        /// A plain click handler rather than a routed command, so no CanExecute is tied to it here.
        /// </summary>
        private void ShowHelpDocument(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                OpenHelpDocument();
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
        /// 关于
        /// </summary>
        private void About(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // With the main window as Owner, ShowDialog opens the About box modally over it
                // and blocks until the box is closed.
                var ad = new View.AboutDialog { Owner = Common.Helper.GetMainWindow() };
                ad.ShowDialog();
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
        /// 切换语言简体
        /// </summary>
        private void LanguageChangeChinese(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Each language handler differs only in the language-region culture name it passes
                // to Rs.SetLanguage; this one passes zh-CN.
                cyleLio.Properties.Rs.SetLanguage("zh-CN");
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
        /// 切换语言英文
        /// </summary>
        private void LanguageChangeEnglish(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // English for the United States.
                cyleLio.Properties.Rs.SetLanguage("en-US");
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
        /// 切换语言德语
        /// </summary>
        private void LanguageChangGerman(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // German, passed as de-DE.
                cyleLio.Properties.Rs.SetLanguage("de-DE");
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
        /// 切换语言土耳其
        /// </summary>
        private void LanguageChangeTurkish(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Turkish, passed as tr-TR.
                cyleLio.Properties.Rs.SetLanguage("tr-TR");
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
        /// 切换语言法文
        /// </summary>
        private void LanguageChangeFrench(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                cyleLio.Properties.Rs.SetLanguage("fr-FR");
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
        /// 切换语言印尼
        /// </summary>
        private void LanguageChangeIndonesian(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Indonesian, passed as id-ID.
                cyleLio.Properties.Rs.SetLanguage("id-ID");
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
        /// 切换语言西班牙
        /// </summary>
        private void LanguageChangeSpanish(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                cyleLio.Properties.Rs.SetLanguage("es-ES");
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
        /// 切换语言意大利
        /// </summary>
        private void LanguageChangeItalian(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                cyleLio.Properties.Rs.SetLanguage("it-IT");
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
        /// 文件打开某个指定方案
        /// </summary>
        private void OpenPlanByFileName(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The clicked MenuItem carries its plan in Tag; the casts throw
                // InvalidCastException if the sender is not a MenuItem or the Tag is not a
                // DentalPlanInfo, and a null Tag passes the cast but throws NullReferenceException
                // at item.FileName; the catch blocks below take either.
                var item = (cyleLio.Model.DentalPlanInfo)((System.Windows.Controls.MenuItem)sender).Tag;
                // Opening goes through the main window model by file name, the same route the
                // other plan loading uses.
                this.VM.MainWindowVM.OpenPlan(item.FileName);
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
        /// 变更记录
        /// </summary>
        private void ChangesView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SingleOrDefault returns null when no wrapper holds a ChangesViewControl and
                // throws InvalidOperationException if two do; the create branch below adds a
                // wrapper only when none was found, which keeps it at one.
                var tuple = this.VM.MainWindowVM.ToolWindows.SingleOrDefault(x => x.Item2.Content is View.ChangesViewControl);

                // Three cases: no window yet, so one is built and registered; a registered wrapper
                // whose window was closed, so it is brought back; or one still open, which is just
                // shown again.
                if (tuple == null)
                {
                    var changes = new View.ChangesViewControl();
                    // Bound, so the window follows the plan opened after it was created.
                    changes.SetBinding(View.ChangesViewControl.PlanProperty, new System.Windows.Data.Binding("Plan") { Source = this.VM });
                    // AllToolWindows hands the wrapper the same shared list it is about to be
                    // registered in.
                    var tw = new ToolWindowWrapper
                    {
                        AllToolWindows = this.VM.MainWindowVM.ToolWindows
                    };
                    tw.AddView(changes);
                    tw.SetTitle(Properties.Rs.Instance.GetString("Modify_the_record"));
                    // Registered under the wrapper's Name before it is shown, so the next click
                    // finds it by its content and does not build a second one.
                    tuple = new Tuple<string, ToolWindowWrapper>(tw.Name, tw);
                    this.VM.MainWindowVM.ToolWindows.Add(tuple);
                    // An owned WPF window stays above its owner and is closed with it; Owner is
                    // set before ShowWindow so the window opens already owned.
                    tw.Owner = Helper.GetMainWindow();
                    tw.ShowWindow();
                }
                else if (tuple.Item2.Closed)
                {
                    // The closed wrapper stays in ToolWindows and is brought back through
                    // RecreatToolWindow instead of being replaced by a new entry.
                    tuple.Item2.RecreatToolWindow();
                }
                else
                {
                    tuple.Item2.ShowWindow();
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
        /// 报告记录
        /// </summary>
        private void CommentsView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same lookup as the changes window, keyed on CommentsViewControl, so each kind of
                // tool window appears in the shared list at most once.
                var tuple = this.VM.MainWindowVM.ToolWindows.SingleOrDefault(x => x.Item2.Content is View.CommentsViewControl);

                if (tuple == null)
                {
                    var commentsViewControl = new View.CommentsViewControl();
                    // The editor's view model first: setting it writes Plan, and the binding set after it stands.
                    commentsViewControl.SolutionVM = this.VM.WorkAreaVM.DentureEditorVM;
                    // Bound, as the changes window is, so the window follows the plan opened after it was created.
                    commentsViewControl.SetBinding(View.CommentsViewControl.PlanProperty, new System.Windows.Data.Binding("Plan") { Source = this.VM });
                    // Built, registered, owned and shown in the same order as the changes window.
                    var comments = new ToolWindowWrapper
                    {
                        AllToolWindows = this.VM.MainWindowVM.ToolWindows
                    };
                    comments.AddView(commentsViewControl);
                    comments.SetTitle(Properties.Rs.Instance.GetString("Report_comments"));
                    tuple = new Tuple<string, ToolWindowWrapper>(comments.Name, comments);
                    this.VM.MainWindowVM.ToolWindows.Add(tuple);
                    comments.Owner = Helper.GetMainWindow();
                    comments.ShowWindow();
                }
                else if (tuple.Item2.Closed)
                {
                    // A closed comments window is brought back through the same wrapper, keeping
                    // its place in the list.
                    tuple.Item2.RecreatToolWindow();
                }
                else
                {
                    // An open comments window is only shown again; no new control or binding is
                    // created.
                    tuple.Item2.ShowWindow();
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
    }
}
