/*
 * Converts images between GDI+ Image or Bitmap objects, encoded byte arrays and WPF ImageSource or
 * BitmapSource objects. Byte conversions encode or decode through a MemoryStream. WPF conversions
 * either re-encode the image as PNG into a BitmapImage or copy pixels from a GDI HBITMAP handle,
 * which must then be freed with DeleteObject. The class keeps no state, so its methods can be
 * called in any order.
 */
using cyleLio.Core;
using System;
using System.IO;
using Image = System.Drawing.Image;
using Bitmap = System.Drawing.Bitmap;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using cyleLio.Core.Model;
using cyleLio.Utilities.Persistence;
using cymeTo.Core;

namespace cyleLio.Utilities
{
    public static class BitmapHelper
    {
        /// <summary>
        /// Frees the HBITMAP handles made by GetHbitmap. SetLastError lets a following
        /// Win32Exception pick up the failure code.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Конвертация из Image в byte[]
        /// </summary>
        /// <param name="Image">Изображение</param>
        /// <param name="imageFormat">Формат изображения</param>
        /// <returns>Массив Byte</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ImageToBytes(Image Image, ImageFormat imageFormat)
        {
            // A null image gives null instead of an exception.
            byte[] ba = null; if (Image == null) return null;

            using (var ms = new MemoryStream())
            {
                // The temporary copy is disposed here, and the caller's Image is left open. The
                // bytes come out in imageFormat, whatever the source's own format.
                using (Bitmap bmp = new Bitmap(Image))
                {
                    bmp.Save(ms, imageFormat);

                    // Saving leaves the position at the end of the stream, so without this rewind
                    // Read would copy nothing and return an array of zeros.
                    ms.Position = 0;

                    ba = new byte[ms.Length];
                    ms.Read(ba, 0, Convert.ToInt32(ms.Length));
                    ms.Flush();

                }
            }

            return ba;
        }

        /// <summary>
        /// Конвертация из byte[] в Image
        /// </summary>
        /// <param name="byteArrayIn">массив байт</param>
        /// <returns>Image</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image ByteArrayToImage(byte[] byteArrayIn)
        {
            // A null array gives null instead of an exception.
            if (byteArrayIn == null) return null;

            var ms = new MemoryStream(byteArrayIn);
            {
                // The stream is left open because GDI+ expects the source stream of an Image
                // to stay open for its lifetime; formats decoded lazily may fail when used later.
                var returnImage = Image.FromStream(ms);
                ms.Flush();

                return returnImage;
            }
        }

        /// <summary>
        /// Конвертация из Image в ImageSource
        /// </summary>
        /// <returns>ImageSource</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ImageSource ChangeTo(Image image)
        {
            // PNG keeps transparency and always has an encoder. The BitmapImage reads a separate
            // copy made by ToArray, so the first stream can be disposed.
            MemoryStream stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);

            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = new MemoryStream(stream.ToArray());
            bmp.EndInit();

            stream.Dispose();
            // The image passed in is disposed, so the caller must not use it after this call.
            image.Dispose();

            return bmp;
        }

        #region Вспомогательные функции для преобразования изображения

        /// <summary>
        /// Конвертация из byte[] в Bitmap
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap BytesToBitmap(byte[] Bytes)
        {
            MemoryStream stream = null;

            try
            {
                stream = new MemoryStream(Bytes);
                // The inner Bitmap depends on the open stream, while the outer copy holds its own
                // pixels, which is why the stream can be closed in finally.
                return new Bitmap(new Bitmap(stream));
            }
            catch (ArgumentNullException argNullEx)
            {
                throw argNullEx;
            }
            catch (ArgumentException argEx)
            {
                throw argEx;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Конвертация из Bitmap в byte[]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] BitmapToBytes(Bitmap Bitmap)
        {
            MemoryStream stream = null;

            try
            {
                stream = new MemoryStream();
                // RawFormat keeps the bitmap's original encoding; a Bitmap created in memory has
                // MemoryBmp, which has no encoder, so PNG is used for it instead.
                Bitmap.Save(stream, Bitmap.RawFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : Bitmap.RawFormat);
                byte[] byteArray = new byte[stream.Length];

                // ToArray returns only the bytes actually written, for example 1,024 bytes even if
                // the internal buffer is larger.
                return (byte[])stream.ToArray();
            }
            catch (ArgumentNullException argNullEx)
            {
                throw argNullEx;
            }
            finally
            {
                stream.Close();
            }
        }
        #endregion

        #region Функции, которые отображают только прикрепленное изображение
        /// <summary>
        /// Конвертация из Bitmap в ImageSource
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource ChangeBitmapToImageSource(Bitmap bitmap)
        {
            // GetHbitmap makes a new GDI handle that the caller owns.
            // CreateBitmapSourceFromHBitmap copies the pixels, so the handle can be deleted
            // straight after.
            IntPtr hBitmap = bitmap.GetHbitmap();

            ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // A failed delete is raised as a Win32Exception, which carries the last Win32 error
            // code.
            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }
            return wpfBitmap;
        }

        /// <summary>
        /// Unlike ChangeBitmapToImageSource, errors are reported through
        /// GlobalManager.MM.OutputError and null is returned, so callers must check for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource ChangeBitmapToBitmapSource(this Bitmap bmp)
        {
            BitmapSource destination;
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                hBitmap = bmp.GetHbitmap();
                destination = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                    IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Exception ex)
            {
                destination = null;
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
            finally
            {
                // The handle is freed on both success and failure. Zero means GetHbitmap never
                // returned a handle.
                if (hBitmap != IntPtr.Zero)
                    DeleteObject(hBitmap);
            }
            return destination;
        }
        #endregion
    }
}
