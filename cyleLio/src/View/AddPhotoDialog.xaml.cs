/*
 * Collects a photo type and an image file path from the user in a modal window and reports
 * acceptance through DialogResult. The three dependency properties carry the data in and out. The
 * OK button is enabled only while both the photo type and the path are present, and that check
 * runs again on each selection or text change. Browsing fills PhotoLocation from a file picker.
 * Every handler sends its exceptions to the shared Helper routines, and first breaks into an
 * attached debugger.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace cyleLio.View
{
    /// <summary>
    /// Interaction logic for AddPhotoDialog.xaml
    /// </summary>
    public partial class AddPhotoDialog : Window
    {
        #region Dependency Property
        /// <summary>
        ///     PhotoKey is the photo type selected in cmbboxPhotoKey.
        /// </summary>
        public static readonly DependencyProperty PhotoKeyProperty =
            DependencyProperty.Register("PhotoKey", typeof(string), typeof(AddPhotoDialog));
        /// <summary>
        /// Registered without metadata, so it reads null until a selection or caller sets it; the
        /// OK-enable check tests it against null only, not empty.
        /// </summary>
        public string PhotoKey
        {
            get { return (string)this.GetValue(PhotoKeyProperty); }
            set { this.SetValue(PhotoKeyProperty, value); }
        }

        /// <summary>
        ///     PhotoLocation should be a full path with filename in it.
        /// </summary>
        public static readonly DependencyProperty PhotoLocationProperty =
            DependencyProperty.Register("PhotoLocation", typeof(string), typeof(AddPhotoDialog));
        /// <summary>
        /// Filled by the browse handler with the picker's full file name; an empty or null value
        /// keeps OK disabled.
        /// </summary>
        public string PhotoLocation
        {
            get { return (string)this.GetValue(PhotoLocationProperty); }
            set { this.SetValue(PhotoLocationProperty, value); }
        }

        /// <summary>
        ///     AvailablePhotoTypes holds all the photo types that can be selected in cmbboxPhotoKey.
        /// </summary>
        public static readonly DependencyProperty AvailablePhotoTypesProperty =
            DependencyProperty.Register("AvailablePhotoTypes", typeof(IEnumerable<string>), typeof(AddPhotoDialog));
        /// <summary>
        /// Also has no default value, so the combo box has nothing to show until the caller assigns
        /// a sequence before showing the dialog.
        /// </summary>
        public IEnumerable<string> AvailablePhotoTypes
        {
            get { return (IEnumerable<string>)this.GetValue(AvailablePhotoTypesProperty); }
            set { this.SetValue(AvailablePhotoTypesProperty, value); }
        }
        #endregion

        public AddPhotoDialog()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates the named controls this field refers
            // to.
            this.cmbboxPhotoKey.Focus();
        }

        private void AddPhotoDialog_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is valid only while the left button is down, so the check lets a plain
                // hover pass through without moving the window.
                if (e.LeftButton == MouseButtonState.Pressed)
                    this.DragMove();
            }
            catch (System.Net.WebException ex)
            {
                // The same pattern repeats in each handler: pause an attached debugger, then pass
                // the exception to the shared Helper routine.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing without setting DialogResult makes a ShowDialog caller receive false, so
                // the values collected so far count as cancelled.
                this.Close();
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        private void cmbboxPhotoKey_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Example: PhotoKey "x" with PhotoLocation "" disables OK, and PhotoKey "x" with a
                // filled path enables it. A null PhotoKey disables OK whatever the path holds.
                btnOK.IsEnabled = (PhotoKey == null || string.IsNullOrEmpty(this.PhotoLocation)) ? false : true;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
        private void txtboxPhotoLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Uses the same rule as the selection handler, so editing the path updates the
                // button state on its own.
                btnOK.IsEnabled = (PhotoKey == null || string.IsNullOrEmpty(this.PhotoLocation)) ? false : true;

            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // On a window opened with ShowDialog, setting DialogResult also closes it and
                // makes ShowDialog return true. On a window opened any other way it throws, and
                // the general catch below handles that.
                this.DialogResult = true;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                // Each entry pairs a label with semicolon-separated patterns, so the picker lists
                // only these image extensions.
                dlg.Filter = "Image|*.png;*.bmp;*.jpg;*.jpeg;*.tif";
                // ShowDialog returns a nullable bool, and GetValueOrDefault treats null like a
                // cancel.
                if (dlg.ShowDialog(this).GetValueOrDefault())
                {
                    // A cancelled picker leaves the earlier path unchanged.
                    this.PhotoLocation = dlg.FileName;
                }
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
    }
}
