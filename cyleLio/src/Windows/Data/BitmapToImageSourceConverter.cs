/*
 * Turns a bound System.Drawing.Bitmap into a WPF BitmapImage by saving it as BMP into a memory
 * stream and decoding that stream; any other value leaves the binding target unchanged, and
 * converting back throws.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace cyleLio.Windows.Data
{
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Drawing.Bitmap)
            {
                var bitmap = (System.Drawing.Bitmap)value;
                var memory = new MemoryStream();
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                var bitmapdata = new BitmapImage();
                bitmapdata.BeginInit();
                // The stream is rewound after Save and is never disposed, since
                // BitmapImage keeps reading from it.
                bitmapdata.StreamSource = memory;
                bitmapdata.EndInit();
                return bitmapdata;
            }
            else
            {
                // Binding.DoNothing keeps the target's current value rather than clearing it, so a
                // null or non-bitmap source does not blank a shown image.
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
