/*
 * Shows a patient's photos in a list and, when one is selected, a copy of that photo in an overlay
 * that zooms with the mouse wheel and pans with a left-button drag. A selection wraps a new Image
 * in a new Border and puts it at index 0 of grdOriginImage. The zoom and drag handlers all read
 * that index-0 child, so the slot must hold the Border while the overlay is shown. Wheel input
 * changes ImageZoomScale, whose change callback calls zoomOriginImage. Dragging shifts the image
 * margin directly. Both paths clamp the margin with normalizeImageMargin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using cyleLio.Common;
using Newtonsoft.Json;
using System.Net;

namespace cyleLio.View
{
    /// <summary>
    /// PhotosView.xaml 的交互逻辑
    /// </summary>
    public partial class PhotosViewControl : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// Assigned by both ReloadData overloads and defaults to null.
        /// </summary>
        public static readonly DependencyProperty PatientPhotosProperty = DependencyProperty.Register(
           "PatientPhotos", typeof(PatientPhoto), typeof(PhotosViewControl), new PropertyMetadata(null));
        public PatientPhoto PatientPhotos
        {
            get { return (PatientPhoto)GetValue(PatientPhotosProperty); }
            set { SetValue(PatientPhotosProperty, value); }
        }

        /// <summary>
        /// WPF runs this callback only when the value actually changes, so setting 1 while already
        /// at 1 does not resize anything.
        /// </summary>
        public static readonly DependencyProperty ImageZoomScaleProperty = DependencyProperty.Register(
            "ImageZoomScale", typeof(double), typeof(PhotosViewControl), new PropertyMetadata(1.0, (a, b) =>
            {
                PhotosViewControl photoViewControl = a as PhotosViewControl;
                double newScale = (double)b.NewValue;
                photoViewControl.zoomOriginImage(newScale, photoViewControl.grdOriginImage.Children[0] as Border);
            }));
        public double ImageZoomScale
        {
            get { return (double)GetValue(ImageZoomScaleProperty); }
            set { SetValue(ImageZoomScaleProperty, value); }
        }
        #endregion

        #region 事件/委托定义

        /// <summary>
        /// Raised with the selected image's Tag converted to int, and only when that Tag is
        /// non-empty.
        /// </summary>
        public delegate void PhotoSelected(int index);
        public event PhotoSelected OnPhotoSelected;

        /// <summary>
        /// Pointer position relative to this control at the previous drag event, so each move
        /// applies only the distance since then.
        /// </summary>
        private Point moveOrigPos;
        /// <summary>
        /// True from a left press on the border until its release; MouseMove does nothing while it
        /// is false.
        /// </summary>
        private bool image_MouseDown;

        #endregion
        #region 构造函数
        public PhotosViewControl()
        {
            InitializeComponent();
        }
        #endregion

        #region 业务方法
        public void ReloadData()
        {
            try
            {
                // Fetches photos for the current patient's id. A WebException goes to
                // WebExceptionHandle and any other exception to ExceptionHandle, after breaking
                // into an attached debugger.
                PatientPhotos = DAL.GetPhotoByPatientID(Helper.PatientInfo.id);
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached)
                    if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        /// <summary>
        /// Assigns an already loaded PatientPhoto without fetching anything.
        /// </summary>
        public void ReloadData(PatientPhoto photo)
        {
            try
            {
                PatientPhotos = photo;
            }
            catch (WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        } 
        #endregion

        #region 事件及方法
        private void photoList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resets the zoom while the previous Border is still at index 0, so the callback acts
            // on the outgoing image.
            ImageZoomScale = 1;
            // Removes the element only if it is a Border, so any other element in that slot stays.
            UIElement uie_border = grdOriginImage.Children[0];
            if (uie_border is Border)
            {
                grdOriginImage.Children.Remove(uie_border);
            }
            if (e.AddedItems.Count > 0)
            {
                // The new Image shares only the Source, so zoom size and pan margin start fresh
                // for each selection.
                var image = ((ListBoxItem)e.AddedItems[0]).Content as Image;
                var image_new = new Image();
                image_new.Source = image.Source;
                Border border = new Border();
                // Preview handlers receive the events on the Border before its Image child does.
                border.PreviewMouseLeftButtonDown += border_MouseLeftButtonDown;
                border.PreviewMouseMove += border_MouseMove;
                border.PreviewMouseLeftButtonUp += border_MouseLeftButtonUp;
                border.PreviewMouseWheel += border_MouseWheel;
                border.Child = image_new;
                border.VerticalAlignment = VerticalAlignment.Top;
                grdOriginImage.Children.Insert(0, border);
                borderOriginImage.Visibility = Visibility.Visible;
                if (null != OnPhotoSelected && image.Tag != null && !string.IsNullOrEmpty(image.Tag.ToString()))
                {
                    // For example, a Tag of "3" raises OnPhotoSelected(3).
                    OnPhotoSelected(System.Convert.ToInt32(image.Tag));
                }
            }
            else
            {
                // Nothing added, for example after UnselectAll in btnClose_Click, so the overlay
                // is hidden and no new Border is built.
                borderOriginImage.Visibility = Visibility.Collapsed;
            }
        }
        #region zoom image event handler
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            borderOriginImage.Visibility = Visibility.Collapsed;
            // Unselecting raises SelectionChanged with no added items, which removes the current
            // Border.
            photoList.UnselectAll();
        }
        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            moveOrigPos = e.GetPosition(this);
            (sender as Border).CaptureMouse();
            image_MouseDown = true;
        }
        private void border_MouseMove(object sender, MouseEventArgs e)
        {
            if (!image_MouseDown)
                return;
            Point pos = e.GetPosition(this);
            // Fixes the Width and Height values first so the limits below are numbers rather than
            // NaN.
            resetImage();
            Image img = ((Border)grdOriginImage.Children[0]).Child as Image;
            double deltaHorizontal = pos.X - moveOrigPos.X;
            double deltaVertical = pos.Y - moveOrigPos.Y;
            Thickness tt = img.Margin;
            tt.Left += deltaHorizontal;
            tt.Top += deltaVertical;

            // This is how far the image extends past the border. An image 600 wide in a border 400
            // wide gives 200, so Left may range from -200 to 0.
            double maxHorizontal = img.ActualWidth - ((Border)grdOriginImage.Children[0]).Width;
            double maxVertical = img.ActualHeight - ((Border)grdOriginImage.Children[0]).Height;
            tt = normalizeImageMargin(tt, Math.Abs(maxHorizontal), Math.Abs(maxVertical));
            img.Margin = tt;
            moveOrigPos = pos;
        }
        private void border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image_MouseDown = false;
            (sender as Border).ReleaseMouseCapture();
        }
        /// <summary>
        /// Scales the image from the border's rendered size and keeps its centre fixed. With a
        /// 400x300 border at scale 1.5, the image becomes 600x450. A previous width of 400 gives a
        /// delta of 200, so Left drops by 100 and is then clamped to the range -200 to 0.
        /// </summary>
        private void zoomOriginImage(double zoomScale, Border border)
        {
            resetImage();
            Image img = border.Child as Image;
            double width = border.ActualWidth * zoomScale;
            double height = border.ActualHeight * zoomScale;

            double deltaWidth = width - img.Width;
            double deltaHeight = height - img.Height;

            Thickness tt = img.Margin;
            tt.Left -= deltaWidth / 2;
            tt.Top -= deltaHeight / 2;
            img.Width = width;
            img.Height = height;
            img.Margin = normalizeImageMargin(tt, width - border.ActualWidth, height - border.ActualHeight);
        }
        private void border_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves the scale by 0.02 in the wheel's direction, however large
            // Delta is.
            double scale= 0.02;
            if (e.Delta < 0)
                scale *= -1;
            
            ImageZoomScale = calculateNewScale(ImageZoomScale + scale);
        }
        /// <summary>
        /// Clamps the scale to the range 1 to 2. For example, 1.99 + 0.02 = 2.01 becomes 2, and at
        /// scale 1 the border and image are the same size.
        /// </summary>
        private double calculateNewScale(double newZoomScale)
        {
            if (newZoomScale < 1)
            {
                newZoomScale = 1;
            }
            else if (newZoomScale > 2)
            {
                newZoomScale = 2;
            }
            return newZoomScale;
        }
        /// <summary>
        /// Keeps Left in [-maxHorizontal, 0] and Top in [-maxVertical, 0]. A positive margin would
        /// leave a gap at the left or top edge.
        /// </summary>
        private Thickness normalizeImageMargin(Thickness tt, double maxHorizontal, double maxVertical)
        {
            if (tt.Left > 0)
            {
                tt.Left = 0;
            }
            if (tt.Left < -maxHorizontal)
            {
                tt.Left = -maxHorizontal;
            }
            if (tt.Top > 0)
            {
                tt.Top = 0;
            }
            if (tt.Top < -maxVertical)
            {
                tt.Top = -maxVertical;
            }
            return tt;
        }
        private Border resetImage()
        {
            //fix border and image size to their current rendered size
            Border current = grdOriginImage.Children[0] as Border;
            // NaN means an automatic size, which zoomOriginImage and the drag limits cannot do
            // arithmetic with.
            if (double.IsNaN(current.Width) || double.IsNaN(current.Height))
            {
                current.Width = current.ActualWidth;
                current.Height = current.ActualHeight;
            }
            Image innerImage = current.Child as Image;
            if (double.IsNaN(innerImage.Width))
            {
                innerImage.Width = innerImage.ActualWidth;
            }
            if (double.IsNaN(innerImage.Height))
            {
                innerImage.Height = innerImage.ActualHeight;
            }
            return current;
        }
        #endregion

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Sets IsPhotosOn to false on the main window's DentureViewerVM.
            cyleLio.Common.Helper.GetMainWindow().VM.DentureViewerVM.IsPhotosOn = false;
        }
    }
}
