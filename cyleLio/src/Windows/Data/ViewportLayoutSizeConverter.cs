/*
 * Sizes layout areas of the main window's composite editor from a bound width. Convert returns
 * null when the editor or its view model is missing, or when the gallery is not in Composite mode.
 * Otherwise it collapses the editor's active border, then makes it visible again while choosing
 * the size. That size is the full width for the Bottom and TopRight parameters and 0 for any
 * other. The editor and mode are cached in fields during each call, and the two private helpers
 * read the editor from that field.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

using cyleLio.View;
namespace cyleLio.Windows.Data
{

    /// <summary>
    /// Sizes denture-view layout areas; only returns a size while the gallery is in the composite denture view,
    /// otherwise null.
    /// </summary>
    public class ViewportLayoutSizeConverter : IValueConverter
    {
        /// <summary>
        /// Reassigned on each Convert call; CollapseActiveBorder and GetLayoutSize read it, so they
        /// must run only after it is set.
        /// </summary>
        private DentureCompositeEditor dentureCompositeEditor;
        private Common.GalleryViewMode galleryViewMode;

        public object Convert(object value, Type type, object paramter, CultureInfo cultureInfo)
        {
            MainWindow mw;
            string param;
            double width;
            mw = Common.Helper.GetMainWindow();
            if (mw.wa == null) return null;
            dentureCompositeEditor = mw.wa.viewportLayouts;
            if (dentureCompositeEditor == null) return null;
            if (dentureCompositeEditor.VM == null) return null;

            param = (string)paramter;
            if (param == null)
            {
                param = "";
            }
            // The value is unboxed directly, so the binding must supply a double or the cast
            // throws.
            width = (double)value;

            galleryViewMode = mw.wa.VM.GalleryViewMode;
            if (galleryViewMode != Common.GalleryViewMode.Composite) { 
                return null; 
            }

            // Collapsing here and showing again in GetLayoutSize leaves the border Visible
            // whenever a size is returned.
            CollapseActiveBorder();

            return GetLayoutSize(param, width);
        }

        private void CollapseActiveBorder()
        {
            if (dentureCompositeEditor.borderActive.Visibility == Visibility.Visible)
            {
                dentureCompositeEditor.borderActive.Visibility = Visibility.Collapsed;
            }
        }

        private double GetLayoutSize(string param, double width)
        {
            if (dentureCompositeEditor.borderActive.Visibility == Visibility.Collapsed)
            {
                dentureCompositeEditor.borderActive.Visibility = Visibility.Visible;
            }
            // Bottom and TopRight both return the full width; any other parameter, including a
            // missing one turned into an empty string, gets 0.
            if(param.Equals("Bottom")) 
            {
                return width;
            }
            else if(param.Equals("TopRight")) 
            { 
                return width;
            }
            return 0;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo cultureInfo)
        {
            return null;
        }
    }



}
