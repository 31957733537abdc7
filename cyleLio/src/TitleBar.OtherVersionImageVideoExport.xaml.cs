/*
 * Prints the current treatment plan through a Windows Forms print dialog, and exports every plan
 * step as a GIF or AVI animation. Export moves the denture viewer through each step and renders
 * that step to a 1300x700 PNG in a temporary "Animation" folder. Each PNG holds the viewport
 * snapshots, laid out by gallery mode, plus a logo and captions. The PNGs are then read back in
 * step order and encoded with ImageMagick or OpenCV, and the viewer's step index is put back
 * afterwards.
 */
using cyleLio.Common;
using cyleLio.Properties;
using cyleLio.View.ToothStagingViewControl;
using cyleLio.Windows.Data;
using ImageMagick;
using OpenCvSharp;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DialogResult = System.Windows.Forms.DialogResult;
using PrintDialog = System.Windows.Forms.PrintDialog;

namespace cyleLio
{
    public partial class TitleBar : UserControl
    {
        private void PrintCanvas()
        {
            PrintDialog dialog = new PrintDialog();
            dialog.AllowPrintToFile = false;

            PrintDocument document = new PrintDocument();

            document.DefaultPageSettings = VM.PageSettings;
            document.DefaultPageSettings.Landscape = true;

            var converter = new PlanToAlignInfoConverter();

            // The plan is converted to alignment info first; when the conversion yields null the
            // method returns before the print dialog is ever shown.
            DentalAlignInfo alignInfo = (DentalAlignInfo) converter.Convert(VM.Plan, typeof(object), null, DataConfig.CultureInfo);
            if (null == alignInfo) return;

            // The print rectangle is computed once here and captured by the page handler below, so
            // every PrintPage call draws into the same area.
            var rect = GetPrintRect(document);

            // HasMorePages is never set in the handler, so it keeps its default of false and the
            // document prints as a single page.
            document.PrintPage += delegate(object sender1, PrintPageEventArgs e1)
            {
                this.RenderToPrintingContext(e1, alignInfo, rect);
            };

            dialog.Document = document;

            // Printing starts only when the user confirms the dialog; a cancel leaves the document
            // unprinted.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                document.Print();
            }
        }
        private RenderTargetBitmap Render(Visual panel, int width, int height)
        {
            // At 96 DPI one device-independent unit maps to one pixel, so width and height are
            // exact pixel sizes.
            RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(panel);
            return rtb;
        }
        private void SaveRenderTargetBitMapToPNG(BitmapSource rtb, Stream stream)
        {            
            // Encodes one frame into the caller's stream; the stream is neither flushed nor closed
            // here, so the caller owns it.
            PngBitmapEncoder pbe = new PngBitmapEncoder() { Frames = { BitmapFrame.Create(rtb) } };
            pbe.Save(stream);
        }
        private void RenderToPng(string filePath)
        {
            // Every exported frame uses a fixed 1300x700 canvas, which matches the default video
            // size in SaveAnimated.
            int width = 1300, height = 700, imageWidth = 0, imageHeight = 0;
            BitmapSource[] images = GetViewportImages(Helper.GetMainWindow().wa.viewportLayouts.layoutGrid);
            // images[0] is read unconditionally, so the layout grid must yield at least one image;
            // all images are scaled with this first image's height-to-width ratio.
            double whRatio = images[0].Height / images[0].Width;
            DrawingVisual dv = new DrawingVisual();
            // The file is opened before drawing and disposed in the finally block, even if
            // rendering throws.
            Stream stream = IOHelper.CreateFileStream(filePath);
            try
            {
                using (DrawingContext dc = dv.RenderOpen())
                {
                    dc.DrawRectangle(Brushes.White, null, new System.Windows.Rect(0, 0, width, height));
                    double left, top;
                    GalleryViewMode viewMode = Helper.GetMainWindow().wa.VM.GalleryViewMode;
                    switch (viewMode)
                    {
                        case GalleryViewMode.Single:
                            // Single mode centres one image, narrowed to the canvas width if
                            // needed; a 1000x500 image stays 1000x500 and lands at (150, 100).
                            imageWidth = images[0].Width > width ? width : (int)images[0].Width;
                            imageHeight = (int)(imageWidth * whRatio);
                            dc.DrawImage(images[0], new System.Windows.Rect((width - imageWidth) / 2, (height - imageHeight) / 2, imageWidth, imageHeight));
                            break;
                        case GalleryViewMode.Occlusal:
                        case GalleryViewMode.Dual:
                            // The two images sit side by side, each at most half the canvas; an
                            // 800x400 pair gives 1600 > 1300, so each becomes 650x325 with left 0
                            // and top 187.
                            imageWidth = images[0].Width * 2 > width ? width / 2 : (int)images[0].Width;
                            imageHeight = (int)(imageWidth * whRatio);
                            left = (width - imageWidth * 2) / 2;
                            top = (height - imageHeight) / 2;
                            dc.DrawImage(images[0], new System.Windows.Rect(left, top, imageWidth, imageHeight));
                            dc.DrawImage(images[1], new System.Windows.Rect(imageWidth + left, top, imageWidth, imageHeight));
                            // Only Dual mode adds captions; each one is centred over its half and
                            // placed one text height below the top edge.
                            if (Helper.GetMainWindow().wa.VM.GalleryViewMode == GalleryViewMode.Dual)
                            {
                                FormattedText topViewText = new FormattedText(Rs.Instance.GetString("TopView"),
                                   DataConfig.CultureInfo, FlowDirection.LeftToRight, CreateTypeface(),
                                   25, Brushes.Black);
                                FormattedText frontViewText = new FormattedText(Rs.Instance.GetString("FrontView"),
                                   DataConfig.CultureInfo, FlowDirection.LeftToRight, CreateTypeface(),
                                   25, Brushes.Black);
                                dc.DrawText(topViewText, new System.Windows.Point(left + (imageWidth - topViewText.Width) / 2, topViewText.Height));
                                dc.DrawText(frontViewText, new System.Windows.Point(left + imageWidth + (imageWidth - frontViewText.Width) / 2, frontViewText.Height));
                            }
                            break;
                        case GalleryViewMode.Composite:
                            // Composite uses rows of up to three images; if three widths overflow
                            // the canvas, each image is narrowed to a third of it.
                            imageWidth = images[0].Width * 3 > width ? width / 3 : (int)images[0].Width;
                            imageHeight = (int)(imageWidth * whRatio);
                            left = (width - imageWidth * 3) / 2;
                            top = (height - imageHeight * 2) / 2;
                            for (int i = 0; i < images.Length; i++)
                            {
                                // From the fourth image on, the row is re-centred for two images,
                                // and its top mirrors the first row's top margin at the bottom.
                                // With 400x300 images, row one starts at (50, 50) and row two at
                                // (250, 350); i % 3 then gives columns 0 and 1.
                                if (i == 3)
                                {
                                    left = (width - imageWidth * 2) / 2;
                                    top = height - top - imageHeight;
                                }
                                dc.DrawImage(images[i], new System.Windows.Rect(left + (i % 3) * imageWidth, top, imageWidth, imageHeight));
                            }
                            break;
                    }

                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    // The logo comes from the application's packaged resources and is drawn at its
                    // natural size in the bottom-right corner.
                    logo.StreamSource = Application.GetResourceStream(new Uri("Resources/logo.png", UriKind.Relative)).Stream;
                    logo.EndInit();
                    dc.DrawImage(logo, new System.Windows.Rect(width - logo.Width, height - logo.Height, logo.Width, logo.Height));

                    FormattedText selectedText = new FormattedText(Rs.Instance.GetString("TreatmentStep"),
                       DataConfig.CultureInfo, FlowDirection.LeftToRight, CreateTypeface(),
                       14, Brushes.Black);
                    // The step label sits flush with the bottom-left corner, and the grey plan
                    // title is stacked directly above it.
                    dc.DrawText(selectedText, new System.Windows.Point(0, height - selectedText.Height));
                    FormattedText titleText = new FormattedText(Rs.Instance.GetString("Treatment plan"),
                        DataConfig.CultureInfo, FlowDirection.LeftToRight, CreateTypeface(),
                        16, Brushes.Gray);
                    dc.DrawText(titleText, new System.Windows.Point(0, height - selectedText.Height - titleText.Height));
                }

                // The drawing visual is rasterised at 96 DPI, as in Render, so the PNG is exactly
                // width by height pixels.
                RenderTargetBitmap rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                rtb.Render(dv);
                SaveRenderTargetBitMapToPNG(rtb, stream);
            }
            finally
            {
                if (null != stream)
                {
                    stream.Dispose();
                }
            }
        }

        private static Typeface CreateTypeface()
        {
            // Uses the system message font so captions follow the user's Windows font settings.
            return new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        }

        /// <summary>
        /// Recursively deletes the files under path but leaves every subdirectory, now empty, in
        /// place; each deleted path is written to the log.
        /// </summary>
        private void ClearDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    string[] files = Directory.GetFileSystemEntries(path);

                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                            LogHelper.Error(file);
                        }
                        else
                        {
                            ClearDirectory(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and stops only the current directory level; a failing
                // recursive call catches its own error, so its caller moves on to the next entry.
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// fileName is only checked for its extension to choose the format; the output path comes
        /// from the save dialog. fps, width and height apply only to AVI output.
        /// </summary>
        private void SaveAnimated(string fileName, int fps = 8, int delay = 30, int width = 1300, int height = 700)
        {         
            try
            {
                string dir = Path.Combine(Path.GetTempPath(), "Animation");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);

                }
                else
                {
                    // The folder is cleared so that frames left from an earlier, longer plan are
                    // not picked up by the GetFiles call below.
                    ClearDirectory(dir);
                }
                int stepIndex = this.VM.DentureViewerVM.StepIndex;
                int count = this.VM.Plan.Steps.Count;
                Microsoft.Win32.SaveFileDialog gifDialog = new Microsoft.Win32.SaveFileDialog();
                gifDialog.Title = Rs.Instance.GetString("SaveAnimation");
                // The GIF check includes the dot but the AVI check does not; the same two tests
                // decide the encoder further down.
                if (fileName.EndsWith(".gif"))
                {
                    gifDialog.Filter = "GIF (*.gif)|*.gif";
                }
                else if (fileName.EndsWith("avi"))
                {
                    gifDialog.Filter = "AVI (*.avi)|*.avi";                    
                }

                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // and null as "do nothing".
                if (true == gifDialog.ShowDialog(System.Windows.Window.GetWindow(this)))
                {
                    Helper.ShowWaitTip(Visibility.Visible);
                    Helper.MessageBox(Visibility.Collapsed);
                    for (int i = 0; i < count; i++)
                    {
                        // Changing StepIndex updates the viewer, and RenderToPng then captures
                        // that step; the frames are produced strictly one after another in step
                        // order.
                        VM.DentureViewerVM.StepIndex = i;
                        Helper.MessageBox(Visibility.Collapsed);
                        RenderToPng(dir + "\\" + "Image" + i.ToString() + ".png");
                    }
                    VM.DentureViewerVM.StepIndex = stepIndex;

                    string path = gifDialog.FileName;
                    FileInfo[] files = new DirectoryInfo(dir).GetFiles();
                    // The files are sorted by the number in their names, not as text, because a
                    // text sort would put Image10 before Image2.
                    Array.Sort(files, (f1, f2) => int.Parse(Path.GetFileNameWithoutExtension(f1.Name).Replace("Image", "")).CompareTo(int.Parse(Path.GetFileNameWithoutExtension(f2.Name).Replace("Image", ""))));
                    if (fileName.EndsWith(".gif"))
                    {
                        using (MagickImageCollection imageCollection = new MagickImageCollection())
                        {
                            for (int k = 1; k <= files.Length; k++)
                            {
                                string name = files[k-1].FullName;
                                imageCollection.Add(name);

                                // AnimationDelay is in hundredths of a second in ImageMagick, so
                                // the default of 30 shows each step for 0.3 s.
                                imageCollection[k - 1].AnimationDelay = delay;
                            }

                            // Optimize shrinks the GIF by storing, where possible, only the
                            // changed region of each frame.
                            imageCollection.Optimize();
                            imageCollection.Write(path);
                        }
                    }
                    else if (fileName.EndsWith("avi"))
                    {
                        // This is an MJPEG stream with colour frames; its frame size is fixed
                        // here, so every PNG is resized to match before it is written.
                        using (VideoWriter writer = new VideoWriter(path, VideoWriter.FourCC('M', 'J', 'P', 'G'), fps, new OpenCvSharp.Size(width, height), true))
                        {
                            for (int i = 0; i < files.Length; i++)
                            {
                                string name = files[i].FullName;
                                Mat src = Cv2.ImRead(name, ImreadModes.Color);
                                Mat m = new Mat();
                                Cv2.Resize(src, m, new OpenCvSharp.Size(width, height));
                                writer.Write(m);
                                // Each step is written four times, so at the default 8 fps every
                                // plan step stays on screen for half a second.
                                writer.Write(m);
                                writer.Write(m);
                                writer.Write(m);
                            }

                            writer.Release();
                            Cv2.DestroyAllWindows(); 
                        }
                    }
                    
                    Helper.ShowSmileTip(Rs.GetStringValue("HasSaveAnimation"));
                }
            }
            catch (WebException webEx)
            {
                // Web errors go to their own handler before the general catch below.
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                Helper.ExceptionHandle(ex);
            }
            finally
            {
                // The wait tip is hidden on every path, including a cancelled dialog and a failed
                // export.
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }
    }
}
