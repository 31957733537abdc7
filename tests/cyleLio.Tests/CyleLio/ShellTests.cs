/*
 * Checks the non-WPF shell helpers of cyleLio one fact at a time: reading and writing the XML
 * config file, the remaining-time arithmetic of ActivationInfo, the XmlNode attribute extensions
 * used for settings, the move and rotate direction rules of Helper, and CollisionTeeth.SliceCut.
 * The config test edits the real file next to the test binaries, so it snapshots the file's text
 * first and restores it in a finally block. The settings test switches to de-DE and puts the old
 * culture back the same way. The direction tests share Axis, which builds a frame aligned with the
 * world axes at a chosen origin.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyleLio.Common;
using cyleLio.Core;
using cymeTo.Core.Extensions;
using devDept.Eyeshot;
using cyleLio.Tests.CyleLioCore;
using cymeTo.MethodAlgorithm;
using Path = System.IO.Path;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.CyleLio
{
    // cyleLio's start and shell code that runs without WPF: config file, licence times, tooth direction rules, gap between teeth.
    public class ShellTests
    {
        [Fact]
        public void Config_WriteXmlSavesTheNode_ReadXmlReadsIt_MissingNodeIsEmpty()
        {
            // The program folder (the test host gives it without the trailing separator the program has).
            Helper.ApplicationBasePath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // WriteXml and ReadXml work on the config file, which sits in the program folder under
            // this fixed name.
            string file = Helper.ApplicationBasePath + "S70866";
            // A snapshot of the whole file, so the finally block can put it back exactly, whatever
            // the asserts do.
            string before = File.ReadAllText(file);
            try
            {
                // WriteXml returns true on success, and the node name is the text of the
                // ConfigNode enum value.
                Assert.True(Helper.WriteXml(ConfigNode.UserName.ToString(), "wu"));

                Assert.Equal("wu", Helper.ReadXml(ConfigNode.UserName.ToString()));
                // Loading the file from disk, rather than going through ReadXml, shows that the
                // value was really saved and that exactly one UserName element exists.
                Assert.Equal("wu", XElement.Load(file).Descendants("UserName").Single().Value);
                // Themes is not written here, so "Default" must already be in the file as it is
                // shipped.
                Assert.Equal("Default", Helper.ReadXml(ConfigNode.Themes.ToString()));
                // A node that does not exist reads as an empty string, not null and not an
                // exception.
                Assert.Equal(string.Empty, Helper.ReadXml("NoSuchNode"));
            }
            finally
            {
                Helper.WriteXml(ConfigNode.UserName.ToString(), "");
                // Restoring the snapshot after the name is cleared leaves the file as the test
                // found it.
                File.WriteAllText(file, before);
            }
        }

        [Theory]
        [InlineData("2026-01-10 12:00:00", "2026-01-01 08:00:00", 9, 4, false, true)]
        [InlineData("2026-03-01 00:00:00", "2026-01-01 00:00:00", 59, 0, false, false)]
        [InlineData("2026-01-01 00:00:00", "2026-01-01 00:00:00", 0, 0, true, true)]
        [InlineData("2026-01-01 00:00:00", "2026-02-01 00:00:00", 0, 0, true, true)]
        public void Licence_RestTime_ExpiryAndPurchaseWarning(string end, string server, int days, int hours, bool over, bool purchase)
        {
            // Only the end and server times vary between rows; start_time and flag stay the same.
            var info = new ActivationInfo { start_time = "2025-12-01 00:00:00", end_time = end, server_time = server, flag = 1 };

            // Row one: end 10 Jan 12:00 minus server 1 Jan 08:00 is 9 days 4 hours. Row two:
            // January's 31 days plus February's 28 give 59 days 0 hours.
            Assert.Equal(days, info.RestDays);
            Assert.Equal(hours, info.RestHours);
            // When the server time equals or passes the end time, days and hours stay at 0 instead
            // of going negative, and the licence counts as over.
            Assert.Equal(over, info.IsTimeOver);
            // The purchase warning is on for the 9-day row and for the expired rows, but off with
            // 59 days left.
            Assert.Equal(purchase, info.ShoudPurchased);
        }

        [Fact]
        public void Settings_AttributesSavedAtOneStartAreReadAtTheNext()
        {
            // ApplicationSettings needs PresentationCore for its display colours, which Mono lacks; its
            // other attributes go through these calls (SaveSettings writes, LoadSettings reads).
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so any value written or read with the current
            // culture would show up here.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var doc = new XmlDocument();
                XmlNode node = doc.AppendChild(doc.CreateElement("AppSettings"));
                node.SetAttribute("Rotation", RotationMode.Precise);
                node.SetAttribute("PatientDisplayMode", NameDisplayMode.LastFirst);
                node.SetAttribute("DisplayType", displayType.Shaded);
                node.SetAttribute("Patient", true);
                node.SetAttribute("PonticColor", System.Drawing.Color.FromArgb(128, 255, 0, 10));
                node.SetAttribute("SuperColor", System.Drawing.Color.Gold);
                node.SetAttribute("LastVisitDate", new DateTime(2026, 3, 4, 5, 6, 7));
                // Reparsing the document's own text means the reads below see only strings, not
                // the objects that were passed to SetAttribute.
                doc.LoadXml(doc.OuterXml);
                node = doc.DocumentElement;

                Assert.Equal(RotationMode.Precise, node.GetAttribute<RotationMode>("Rotation"));
                Assert.Equal(NameDisplayMode.LastFirst, node.GetAttribute<NameDisplayMode>("PatientDisplayMode"));
                Assert.Equal(displayType.Shaded, node.GetAttribute<displayType>("DisplayType"));
                Assert.True(node.GetAttribute<bool>("Patient"));
                // The colour with alpha 128 is compared by its ARGB value alone.
                Assert.Equal(System.Drawing.Color.FromArgb(128, 255, 0, 10).ToArgb(), node.GetAttribute<System.Drawing.Color>("PonticColor").ToArgb());
                // System.Drawing.Color equality also compares whether a colour is named, so this
                // expects Gold to come back as the named colour.
                Assert.Equal(System.Drawing.Color.Gold, node.GetAttribute<System.Drawing.Color>("SuperColor"));
                Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), node.GetAttribute<DateTime>("LastVisitDate"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A frame with its x, y and z along the world axes; only the origin differs between calls.
        /// </summary>
        private static LocalAxis Axis(Point3D o) => new LocalAxis(o, new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1));

        [Fact]
        public void ToothMoveDirection_FollowsTheAxes_BuccalMirroredInQuadrantsOneAndThree()
        {
            // Tooth 5 moves by (1, -1, 1) in its frame: +1 along z reads as extrusion, and -1
            // along y is not buccal for this tooth.
            Helper.SingleToothMoveDirection(5, Axis(Point3D.Origin), Axis(new Point3D(1, -1, 1)), out bool extrusion, out bool distal, out bool buccal);
            Assert.True(extrusion);
            Assert.False(distal);
            Assert.False(buccal);

            // Tooth 12 gets the same -1 along y and reads as buccal, while -1 along z is not
            // extrusion.
            Helper.SingleToothMoveDirection(12, Axis(Point3D.Origin), Axis(new Point3D(1, -1, -1)), out extrusion, out distal, out buccal);
            Assert.False(extrusion);
            Assert.True(buccal);
        }

        [Fact]
        public void ToothRotateDirection_TurnAboutTheLongAxis_FlipsWithTheQuadrant()
        {
            // A quarter turn about z: the new x axis lies where the old y axis was.
            var turned = new LocalAxis(Point3D.Origin, new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));

            Helper.SingleToothRotateDirection(5, Axis(Point3D.Origin), turned, out bool traverse1, out _, out _);
            Helper.SingleToothRotateDirection(12, Axis(Point3D.Origin), turned, out bool traverse2, out _, out _);

            // The same turn gives opposite traverse flags for teeth 5 and 12.
            Assert.False(traverse1);
            Assert.True(traverse2);
        }

        [Fact]
        public void SliceCut_GivesTheGapBetweenTwoTeeth()
        {
            // Unit cubes with corners at x 0 and x 3 span 0..1 and 3..4.
            var left = CoreTestBase.CubeTooth("08", 0);
            var right = CoreTestBase.CubeTooth("09", 3);

            double gap = CollisionTeeth.SliceCut(left, right, Plane.XY);

            // The XY slice finds the 2 mm gap between x 1 and x 3, checked to six places.
            Assert.Equal(2, gap, 6);
        }
    }
}
