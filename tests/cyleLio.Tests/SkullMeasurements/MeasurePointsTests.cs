using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using cyleLio.Tests.CyleLioCore;
using cymeTo.SkullMeasurements.Model;
using Xunit;

namespace cyleLio.Tests.SkullMeasurements
{
    // The landmarks live in static properties, so every test touching them stays in this class.
    public class MeasurePointsTests : CoreTestBase
    {
        private static void SetAll()
        {
            MeasurePoints.SaddlePoint = new MeasurePoint(10, 20);
            MeasurePoints.NasalPoint = new MeasurePoint(60, 15.5);
            MeasurePoints.EarPoint = new MeasurePoint(1, 1);
            MeasurePoints.UpperSlotPoint = new MeasurePoint(1, 1);
            MeasurePoints.UpperIncisorPoint = new MeasurePoint(1, 1);
            MeasurePoints.UpperRootPoint = new MeasurePoint(1, 1);
            MeasurePoints.OrbitalPoint = new MeasurePoint(1, 1);
            MeasurePoints.LowerSlotPoint = new MeasurePoint(1, 1);
            MeasurePoints.LowerIncisorPoint = new MeasurePoint(1, 1);
            MeasurePoints.LowerRootPoint = new MeasurePoint(1, 1);
            MeasurePoints.ChinPoint = new MeasurePoint(1, 1);
            MeasurePoints.LowerAnglePoint = new MeasurePoint(1, 1);
        }

        // The results are computed only once all twelve landmarks are set; Clear and ResetData empty the store.
        [Fact]
        public void Store_IsCompleteOnlyWithAllLandmarks_AndResets()
        {
            SetAll();
            Assert.True(MeasurePoints.PointsIsNotNull());
            MeasurePoints.ChinPoint = null;
            Assert.False(MeasurePoints.PointsIsNotNull());

            SetAll();
            MeasurePoints.Clear();
            Assert.False(MeasurePoints.PointsIsNotNull());
            Assert.Null(MeasurePoints.SaddlePoint);

            SetAll();
            MeasurePoints.ResetData();
            Assert.Null(MeasurePoints.LowerAnglePoint);
        }

        // The case file's <MeasureDataPoints>: one element per set landmark, with X and Y.
        [Fact]
        public void WriteXml_WritesTheSetLandmarks()
        {
            try
            {
                SetAll();
                var text = new StringWriter();
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    new MeasurePoints().WriteXml(writer);
                }
                string xml = text.ToString();
                Assert.StartsWith("<SaddlePoint X=\"10\" Y=\"20\" /><NasalPoint X=\"60\" Y=\"15.5\" />", xml);
                Assert.DoesNotContain("UpperCuspPoint", xml);
                Assert.EndsWith("<LowerAnglePoint X=\"1\" Y=\"1\" />", xml);

                // Written the same on a machine whose decimal separator is a comma, so it reads back anywhere.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                text = new StringWriter();
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    new MeasurePoints().WriteXml(writer);
                }
                Assert.Equal(xml, text.ToString());
            }
            finally
            {
                MeasurePoints.Clear();
            }
        }
    }
}
