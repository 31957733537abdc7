/*
 * Round-trips gum intersection points through the local points file under a culture that uses a
 * decimal comma. The write lands in the current directory, so the test switches to a fresh
 * temporary folder. Its finally block puts back the culture and the directory, then deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using devDept.Geometry;
using cymeTo.DynamicGingival;
using Xunit;

namespace cyleLio.Tests.DynamicGingival
{
    public class GingivaIntersectionPointTests
    {
        [Fact]
        public void PointsFile_ReadsBackBothListsInAnyCulture()
        {
            // The file goes to the common documents folder, which Mono gives as "", i.e. the
            // current directory: run in a temporary folder.
            string folder = Path.Combine(Path.GetTempPath(), "gip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string oldDirectory = Environment.CurrentDirectory;
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Environment.CurrentDirectory = folder;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // A fraction, a negative value and a small exponent show whether numbers survive
                // the comma separator.
                var buccal = new List<Point3D> { new Point3D(1.5, -2, 0), new Point3D(0.125, 3e-5, -7.25) };
                GingivaIntersectionPoint.WritePointsToLocal(buccal, new List<Point3D>());

                GingivaIntersectionPoint.ReadPointsFromLocal(out List<Point3D> first, out List<Point3D> second);

                Assert.Equal(buccal, first);
                // An empty second list reads back as empty, not null.
                Assert.Empty(second);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
                // The directory is restored before the delete, because the folder being removed is
                // the current one.
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(folder, true);
            }
        }
    }
}
