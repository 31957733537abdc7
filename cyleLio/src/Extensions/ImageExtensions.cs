/*
 * Combines a list of images into one new bitmap, either side by side from left to right or stacked
 * from top to bottom, in list order. The sum of the widths (horizontal) or heights (vertical) sets
 * one side of the canvas, and the largest opposite side sets the other. Each image is drawn at a
 * running offset, and a smaller image leaves the rest of its strip unfilled. The two-image
 * overload wraps both images in an array and calls the list version.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace cyleLio.Extensions
{
    public static class ImageExtensions
    {
        public static Bitmap JoinImage(
            this IList<Image> images,
            JoinMode jm = JoinMode.Horizontal)
        {
            // An empty list yields null rather than a zero-size bitmap.
            if (images.Count <= 0) return null;

            if (jm == JoinMode.Horizontal)
            {
                var width = 0;

                foreach (var image in images)
                    width = width + image.Width;

                // For example, images of 100x50 and 40x80 give a 140x80 canvas, with the second
                // image drawn at x=100.
                var height = images.Max(x => x.Height);
                var joinedBitmap = new Bitmap(width, height);

                var graphics = Graphics.FromImage(joinedBitmap);
                graphics.DrawImage(joinedBitmap, width, height);
                var offset = 0;
                foreach (Image b in images)
                {
                    graphics.DrawImage(b, offset, 0);
                    offset += b.Width;
                }
                return joinedBitmap;
            }

            if (jm == JoinMode.Vertical)
            {
                var height = 0;
                foreach (var image in images)
                    height = height + image.Height;

                var width = images.Max(x => x.Width);
                var joinedBitmap = new Bitmap(width, height);

                var graphics = Graphics.FromImage(joinedBitmap);
                graphics.DrawImage(joinedBitmap, width, height);

                var offset = 0;
                foreach (Image b in images)
                {
                    graphics.DrawImage(b, 0, offset);
                    offset += b.Height;
                }
                return joinedBitmap;
            }

            // Any JoinMode other than the two handled above also yields null.
            return null;
        }

        public static Bitmap JoinImage(
            this Image original,
            Image other, JoinMode jm = JoinMode.Horizontal)
        {
            return new[] {original, other}.JoinImage(jm);
        }
    }
}
