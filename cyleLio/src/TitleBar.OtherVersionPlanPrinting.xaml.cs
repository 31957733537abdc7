/*
 * Builds two landscape print documents for the title bar. One draws a single page of captured
 * viewer images with captions, logos and footers. The other lays plan comment text out as rows and
 * spreads them across as many pages as needed. All drawing happens in PrintPage handlers, so the
 * view model, global settings and resource strings are read when printing runs, not when the
 * document is built. Both handlers get their drawable area from MarginBounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using System.Windows.Media.Media3D;
using devDept.Graphics;
using devDept.Geometry;
using cyleLio.View;
using cyleLio.Core.Model.View;
using cyleLio.Core.Model;
using cyleLio.Core.Model.View.Layout;
using cyleLio.Core.Model.ThreeShape;
using cyleLio.Core.Model.Axes;
using devDept.Eyeshot;
using System.Drawing.Printing;
using cyleLio.Core;
using cyleLio.SDK.Eyeshot.devDept.Eyeshot;
using cyleLio.Common;
using System.Windows.Media.Effects;
using cyleLio.Core.Model.Enum;
using System.Resources;
using cyleLio.Core.Model.View.Wax;
using cyleLio.Core.Model.View.Wax.LandMark;
using System.Windows.Controls.Primitives;
using cyleLio.View.ModelViewer.Mask;
using cyleLio.View.ExternalUI;
using cyleLio.UndoRedo.Manager;
using cyleLio.View.ModelViewer;
using cyleLio.View.ModelViewer.Mask.Landmark;
using cyleLio.View.ModelViewer.Mask.Segmentation;
using cyleLio.View.ExternalUI.Splint;
using cymeTo.Presentation.View.Views;
using System.IO;
using cymeTo.Algorithm3D;
using cymeTo.ThirdPartyCheck;
using cymeTo.MethodAlgorithm;
using cyleLio.View.ExternalUI.RibbonGallery;
using cyleLio.Core.Model.Sync;
using cyleLio.Core.Model.Plan;
using cyleLio.Core.Model.Const;
using cyleLio.Core.Model.ToothAxes;
using cyleLio.Core.Model.Color;
using cyleLio.View.ModelViewer.Wax;
using System.Collections.Concurrent;
using cyleLio.Common.SDK.Aspose;
using cyleLio.Properties;

namespace cyleLio
{
    /// <summary>
    /// Interaction logic for TitleBar.xaml
    /// </summary>
    public partial class TitleBar : UserControl
    {
        #region Prt
        /// <summary>
        /// 打印
        /// </summary>
        private PrintDocument print()
        {
            // Only the top and left margins are zeroed, and no HasMorePages is set, so this
            // document always prints exactly one page.
            PrintDocument document = new PrintDocument();

            document.DefaultPageSettings.Landscape = true;
            document.DefaultPageSettings.Margins.Top = 0;
            document.DefaultPageSettings.Margins.Left = 0;
            document.PrintPage += (o, e) =>
            {
                Graphics g = e.Graphics;
                RectangleF rect = MarginBounds(document);

                Bitmap bitmap;
                Bitmap LeftLogo;
                Bitmap RightLogo;
                Bitmap SerialLogo;
                Bitmap ComparePicture;

                //动画仿真相机
                devDept.Eyeshot.Camera camera = new devDept.Eyeshot.Camera();
                // The camera is saved before GetPrintImages and restored right after it, so the
                // on-screen view ends up as it was before the capture.
                VM.DentureViewerVM.ActiveViewportLayout.SaveView(out camera);   //视图

                // The scale passed to GetPrintImages depends on the gallery view mode: Composite
                // uses 1, Dual and Occlusal use 0.6, and every other mode uses 0.3.
                double zoom;
                if (Helper.GetMainWindow().wa.VM.GalleryViewMode == GalleryViewMode.Composite)
                {
                    zoom = 1;
                }
                else if (Helper.GetMainWindow().wa.VM.GalleryViewMode == GalleryViewMode.Dual ||
                         Helper.GetMainWindow().wa.VM.GalleryViewMode == GalleryViewMode.Occlusal)
                {
                    zoom = 0.6;
                }
                else
                {
                    zoom = 0.3;
                }

                GetPrintImages(zoom, out bitmap, out LeftLogo, out RightLogo, out SerialLogo, out ComparePicture);
                VM.DentureViewerVM.ActiveViewportLayout.RestoreView(camera);

                // The first row holds three images side by side, each a third of the margin width,
                // with height kept at the 188:375 ratio by integer math. For example, a width of
                // 1000 gives 333 wide and 333*188/375 = 166 high. The top is fixed at 180,
                // whatever rect.Top is.
                float imageLeft = rect.Left;
                float imageTop = 180;
                int imageWidth = (int)rect.Width / 3;
                int imageHeight = imageWidth * 188 / 375;

                g.DrawImage(bitmap, imageLeft, imageTop, imageWidth, imageHeight);
                g.DrawImage(LeftLogo, imageLeft + imageWidth, imageTop, imageWidth, imageHeight);
                g.DrawImage(RightLogo, imageLeft + imageWidth * 2, imageTop, imageWidth, imageHeight);

                int imageMargin = 30;
                // The second row is 1.5 times larger and right-aligned to the margin. With the
                // numbers above, the images become 499 by 249, left becomes rect.Left + 1000 -
                // 998, and top becomes 180 + 249 + 30 = 459, because the already scaled height is
                // added.
                imageWidth = (int)(imageWidth * 1.5);
                imageHeight = (int)(imageHeight * 1.5);
                imageLeft = rect.Width - imageWidth * 2 + rect.Left;
                imageTop = imageTop + imageHeight + imageMargin;

                g.DrawImage(SerialLogo, imageLeft, imageTop, imageWidth, imageHeight);
                g.DrawImage(ComparePicture, imageLeft + imageWidth, imageTop, imageWidth, imageHeight);

                Font titleFont = new Font("Microsoft Yahei UI", 12);
                Font font = new Font("Microsoft Yahei UI", 8); //默认脚标字号
                System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                // The step caption shows the current StepIndex over the step count minus one.
                string strStep = string.Format("{0} {1} {2}/{3}", Rs.GetStringValue(string.Format("@85667", "@5012")), Rs.GetStringValue("@5956"), VM.DentureViewerVM.StepIndex, VM.Plan.Steps.Count - 1);
                PointF pos = rect.Location;
                SizeF sizefStep = g.MeasureString(strStep, font);
                g.DrawString(strStep, font, brush, pos);

                string strDoctor = string.Format("{0} {1}", Rs.GetStringValue("@85100"), VM.Plan.PatientName.ToString(GlobalManager.AppSettings.Movie.PatientDisplayMode));
                // The patient and doctor lines are indented 20 units. Each line is moved down by
                // the measured height of the line above it.
                pos.X += 20.0f;
                pos.Y += sizefStep.Height;
                SizeF sizefDoctor = g.MeasureString(strDoctor, font);
                g.DrawString(strDoctor, font, brush, pos);

                string strDoctorInfo = string.Format("{0} {1}", Rs.GetStringValue("@85103"), GlobalManager.AppSettings.Movie.DoctorName);
                pos.Y += sizefDoctor.Height;
                g.DrawString(strDoctorInfo, font, brush, pos);

                //底部标识
                System.Drawing.Image img = System.Drawing.Image.FromStream(Application.GetResourceStream(new Uri("/cyleLio;component/Images/pic15.png", UriKind.Relative)).Stream);
                // The resource image is drawn at its own size, flush with the top-right corner of
                // the margin area.
                g.DrawImage(img, rect.Right - img.Width, rect.Top);

                string strBottomLeft = Rs.GetStringValue("@BottomLeft");
                SizeF sizefBottomLeft = g.MeasureString(strBottomLeft, titleFont);
                // The two footers sit on the bottom margin edge. The left one uses the 12pt font
                // and the right one the 8pt font, and each is placed by its measured size.
                g.DrawString(strBottomLeft, titleFont, brush, rect.Location.X, rect.Bottom - sizefBottomLeft.Height);

                string strBottomRight = Rs.GetStringValue("@5890");
                SizeF sizefBottom = g.MeasureString(strBottomRight, font);
                g.DrawString(strBottomRight, font, brush, rect.Right - sizefBottom.Width, rect.Bottom - sizefBottom.Height);
            };
            return document;
        }

        /// <summary>
        /// 打印
        /// </summary>
        private PrintDocument PrintDocument()
        {
            // firstPage, rows and rowIndex are captured by the handler, so they persist from one
            // PrintPage call to the next. This lets later pages continue where the previous page
            // stopped.
            PrintDocument document = new PrintDocument();
            bool firstPage = true;
            // Each row pairs its text with a flag. True selects the bold 12pt heading font; false
            // selects the 10pt body font.
            List<Tuple<string, bool>> rows = new List<Tuple<string, bool>>();
            int rowIndex = 0;      //记录当前行

            document.DefaultPageSettings.Landscape = true;
            document.PrintPage += (o, e) =>
            {
                Graphics g = e.Graphics;
                RectangleF rect = MarginBounds(document);

                Font LeadingFont = new Font("Microsoft Yahei UI", 12, System.Drawing.FontStyle.Bold);
                Font CommonFont = new Font("Microsoft Yahei UI", 10);
                System.Drawing.Brush Brush = System.Drawing.Brushes.Black;
                float rowMargin = 4;

                // The rows are built only once, on the first page, because wrapping the comments
                // needs the page Graphics and the margin width.
                if (firstPage)
                {
                    firstPage = false;

                    rows.Add(new Tuple<string, bool>(Rs.GetStringValue("@5783"), true));

                    StructuredPersonName patientName = VM.Plan.PatientName;
                    rows.Add(new Tuple<string, bool>(string.Format("{0} {1}", Rs.GetStringValue("@85100"), patientName.ToString(GlobalManager.AppSettings.Movie.PatientDisplayMode)), false));
                    rows.Add(new Tuple<string, bool>(string.Format("{0} {1}", Rs.GetStringValue("@85103"), GlobalManager.AppSettings.Movie.DoctorName), false));
                    // Empty rows act as spacers between sections and are drawn as fixed-height
                    // gaps below.
                    rows.Add(new Tuple<string, bool>(string.Empty, false));

                    rows.Add(new Tuple<string, bool>(string.Format("{0} {1}", Rs.GetStringValue("@5889"), VM.Plan.Record.DoctorCommentTime), true));
                    if (!string.IsNullOrEmpty(VM.Plan.Record.DoctorComment))
                    {
                        // WrapText splits the comment into lines that fit the margin width. If a
                        // comment is null or empty, only its heading row is added.
                        foreach (var s in WrapText(g, CommonFont, VM.Plan.Record.DoctorComment, (int)rect.Width))
                        {
                            rows.Add(new Tuple<string, bool>(s, false));
                        }
                    }
                    rows.Add(new Tuple<string, bool>(string.Empty, false));

                    rows.Add(new Tuple<string, bool>(string.Format("{0} {1}", Rs.GetStringValue("@5856"), VM.Plan.Record.CompanyCommentTime), true));
                    if (!string.IsNullOrEmpty(VM.Plan.Record.CompanyComment))
                    {
                        foreach (var s in WrapText(g, CommonFont, VM.Plan.Record.CompanyComment, (int)rect.Width))
                        {
                            rows.Add(new Tuple<string, bool>(s, false));
                        }
                    }
                    rows.Add(new Tuple<string, bool>(string.Empty, false));
                }

                // Each page starts at the top margin, and rowIndex carries over from the previous
                // page.
                float top = rect.Top;

                while (rowIndex < rows.Count)
                {
                    Font font;
                    if (rows[rowIndex].Item2)
                    {
                        font = LeadingFont;
                    }
                    else
                    {
                        font = CommonFont;
                    }
                    float rowHeight;
                    // An empty row gets a fixed height of 20 instead of a measured height.
                    if (!string.IsNullOrEmpty(rows[rowIndex].Item1))
                    {
                        rowHeight = g.MeasureString(rows[rowIndex].Item1, font).Height;
                    }
                    else
                    {
                        rowHeight = 20;
                    }
                    // The row is drawn before any bottom check, so a row that starts above the
                    // bottom margin is printed whole even if it runs past it.
                    g.DrawString(rows[rowIndex].Item1, font, Brush, rect.Left, top);

                    rowIndex++;
                    top += rowHeight + rowMargin;

                    // Once the next row's top reaches the bottom, the page ends. More pages are
                    // requested only if rows remain. For example, with 40 rows and 25 fitting,
                    // page one stops at rowIndex 25 and page two starts at row 25.
                    if (top >= rect.Bottom)
                    {
                        e.HasMorePages = (rowIndex < rows.Count);
                        return;
                    }
                }
                // Reaching here means every row has been drawn, so this sets HasMorePages to false
                // and printing ends.
                e.HasMorePages = (rowIndex < rows.Count);
            };
            return document;
        }
        #endregion
    }
}
