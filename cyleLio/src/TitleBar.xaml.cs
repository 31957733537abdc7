/*
 * Backs a WPF title-bar control that exposes its view model and a checked flag as dependency
 * properties and prepares printed output. A change to IsChecked is routed to one of two click
 * handlers, and the language menu items are synced with the app's culture setting. For printing,
 * it works out the printable page area, renders five denture views from the active viewport into
 * bitmaps, wraps text into lines that fit a pixel width, and draws shapes shifted by an offset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using devDept.Eyeshot;
using cyleLio.Common;
using cyleLio.Windows.Controls;
using cymeTo.Core.Helpers;
using PrintDialog = System.Windows.Forms.PrintDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace cyleLio
{


    public partial class TitleBar : UserControl
    {
        /// <summary>
        /// Registered without metadata, so VM reads as null until a view model is assigned or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(ViewModel.TitleBarViewModel), typeof(cyleLio.TitleBar));

        public ViewModel.TitleBarViewModel VM
        {
            get { return (ViewModel.TitleBarViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// Each control instance gets its own new Guid when it is constructed.
        /// </summary>
        private Guid _instanceId = Guid.NewGuid();


        public TitleBar()
        {
            this.InitializeComponent();
        }

        #region IsChecked

        // 依赖属性
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(TitleBar), new PropertyMetadata(new PropertyChangedCallback(IsCheckedChanged)));
        // 属性访问器
        public bool IsChecked
        {
            #region Get set
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
            #endregion Get set
        }


        /// <summary>
        /// Only a TitleBar target is handled. WPF calls this only when the value actually changes,
        /// so setting true twice runs the photo handler once. Both handlers receive null sender and
        /// args, so they must not depend on them.
        /// </summary>
        public static void IsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {


            TitleBar titleBar = d as TitleBar;
            if (titleBar != null)
            {
                if ((bool)args.NewValue == true)
                {
                    titleBar.btn_Photo_Click(null, null);
                }
                else
                {
                    titleBar.btnSummary_Click(null, null);
                }
            }
        }
        #endregion

        #region Storyboard BeginStoryboard

        public event StoryboardBegin OnStoryboardBegin;

        #endregion Storyboard BeginStoryboard

        /// <summary>
        /// Checks the menu item that matches the current culture name. The loop body runs once,
        /// because every path returns. An empty culture name, or one other than zh-CN and en-US,
        /// leaves both items unchanged.
        /// </summary>
        private void btnForward_Click(object sender, EventArgs e)
        {
            while (true)
            {
                string tag = GlobalManager.AppSettings.CultureInfo.Name;
                if (string.IsNullOrEmpty(tag))
                {
                    return;
                }
                switch (tag)
                {
                    case "zh-CN":
                        this.miChinese.IsChecked = true;
                        break;
                    case "en-US":
                        this.miEnglish.IsChecked = true;
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// Bounds are in hundredths of an inch. Example: bounds 850x1100 at 0,0 with 100 margins on
        /// all sides gives X=100, Y=100, Width=650, Height=900.
        /// </summary>
        private RectangleF GetPrintArea(PrintDocument document)
        {
            RectangleF area = new RectangleF();
            area.X = (float)(document.DefaultPageSettings.Bounds.X + document.DefaultPageSettings.Margins.Left);
            area.Y = (float)(document.DefaultPageSettings.Bounds.Y + document.DefaultPageSettings.Margins.Top);
            area.Height = (float)(document.DefaultPageSettings.Bounds.Height - document.DefaultPageSettings.Margins.Top - document.DefaultPageSettings.Margins.Bottom);
            area.Width = (float)(document.DefaultPageSettings.Bounds.Width - document.DefaultPageSettings.Margins.Left - document.DefaultPageSettings.Margins.Right);
            return area;
        }

        /// <summary>
        /// Rendering changes the shared active viewport's camera. It ends on the anterior view,
        /// which leaves the viewport in that view for the user. Lower is rendered after upper,
        /// though the out parameters list it first.
        /// </summary>
        private void RenderDentureViews(double scale, out Bitmap left, out Bitmap front, out Bitmap right, out Bitmap lower, out Bitmap upper)
        {
            DentureControl viewport = VM.DentureViewerVM.ActiveViewportLayout;
            // In occlusal gallery mode the anterior view is applied first, before the side views
            // are taken.
            if (Common.Helper.GetMainWindow().wa.VM.GalleryViewMode == GalleryViewMode.Occlusal)
            {
                VM.DentureViewerVM.ViewAnter(viewport);
            }
            viewport.SetView(viewType.Left, true, false);
            left = viewport.RenderToBitmap(scale, false);
            viewport.SetView(viewType.Front, true, false);
            front = viewport.RenderToBitmap(scale, false);
            viewport.SetView(viewType.Right, true, false);
            right = viewport.RenderToBitmap(scale, false);

            // The anterior view is applied before the upper view and again before the lower view,
            // so each of them starts from the same orientation.
            VM.DentureViewerVM.ViewAnter(viewport);
            VM.DentureViewerVM.ViewUpper(viewport);
            upper = viewport.RenderToBitmap(scale, false);

            VM.DentureViewerVM.ViewAnter(viewport);
            VM.DentureViewerVM.ViewLower(viewport);
            lower = viewport.RenderToBitmap(scale, false);

            VM.DentureViewerVM.ViewAnter(viewport);
        }

        /// <summary>
        /// Splits on CRLF and on width, measuring the text from the line start through the current
        /// character. Trace "ab\r\ncd": at p=2 the CRLF emits "ab", skips the \n and sets start=4;
        /// at p=5, the last index, it emits "cd". Empty text returns an empty list, and a trailing
        /// CRLF adds no empty line.
        /// </summary>
        private List<string> SplitLines(Graphics graphics, Font font, string text, int maxWidth)
        {
            int start = 0;
            int index = 0;
            int length = text.Length;
            List<string> lines = new List<string>();
            for (int p = 0; p < length; p++)
            {
                index = p;
                if (p == length - 1)
                {
                    lines.Add(text.Substring(start));
                }
                else if (index + 1 < text.Length && text.Substring(index, 2) == "\r\n")
                {
                    lines.Add(text.Substring(start, index - start));
                    p = p + 1;
                    start = index + 2;
                }
                else if (graphics.MeasureString(text.Substring(start, index - start + 1), font).Width > maxWidth)
                {
                    lines.Add(text.Substring(start, index - start));
                    start = index;
                }
            }
            return lines;
        }

        private void DrawPolygonOffset(Graphics graphics, Pen pen, PointF[] points, PointF offset)
        {
            // The points are copied into a new array, so the caller's points stay unchanged and
            // can be drawn again at other offsets.
            PointF[] moved = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                moved[i] = new PointF(points[i].X + offset.X, points[i].Y + offset.Y);
            }
            graphics.DrawPolygon(pen, moved);
        }

        private void FillPolygonOffset(Graphics graphics, System.Drawing.Brush brush, PointF[] points, PointF offset)
        {
            PointF[] moved = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                moved[i] = new PointF(points[i].X + offset.X, points[i].Y + offset.Y);
            }
            graphics.FillPolygon(brush, moved);
        }

        private void DrawLineOffset(Graphics graphics, Pen pen, float x1, float y1, float x2, float y2, PointF offset)
        {
            graphics.DrawLine(pen, x1 + offset.X, y1 + offset.Y, x2 + offset.X, y2 + offset.Y);
        }

        /// <summary>
        /// Only the position is shifted, and width and height are used unchanged.
        /// </summary>
        private void FillRectangleOffset(Graphics graphics, System.Drawing.Brush brush, float x, float y, float width, float height, PointF offset)
        {
            graphics.FillRectangle(brush, x + offset.X, y + offset.Y, width, height);
        }

    }
}
