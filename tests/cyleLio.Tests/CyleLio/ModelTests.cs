/*
 * Checks cyleLio model helpers that need no WPF: stitching point rows into a mesh, joining bitmaps
 * and round-tripping them through bytes, an attachment's local frame after a new placement,
 * loading a widget file from XML settings, and the change notices of an overjet table row. The
 * tests share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using cyleLio.Core.Model;
using cyleLio.AnalysisV1.Tooth;
using cyleLio.Extensions;
using cyleLio.Tests.CyleLioCore;
using cyleLio.Utilities;
using cyleLio.Utilities.Persistence;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.CyleLio
{
    // cyleLio's model-side jobs that run without WPF.
    public class ModelTests : CoreTestBase
    {
        [Fact]
        public void CreamMesh_StitchesRowsIntoAStrip_UnevenRowsFan_OneRowGivesNone()
        {
            var a = new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 0, 0) };
            var b = new List<Point3D> { new Point3D(0, 1, 0), new Point3D(1, 1, 0) };
            var c = new List<Point3D> { new Point3D(0, 2, 0), new Point3D(0.5, 2, 0), new Point3D(1, 2, 0), new Point3D(1.5, 2, 0) };

            // Vertices are the sum of the row lengths, and triangles number the two lengths minus
            // 2: 2 + 2 - 2 = 2 for the strip, and 2 + 4 - 2 = 4 for the fan.
            Mesh strip = AbstractTeeth.CreamMesh(new List<List<Point3D>> { a, b });
            Mesh fan = AbstractTeeth.CreamMesh(new List<List<Point3D>> { b, c });

            Assert.Equal(4, strip.Vertices.Length);
            Assert.Equal(2, strip.Triangles.Length);
            Assert.Equal(6, fan.Vertices.Length);
            Assert.Equal(4, fan.Triangles.Length);
            // A single row has nothing to stitch to, so the result is null.
            Assert.Null(AbstractTeeth.CreamMesh(new List<List<Point3D>> { a }));
        }

        [Fact]
        public void Images_JoinSideBySideOrStacked_AndBitmapsRoundTripThroughBytes()
        {
            var red = new Bitmap(2, 1);
            red.SetPixel(1, 0, Color.Red);
            var blue = new Bitmap(3, 2);
            blue.SetPixel(0, 1, Color.Blue);

            // Side by side, the width is 2 + 3 = 5 and the height is the larger, 2. Stacked, the
            // width is 3 and the height is 1 + 2 = 3, so blue's (0, 1) lands at (0, 2). In the
            // row, blue's (0, 1) moves right by red's width to (2, 1).
            Bitmap row = red.JoinImage(blue);
            Bitmap column = new List<Image> { red, blue }.JoinImage(JoinMode.Vertical);
            // PNG is lossless, so the pixel colours can be compared exactly after the trip.
            Bitmap back = BitmapHelper.BytesToBitmap(BitmapHelper.ImageToBytes(row, System.Drawing.Imaging.ImageFormat.Png));

            Assert.Equal(new Size(5, 2), row.Size);
            Assert.Equal(new Size(3, 3), column.Size);
            Assert.Equal(Color.Blue.ToArgb(), column.GetPixel(0, 2).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), back.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), back.GetPixel(2, 1).ToArgb());
        }

        // Placing a turned attachment anew moves its local frame by the world step from the old placement.
        [Fact]
        public void Attachment_NewPlacement_MovesLocalFrameByTheWorldStep()
        {
            var turned = new devDept.Geometry.Rotation(Math.PI / 2, Vector3D.AxisZ);
            var hook = new cyleLio.Model.Attachments.Traditional.Linear.TowingHookBlockReference(null, turned, "hook") { TargetNum = "13" };

            // The old placement is the turn alone and the new one is the same turn followed by a
            // shift of 10 in X. The world step is therefore a pure translation: the origin goes to
            // (10, 0), and the X axis keeps the turned direction (0, 1).
            hook.Transformation = new Translation(10, 0, 0) * turned;

            Assert.Equal(10, hook.LocalOriginal.X, 6);
            Assert.Equal(0, hook.LocalOriginal.Y, 6);
            Assert.Equal(0, hook.LocalAxisX.X, 6);
            Assert.Equal(1, hook.LocalAxisX.Y, 6);
        }

        [Fact]
        public void Widget_IsLoadedFromTheLocationOfItsType()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wpm_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // An ASCII STL with one facet gives a mesh of 3 vertices. Its name is what the
                // Format must yield for number 3 with IsLower set.
                File.WriteAllText(Path.Combine(dir, "w_3_d.stl"),
                    "solid w\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 1 0\nendloop\nendfacet\nendsolid w\n");
                var doc = new XmlDocument();
                doc.LoadXml("<AppSettings><Location Type=\"Incisor\" Path=\"" + dir + "\" Format=\"w_{0}{1}.stl\" /></AppSettings>");
                var manager = new WidgetPersistenceManager(doc.DocumentElement);

                Entity[] entities = manager.GetWidget(new WidgetInfo("Incisor", "3") { IsLower = true });

                Assert.Equal(3, ((Mesh)entities.Single()).Vertices.Length);
                // No Location is given for Molar, so the lookup throws.
                Assert.Throws<Exception>(() => manager.GetWidget(new WidgetInfo("Molar", "3")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A row of the overjet/overbite table is reused: a new initial value must refresh both difference columns.
        [Fact]
        public void OverjetRow_NewInitialValue_RefreshesBothDifferences()
        {
            // Each difference is its value minus the initial value: 3.5 - 2.0 = 1.5 and 1.2 - 2.0
            // = -0.8.
            var row = new cyleLio.View.DialogViews.AOOData { SmileValue = 3.5, DoctorValue = 1.2 };
            var raised = new List<string>();
            row.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            row.InitialValue = 2.0;

            Assert.Contains("SmileDifference", raised);
            Assert.Contains("DoctorDifference", raised);
            Assert.Equal(1.5, row.SmileDifference, 9);
            Assert.Equal(-0.8, row.DoctorDifference, 9);
        }
    }
}
