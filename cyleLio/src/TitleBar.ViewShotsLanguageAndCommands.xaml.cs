/*
 * Part of the TitleBar user control that turns work-area panels and 3D viewports into bitmaps and
 * prints them, one page per picture. It also refreshes the patient, solution, comment, summary and
 * step views after a language switch, and checks the menu item of the current culture once the
 * control is initialized. Other members stamp text and a logo onto a bitmap and return its raw
 * pixels, or copy the program into a per-instance folder and start that copy. The print, page
 * setup and user settings command handlers live here; print and upload are enabled only once the
 * viewer has a Step.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Utilities;
using cyleLio.View;
using Size = System.Drawing.Size;
using Image = System.Drawing.Image;
namespace cyleLio
{
    /// <summary>
    /// TitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class TitleBar : UserControl
    {
        #region 私有方法
        /// <summary>
        /// 截取视图控件内容
        /// </summary>
        /// <param name="viewPanel">视图控件</param>
        /// <returns>位图数组</returns>
        BitmapSource[] RenderViewShot(Grid viewPanel)
        {
            // Actual sizes are cut to whole pixels, so a panel 800.6 units wide gives an 800-pixel
            // bitmap.
            var size = new Size((int)viewPanel.ActualWidth, (int)viewPanel.ActualHeight);
            //在画布上，将视觉对象（如 DrawingVisual 对象）绘制为位图。
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(size.Width, size.Height, 96, 96, System.Windows.Media.PixelFormats.Default);
            // Rendering at 96 DPI maps one device-independent unit to one pixel. The single bitmap
            // goes into a one-element array so PrintContent can treat it like the multi-viewport
            // result of RenderViewShot2.
            renderTargetBitmap.Render(viewPanel);
            return new BitmapSource[] { renderTargetBitmap };
        }

        /// <summary>
        /// 截取当前模型视口内容
        /// </summary>
        /// <param name="viewPanel">视口容器</param>
        /// <returns>RenderTargetBitmap</returns>
        BitmapSource[] RenderViewShot2(Grid viewPanel)
        {
            // One slot per viewport layout; slots the chosen mode does not fill stay null, and
            // PrintContent skips null slots.
            BitmapSource[] renderTargetBitmaps;

            Bitmap[] bitmaps;

            //所有视口
            renderTargetBitmaps = new BitmapSource[this.VM.DentureViewerVM.AllViewportLayouts.Count];
            // The layout mode of the main window's work area decides which viewports are captured
            // and how many slots get filled.
            switch (Helper.GetMainWindow().wa.VM.GalleryViewMode)
            {
                case GalleryViewMode.Single:
                    // Single mode captures only the active viewport into slot 0, even when several
                    // layouts exist.
                    renderTargetBitmaps[0] = BitmapHelper.ChangeBitmapToBitmapSource(this.VM.DentureViewerVM.ActiveViewportLayout.RenderToBitmap(1, false));
                    break;
                case GalleryViewMode.Dual:
                case GalleryViewMode.Occlusal:
                    // Dual and Occlusal capture every layout in list order, one bitmap per slot.
                    for (int i = 0; i < this.VM.DentureViewerVM.AllViewportLayouts.Count; i++)
                        renderTargetBitmaps[i] = BitmapHelper.ChangeBitmapToBitmapSource(this.VM.DentureViewerVM.AllViewportLayouts[i].RenderToBitmap(1, false));
                    break;
                case GalleryViewMode.Composite:
                    // RenderDentureViews fills five bitmaps through out parameters, so this array,
                    // sized by the layout count, needs at least five entries or the call throws
                    // IndexOutOfRangeException.
                    bitmaps = new Bitmap[this.VM.DentureViewerVM.AllViewportLayouts.Count];
                    RenderDentureViews(1, out bitmaps[0], out bitmaps[1], out bitmaps[2], out bitmaps[3], out bitmaps[4]);
                    for (int i = 0; i < bitmaps.Length; i++)
                        renderTargetBitmaps[i] = BitmapHelper.ChangeBitmapToBitmapSource(bitmaps[i]);
                    break;
                default:
                    // Any other mode leaves every slot null, so printing the current view puts
                    // nothing on paper.
                    break;
            }
            return renderTargetBitmaps;
        }

        /// <summary>
        /// Re-reads culture-dependent text into the open views after the language has changed. Any
        /// exception is swallowed, so a failure stops the remaining refreshes with no message.
        /// </summary>
        public void LanguageChange()
        {
            try
            {
                // Nothing is refreshed while there is no main window or no patient control.
                var mainWindow = Helper.GetMainWindow();
                if (mainWindow != null)
                {
                    //患者信息
                    if (mainWindow.patientControl != null)
                    {
                        //刷新患者病例简介自检查内容
                        mainWindow.VM.DentureViewerVM.RefreshRecordParam();

                        //患者方案数据刷新
                        var item = VM.MainWindowVM.PatientSolutionsList.Where(o => o.IsChecked).SingleOrDefault();
                        //没有选中的方案时取反馈方案
                        if (item == null || item.step_id <= 0)
                            item = VM.MainWindowVM.FeedBackSolutionsList.Where(o => o.IsChecked).SingleOrDefault();
                        // Uses the step id of the checked patient solution, else of the checked
                        // feedback solution, else 0. SingleOrDefault throws when more than one is
                        // checked, which ends the whole refresh through the empty catch.
                        VM.MainWindowVM.RefreshSolutionList(item == null ? 0 : item.step_id);

                        // Patient details are reloaded only when a patient is loaded.
                        if (Helper.PatientInfo != null)
                            mainWindow.RefreshPatientInformatiom(Helper.PatientInfo.id);

                        //修改状态
                        CommentsViewControl commentsViewControl = null;
                        // The comments view is expected as the first child of grid_comments; the
                        // as-cast gives null for any other control, and then that refresh is
                        // skipped.
                        if (mainWindow.wa.viewportLayouts.grid_comments.Children.Count > 0)
                            commentsViewControl = mainWindow.wa.viewportLayouts.grid_comments.Children[0] as CommentsViewControl;
                        if (commentsViewControl != null)
                            commentsViewControl.InitCommentInfo();
                        //刷新右侧简介信息
                        mainWindow.wa.viewportLayouts.summary_control.InitSummaryInfo();

                        //刷新台阶条
                        StageTreatInfoView steptable = null;
                        // The play bar's step-table grid holds the ToothDataTable; only a
                        // StageTreatInfoView in the first slot of its step table is refreshed.
                        ToothDataTable toothTable = mainWindow.VM.DentureViewerVM.toothDataTable;
                        if (toothTable != null && toothTable.step_table.Children.Count > 0)
                            steptable = toothTable.step_table.Children[0] as StageTreatInfoView;
                        if (steptable != null)
                            steptable.RefreshTreateInfo();
                    }
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Runs the base handler first, then checks the language menu item that matches the saved
        /// culture.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Only zh-CN and en-US are matched; any other culture leaves both items unchecked.
            switch (GlobalManager.AppSettings.CultureInfo.Name)
            {
                case "zh-CN":
                    this.miChinese.IsChecked = true;
                    break;
                case "en-US":
                    this.miEnglish.IsChecked = true;
                    break;
            }
        }

        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var titleBar = (TitleBar)d;
        }
        #endregion 私有方法

        #region 事件方法
        /// <summary>
        /// 图片合成添加图片及文字信息
        /// </summary>
        byte[] CompositeImagNEW(Bitmap backicon, Image mainicon, Font nameFont, Font logoFont, Brush Brush, string patientName, string ProjectNum, string stepInfo, string model, string version)
        {
            // Draws straight onto backicon, so the caller's bitmap is changed in place; the
            // Graphics object is released in finally even if drawing throws.
            Graphics g = Graphics.FromImage(backicon);
            System.Drawing.SizeF logoFontSize = new System.Drawing.SizeF();
            System.Drawing.SizeF nameFontSize = new System.Drawing.SizeF();
            System.Drawing.Imaging.BitmapData data = default;
            try
            {
                //左上角患者姓名
                if (!string.IsNullOrEmpty(patientName))
                    g.DrawString(patientName, logoFont, Brush, 0, 0);

                // Reset so a missing project number leaves no width from an earlier measurement.
                logoFontSize = Size.Empty;
                //右上角编号
                if (!string.IsNullOrEmpty(ProjectNum))
                {
                    logoFontSize = g.MeasureString(ProjectNum, logoFont);
                    // Right-aligned: x is the bitmap width minus the text width, e.g. 1000 - 120 =
                    // 880.
                    g.DrawString(ProjectNum, logoFont, Brush, backicon.Width - logoFontSize.Width, 0);
                }

                //左下角文字放到下边
                logoFontSize = g.MeasureString(model, logoFont);
                g.DrawString(model, logoFont, Brush, 0, backicon.Height - logoFontSize.Height);
                nameFontSize = g.MeasureString(stepInfo, nameFont);
                g.DrawString(stepInfo, nameFont, Brush, 0, backicon.Height - logoFontSize.Height - nameFontSize.Height);

                //小图：logo图
                g.DrawImage(mainicon, backicon.Width - mainicon.Width, (backicon.Height - mainicon.Height));

                //版本号放到最下方
                logoFontSize = g.MeasureString(version, nameFont);
                // Centered on the bottom edge: x = (1000 - 200) / 2 = 400 for a 200-wide version
                // string on a 1000-wide bitmap.
                g.DrawString(version, nameFont, Brush, (backicon.Width - logoFontSize.Width) / 2, backicon.Height - logoFontSize.Height);

                // Locking as Format32bppRgb gives 4 bytes per pixel, and such rows need no
                // padding, so width * height * 4 covers the whole buffer; a 1000x800 image yields
                // 3,200,000 bytes.
                data = backicon.LockBits(new Rectangle(0, 0, backicon.Width, backicon.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
                byte[] bits = new byte[backicon.Width * backicon.Height * 4];
                Marshal.Copy(data.Scan0, bits, 0, bits.Length);
                backicon.UnlockBits(data);
                return bits;
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }
        }

        /// <summary>
        /// 复制程序文件到临时目录并启动
        /// </summary>
        void StartCopiedProgram()
        {
            // The application folder is taken from the executing assembly's location by cutting at
            // the last directory separator.
            string appPath = Assembly.GetExecutingAssembly().Location;
            string appDirectory = appPath.Substring(0, appPath.LastIndexOf(Path.DirectorySeparatorChar));
            // The target is the parent of the application folder; it is created if missing.
            string targetDirectory = Path.Combine(Path.Combine(new string[] { appDirectory.Substring(0, appDirectory.LastIndexOf(Path.DirectorySeparatorChar)) }), "");
            if (!Directory.Exists(targetDirectory))
                Directory.CreateDirectory(targetDirectory);
            // Each run copies into a subfolder named by _instanceId, one level above the
            // application folder.
            targetDirectory = Path.Combine(targetDirectory, _instanceId.ToString());
            if (!Directory.Exists(targetDirectory))
                Directory.CreateDirectory(targetDirectory);

            string path = Path.Combine(targetDirectory, "");
            // Copies overwrite files left by an earlier run in the same instance folder.
            File.Copy(Path.Combine(appDirectory, ""), path, true);
            path = Path.Combine(targetDirectory, "");
            File.Copy(Path.Combine(appDirectory, ""), path, true);

            string appName = appPath.Substring(appPath.LastIndexOf(Path.DirectorySeparatorChar) + 1).Replace("", "");

            // The copied file is started through the shell, with its own folder as the working
            // directory.
            ProcessStartInfo start = new ProcessStartInfo(path);
            start.UseShellExecute = true;
            start.WorkingDirectory = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
            // Each value is UTF-8 then Base64 encoded; Base64 output holds no spaces or quotes, so
            // paths that contain them cannot split the argument line.
            start.Arguments = string.Concat(new string[]
            {
                "",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(targetDirectory)),
                "",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(appDirectory)),
                "",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(appName)),
                "",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(_instanceId.ToString()))
            });
            // Starts the copy and returns at once without waiting for it.
            Process.Start(start);
        }

        private void CanPrint_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Printing needs a loaded treatment step; the checks run in order, so a null VM or
            // viewer stops before Step is read.
            e.CanExecute = this.VM != null
                && this.VM.DentureViewerVM != null
                && this.VM.DentureViewerVM.Step != null;
        }
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Each entry says whether an item can be printed and whether it is preselected;
                // only the current 3D view is preselected, and only when an active viewport
                // exists.
                var dialog = new PrintDocumentSelectDialog() { Owner = Window.GetWindow(this) };
                // 当前3D视图
                dialog.PrintingItemInfos[PrintDocumentSelectDialog.PrintingItemInfo.CURRENT_VIEW] = new PrintDocumentSelectDialog.PrintingItemInfo
                {
                    IsPrintable = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.ActiveViewportLayout != null,
                    AskForPrinting = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.ActiveViewportLayout != null
                };
                // 当前X光
                dialog.PrintingItemInfos[PrintDocumentSelectDialog.PrintingItemInfo.IMAGE_GALLERY_VIEW] = new PrintDocumentSelectDialog.PrintingItemInfo
                {
                    IsPrintable = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.ActiveViewportLayout != null,
                    AskForPrinting = false,
                };
                // 患者病历
                dialog.PrintingItemInfos[PrintDocumentSelectDialog.PrintingItemInfo.PATIENT_MEDICAL_RECORD] = new PrintDocumentSelectDialog.PrintingItemInfo
                {
                    IsPrintable = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.Plan != null && this.VM.DentureViewerVM.Plan.Record != null,
                    AskForPrinting = false,
                };
                // 物理模型片
                dialog.PrintingItemInfos[PrintDocumentSelectDialog.PrintingItemInfo.PHYSICAL_MODELS_SLICING] = new PrintDocumentSelectDialog.PrintingItemInfo
                {
                    IsPrintable = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.Plan != null && this.VM.DentureViewerVM.Plan.Record != null,
                    AskForPrinting = false,
                };
                // 模型测量
                dialog.PrintingItemInfos[PrintDocumentSelectDialog.PrintingItemInfo.MODEL_MEASUREMENT] = new PrintDocumentSelectDialog.PrintingItemInfo
                {
                    IsPrintable = this.VM.DentureViewerVM != null && this.VM.DentureViewerVM.Plan != null,
                    AskForPrinting = false,
                };
                if (dialog.ShowDialog() == true)
                {
                    // After OK, every entry still marked AskForPrinting is printed in dictionary
                    // order.
                    foreach (var item in dialog.PrintingItemInfos)
                    {
                        if (!item.Value.AskForPrinting)
                            continue;
                        // Each item opens its own printer dialog inside PrintContent, so the user
                        // confirms once per item.
                        PrintContent(item.Key);
                    }
                }
            }
            catch (WebException ex)
            {
               
                // WebException is caught first so network failures get their own handling before
                // the general handler.
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
               
                Helper.ExceptionHandle(ex);
            }
        }
        /// <summary>
        /// Prints one item of the print dialog as a picture of the work-area panel that shows it:
        /// the 3D viewports for the current view, otherwise the photos, summary, measurement or
        /// clinical panel. Each picture goes on its own page.
        /// </summary>
        private void PrintContent(string key)
        {
            // Any key not matched below, including physical model slicing, captures the clinical
            // panel.
            var editor = Helper.GetMainWindow().wa.viewportLayouts;
            BitmapSource[] shots;
            if (key == PrintDocumentSelectDialog.PrintingItemInfo.CURRENT_VIEW)
                shots = RenderViewShot2(editor.layoutGrid);
            else if (key == PrintDocumentSelectDialog.PrintingItemInfo.IMAGE_GALLERY_VIEW)
                shots = RenderViewShot(editor.grid_photos);
            else if (key == PrintDocumentSelectDialog.PrintingItemInfo.PATIENT_MEDICAL_RECORD)
                shots = RenderViewShot(editor.grid_summary);
            else if (key == PrintDocumentSelectDialog.PrintingItemInfo.MODEL_MEASUREMENT)
                shots = RenderViewShot(editor.grid_insert_measure);
            else
                shots = RenderViewShot(editor.grid_clinical);

            var printDialog = new System.Windows.Controls.PrintDialog();
            // Cancelling the printer dialog prints nothing for this item.
            if (printDialog.ShowDialog() != true)
                return;
            // Page Setup's margins are in hundredths of an inch; WPF draws in 1/96 inch.
            Margins margins = this.VM.PageSettings.Margins;
            // Null slots from RenderViewShot2 are skipped; each picture is sent as a separate job
            // named by the key.
            foreach (BitmapSource shot in shots.Where(item => item != null))
            {
                var visual = new System.Windows.Media.DrawingVisual();
                using (var dc = visual.RenderOpen())
                    dc.DrawImage(shot, new Rect(margins.Left * 0.96, margins.Top * 0.96, shot.Width, shot.Height));
                printDialog.PrintVisual(visual, key);
            }
        }

        private void CanSeting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void PageSetup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var pageSetupDialog = new System.Windows.Forms.PageSetupDialog() { ShowHelp = true };
                // Editing a clone leaves the stored settings untouched unless the user confirms.
                pageSetupDialog.PageSettings = (PageSettings)this.VM.PageSettings.Clone();
                pageSetupDialog.AllowOrientation = false;
                pageSetupDialog.AllowPaper = false;
                // Each margin is set to 5 hundredths of an inch every time the dialog opens, so it
                // never starts from the margins chosen before.
                pageSetupDialog.PageSettings.Margins.Top = 5;
                pageSetupDialog.PageSettings.Margins.Bottom = 5;
                pageSetupDialog.PageSettings.Margins.Left = 5;
                pageSetupDialog.PageSettings.Margins.Right = 5;
                // Only OK replaces the view model's page settings with the edited copy.
                if (pageSetupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    this.VM.PageSettings = pageSetupDialog.PageSettings;

            }
            catch (WebException ex)
            {
               
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
               
                Helper.ExceptionHandle(ex);
            }
        }
        private void CanUserSetting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void UserSetting_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var objSettingsDialog = new SettingsDialog() { Owner = Window.GetWindow(this) };
                // PatientName goes first: the Settings change callback writes the name with it.
                objSettingsDialog.PatientName = StructuredPersonName.UnknownPersonName;
                // The dialog gets the shared settings instance together with the view model.
                objSettingsDialog.Settings = GlobalManager.AppSettings;
                objSettingsDialog.VM = this.VM;
                if (objSettingsDialog.ShowDialog() == true)
                {
                    // Settings are written out only when the dialog returns true.
                    GlobalManager.AppSettings.SaveSettings();
                }
            }
            catch (WebException ex)
            {
               
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
               
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanUpload_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same gate as printing: upload needs a view model, a viewer and a loaded
            // step.
            e.CanExecute = this.VM != null
                && this.VM.DentureViewerVM != null
                && this.VM.DentureViewerVM.Step != null;

        }
        #endregion 事件方法
    }

}
