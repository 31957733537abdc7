using System;
using System.Drawing.Printing;
using System.Windows;
using cyleLio.Core.Common;
using cyleLio.Properties;

namespace cyleLio
{
#region 타이틀바
    public partial class TitleBar : System.Windows.Controls.UserControl
    {
        #region 인쇄
        /// <summary>
        /// Nothing is printed if the user cancels the printer dialog, because the page handler and
        /// preview are only set up on OK.
        /// </summary>
        private void MenuItem_Print(object sender, RoutedEventArgs args)
        {
            var document = new System.Drawing.Printing.PrintDocument();
            document.PrinterSettings.Copies = 1;
            document.DocumentName = Rs.GetStringValue("SelectMode_Export");
            // With OriginAtMargins true, the Graphics origin sits at the top-left margin, so
            // drawing coordinates start inside the margins set in File > Page Setup.
            document.OriginAtMargins = true;
            document.DefaultPageSettings.Margins = VM.PageSettings.Margins;

            var dlg = new System.Windows.Forms.PrintDialog
            {
                AllowSomePages = true,
                Document = document,
            };

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                dlg.PrintToFile = true;

                // The handler never sets HasMorePages, which defaults to false, so each render
                // produces exactly one page. The viewport bitmap and fonts are rebuilt every time
                // the page is rendered.
                document.PrintPage += (o, e) =>
                {
                    System.Drawing.Graphics g = e.Graphics;
                    System.Drawing.RectangleF rect = GetPrintArea(document);
                    string fontString;
                    System.Drawing.Bitmap renderImage;
                    System.Drawing.Font fontLabel, fontPlanName;
                    System.Drawing.Brush brush;
                    string stepInfo;
                    System.Drawing.PointF pt;
                    System.Drawing.SizeF fSize;

                    //image
                    renderImage = VM.DentureViewerVM.ActiveViewportLayout.RenderToBitmap(1.0, false);

                    // Fits the image inside rect without distortion. With an 800x600 image and a
                    // 600x400 rect, 1.33 <= 1.5, so the image fills the height, its width is
                    // 400*800/600 = 533.3, and it is centred with a 33.3 left offset.
                    if ((float)renderImage.Width / renderImage.Height <= rect.Width / rect.Height)
                    {
                        float imageWidth = rect.Height * renderImage.Width / renderImage.Height;
                        g.DrawImage(renderImage, rect.Left + (rect.Width - imageWidth) / 2, rect.Top, imageWidth, rect.Height);
                    }
                    else
                    {
                        // A relatively wider image fills the width instead, and its height is
                        // centred vertically.
                        float imageHeight = rect.Width * renderImage.Height / renderImage.Width;
                        g.DrawImage(renderImage, rect.Left, rect.Top + (rect.Height - imageHeight) / 2, rect.Width, imageHeight);
                    }

                    fontPlanName = new System.Drawing.Font("Segoe UI", 12);
                    fontLabel = new System.Drawing.Font("Segoe UI", 8);
                    brush = System.Drawing.Brushes.Black;

                    //STEP
                    stepInfo =
                        string.Format(
                            "{0}({1}) : {2}/{3}",
                            Rs.GetStringValue(string.Format("Result_{0}", "Step")),
                            Rs.GetStringValue("Result_Progress"),
                            VM.DentureViewerVM.StepIndex, VM.Plan.Steps.Count -1);

                    // Text starts at the area's top-left, drawn over the image.
                    pt = rect.Location;
                    fSize = g.MeasureString(stepInfo, fontLabel);
                    g.DrawString(stepInfo, fontLabel, brush, pt);

                    //환자명
                    fontString = string.Format("{0} : {1}", Rs.GetStringValue("Print_PatientName"),
                        VM.Plan.PatientName.ToString(GlobalManager.AppSettings.Movie.PatientDisplayMode));

                    // The patient and doctor lines are indented 20 units, and each drops by the
                    // height measured for the line above it.
                    pt.X += 20;
                    pt.Y += fSize.Height;

                    fSize = g.MeasureString(fontString, fontLabel);
                    g.DrawString(fontString, fontLabel, brush, pt);

                    //치과의사명
                    fontString = string.Format("{0} : {1}", Rs.GetStringValue("Print_DoctorName"), GlobalManager.AppSettings.Movie.DoctorName);

                    // fSize still holds the patient line's measurement, which sets the gap before
                    // the doctor line.
                    pt.Y += fSize.Height;
                    g.DrawString(fontString, fontLabel, brush, pt);

                    //로고
                    Uri resourceUri = new Uri(".Resources/MainWindow/iFace_logo_title_x2.png", System.UriKind.Relative);
                    System.Windows.Resources.StreamResourceInfo streamInfo = Application.GetResourceStream(resourceUri);
                    var Image = System.Drawing.Image.FromStream(streamInfo.Stream);

                    // Subtracting the logo width from rect.Right puts the logo in the top-right
                    // corner.
                    g.DrawImage(Image, rect.Right - Image.Width, rect.Top);

                    //회사명
                    fontString = Rs.GetStringValue("Main_CompanyName");

                    fSize = g.MeasureString(fontString, fontPlanName);

                    // The measured height anchors the company name to the bottom edge, in the
                    // larger 12-point font.
                    g.DrawString(fontString, fontPlanName, brush, rect.Location.X, rect.Bottom - fSize.Height);

                    fontString = Rs.GetStringValue("Main_Copyright");

                    fSize = g.MeasureString(fontString, fontLabel);

                    g.DrawString(fontString, fontLabel, brush, rect.Right - fSize.Width, rect.Bottom - fSize.Height);
                };

                // The preview dialog triggers the PrintPage rendering; printing happens from
                // within the preview.
                var preview = new System.Windows.Forms.PrintPreviewDialog();
                preview.Document = document;
                preview.ShowDialog();
            }
        }
        #endregion
    }

}
#endregion
