using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace cymeTo.Presentation.Utilities
{
    /// <summary>
    /// 牙龈贴图：按牙宽把图片排成一条，每颗牙一段，段宽与牙宽成比例
    /// </summary>
    public static class BitmapUtility
    {
        /// <summary>
        /// Lays the tiles side by side, tile i (cycling) stretched over tooth i. A tile's own pixel width
        /// stands for referenceWidth, which fixes the scale of every segment.
        /// </summary>
        public static Bitmap GenerateBitmap(List<double> widths, List<Bitmap> tiles, double referenceWidth, Color? background)
        {
            if (tiles == null || tiles.Count == 0)
                throw new ArgumentException("No tiles to lay out.", nameof(tiles));
            double scale = tiles[0].Width / referenceWidth;
            return Compose(widths, scale, tiles[0].Height, background, (g, i, rect) =>
                g.DrawImage(tiles[i % tiles.Count], rect));
        }

        /// <summary>
        /// Stretches the main image over every tooth segment and mixes the second image in at half
        /// strength, giving the new colour. The widest tooth gets the main image's pixel width;
        /// offset shifts the first segment along the strip (in tooth-width units).
        /// </summary>
        public static Bitmap GenerateBitmap(List<double> widths, Stream mainStream, Stream secondStream, double offset)
        {
            using (Bitmap main = new Bitmap(mainStream))
            using (Bitmap second = new Bitmap(secondStream))
            {
                double widest = 0;
                foreach (double w in widths)
                    widest = Math.Max(widest, w);
                double scale = main.Width / widest;
                ColorMatrix half = new ColorMatrix { Matrix33 = 0.5f };
                using (ImageAttributes mix = new ImageAttributes())
                {
                    mix.SetColorMatrix(half);
                    return Compose(widths, scale, main.Height, null, (g, i, rect) =>
                    {
                        g.DrawImage(main, rect);
                        g.DrawImage(second, rect, 0, 0, second.Width, second.Height, GraphicsUnit.Pixel, mix);
                    }, offset * scale);
                }
            }
        }

        private static Bitmap Compose(List<double> widths, double scale, int height, Color? background, Action<Graphics, int, Rectangle> drawSegment, double start = 0)
        {
            if (widths == null || widths.Count == 0)
                throw new ArgumentException("No tooth widths.", nameof(widths));
            double total = start;
            foreach (double w in widths)
                total += w * scale;
            Bitmap result = new Bitmap(Math.Max(1, (int)Math.Ceiling(total)), Math.Max(1, height));
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                if (background.HasValue)
                    g.Clear(background.Value);
                double x = start;
                for (int i = 0; i < widths.Count; i++)
                {
                    double next = x + widths[i] * scale;
                    Rectangle rect = new Rectangle((int)Math.Round(x), 0, Math.Max(1, (int)Math.Round(next) - (int)Math.Round(x)), height);
                    drawSegment(g, i, rect);
                    x = next;
                }
            }
            return result;
        }
    }
}
