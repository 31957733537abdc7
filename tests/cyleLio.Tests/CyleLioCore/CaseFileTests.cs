/*
 * Saves a small dental case with XmlSerializer and loads it back, either through XmlSerializer or
 * through DentalPlan.ReadXml, then checks each kind of data: plan attributes, patient record and
 * photo, teeth with bound points and NURBS surfaces, gaps in an arch, and steps with treatment
 * infos, attachments and IPRs. Several tests switch the thread culture between de-DE, which uses a
 * decimal comma, en-US and the invariant culture between writing and reading. This shows whether
 * numbers are written in one fixed format. One test runs the step reader on a task with a time
 * limit, so that a reader that never leaves an element fails instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Core.Extensions;
using cyleLio.Core.Model;
using Xunit;

namespace cyleLio.Tests.CyleLioCore
{
    public class CaseFileTests : CoreTestBase
    {
        /// <summary>
        /// Builds the case that most tests load back: the two-arch SmallDenture, a surface and
        /// bound points on the first upper tooth, and a record with one photo. Its three steps are
        /// an initial step, an InsertCompareStep and an edited key step, so the tests reach the
        /// edited step as Steps[2].
        /// </summary>
        private static DentalPlan SmallPlan()
        {
            var plan = new DentalPlan("p1")
            {
                Name = "Case",
                IsTeen = true,
                PatientName = new StructuredPersonName("Wei", "Li"),
                BeginDate = new DateTime(2020, 1, 2),
                Denture = SmallDenture(),
            };
            var first = plan.Denture.UpperMandible.Teeth[0];
            first.BoundPoints = new List<Point3D> { new Point3D(1, 2, 3), new Point3D(4, 5, 6) };
            var knots = new double[] { 0, 0, 1, 1 };
            // A 2x2 control net with weight 1 everywhere. Only point [1,1] has a Z of 0.5, which
            // the load test reads back.
            first.ToothSurList = new List<ToothSurface>
            {
                new ToothSurface(2, 2, 1, 1, knots, knots, new Point4D[,] { { new Point4D(0, 0, 0, 1), new Point4D(0, 1, 0, 1) }, { new Point4D(1, 0, 0, 1), new Point4D(1, 1, 0.5, 1) } })
            };
            plan.Record.PatientId = 42;
            plan.Record.VisitTime = new DateTime(2020, 1, 2, 3, 4, 5);
            plan.Record.DoctorComment = "keep 1.8";
            // The photo is 3 pixels wide, so reading Width 3 after loading shows that the image
            // itself came back, not just the dictionary key.
            plan.Record.Photos = new Dictionary<string, object> { { "Front", new System.Drawing.Bitmap(3, 2) } };

            var initial = StepWith32Infos();
            initial.IsInitial = true;
            var later = StepWith32Infos();
            later.KeyFrameName = "K1";
            later.Notes = "close the gap";
            later.IsKey = true;
            later.TreatInfos[0].Translation = new Vector3D(0.5, 0, 0);
            later.TreatInfos[0].Width = 7.25;
            // Slot 17 belongs to the lower arch, so edits land in both halves of the 32 infos.
            later.TreatInfos[17].IsMissing = true;
            later.Attachments = new ObservableCollection<Attachment>
            {
                new Attachment { Id = "a1", Name = "Rect", AttachmentSize = 2, TargetNum = "01", Width = 3 }
            };
            // No Id is given here. The load test compares the loaded Id with this object's Id, so
            // whatever Id the IPR holds must be written and read back.
            var ipr = new IPR("01", "02", 0.3) { TargetSiteNumber = "01" };
            later.AddedIPRs.Add(ipr);
            later.RemovedIPRIds = new ObservableCollection<string> { "old" };
            later.MaxIPRSiteValueInfoSet = new List<MaxIPRSiteValueInfo>
            {
                new MaxIPRSiteValueInfo { SiteType = "IPR", SiteCode = "01", IPRSpaceValue = 0.3, StepIndex = 1 }
            };
            plan.Steps.Add(initial);
            // A step of another type sits between the two treatment steps. Loading must keep each
            // step's own type and position.
            plan.Steps.Add(new InsertCompareStep { IsKey = true });
            plan.Steps.Add(later);
            return plan;
        }

        [Fact]
        public void Plan_SavedThroughXmlSerializer_LoadsBackEqual()
        {
            var plan = SmallPlan();
            string xml = Xml(plan);

            var loaded = (DentalPlan)new XmlSerializer(typeof(DentalPlan)).Deserialize(new StringReader(xml));

            Assert.Equal("p1", loaded.Id);
            Assert.Equal("Case", loaded.Name);
            Assert.True(loaded.IsTeen);
            Assert.Equal("Li", loaded.PatientName.LastName);
            Assert.Equal(new DateTime(2020, 1, 2), loaded.BeginDate);
            Assert.Equal(42, loaded.Record.PatientId);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.Record.VisitTime);
            Assert.Equal("keep 1.8", loaded.Record.DoctorComment);
            Assert.Equal(3, ((System.Drawing.Bitmap)loaded.Record.Photos["Front"]).Width);

            Assert.Equal(new[] { "01", "02" }, loaded.Denture.UpperMandible.Teeth.Select(t => t.Num));
            Assert.Equal(new[] { new Point3D(1, 2, 3), new Point3D(4, 5, 6) }, loaded.Denture.UpperMandible.Teeth[0].BoundPoints);
            Assert.Equal(0.5, Assert.Single(loaded.Denture.UpperMandible.Teeth[0].ToothSurList).Points[1, 1].Z);
            // The lower arch of SmallDenture begins with an empty slot. It must come back as null
            // and not be dropped, or the later teeth would shift to other slots.
            Assert.Null(loaded.Denture.LowerMandible.Teeth[0]);
            Assert.IsType<Tooth>(loaded.Denture.LowerMandible.Teeth[1]);
            Assert.Equal(new Point3D(2.5, 0.5, -2.5), loaded.Denture.LowerMandible.Teeth[1].Position);

            Assert.Equal(3, loaded.Steps.Count);
            Assert.True(loaded.Steps[0].IsInitial);
            Assert.True(Assert.IsType<InsertCompareStep>(loaded.Steps[1]).IsKey);
            var later = (DentalTreatmentStep)loaded.Steps[2];
            Assert.Equal("K1", later.KeyFrameName);
            Assert.Equal("close the gap", later.Notes);
            Assert.True(later.IsKey);
            Assert.Equal(32, later.TreatInfos.Count);
            Assert.Equal(new Vector3D(0.5, 0, 0), later.TreatInfos[0].Translation);
            Assert.Equal(7.25, later.TreatInfos[0].Width);
            Assert.True(later.TreatInfos[17].IsMissing);
            Assert.Equal("Rect", Assert.Single(later.Attachments).Name);
            Assert.Equal("01", later.Attachments[0].TargetNum);
            var ipr = Assert.Single(later.AddedIPRs);
            Assert.Equal(plan.Steps[2].AddedIPRs[0].Id, ipr.Id);
            Assert.Equal(0.3, ipr.Value);
            Assert.Equal(new[] { "old" }, later.RemovedIPRIds);
            Assert.Equal(0.3, Assert.Single(later.MaxIPRSiteValueInfoSet).IPRSpaceValue);
            // DoctorFinalStep is not set in SmallPlan, yet the loaded plan has one with a full set
            // of 32 infos.
            Assert.Equal(32, loaded.DoctorFinalStep.TreatInfos.Count);
        }

        [Fact]
        public void Tooth_WhoseSurfaceCannotBeWritten_FailsTheSave()
        {
            var tooth = CubeTooth("01", 0);
            // The only control point is left unset and no knot vectors are given. Writing must
            // throw rather than produce a file that cannot be read.
            tooth.ToothSurList = new List<ToothSurface> { new ToothSurface { BoundX = 1, BoundY = 1, Points = new Point4D[1, 1] } };

            Assert.ThrowsAny<Exception>(() => Xml(tooth));
        }

        [Fact]
        public void CaseFile_UnderADecimalComma_KeepsItsNumbers()
        {
            // Under de-DE, 0.5 formats as "0,5". Culture-dependent formatting would then produce
            // text that a reader in another culture misreads.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

            // Saved and loaded on the same machine.
            var knots = new double[] { 0, 0.25, 1, 1 };
            var surface = new ToothSurface(2, 2, 1, 1, knots, knots, new Point4D[,] { { new Point4D(0, 0, 0, 1), new Point4D(0, 1, 0, 1) }, { new Point4D(1, 0, 0, 1), new Point4D(1, 1, 0.5, 1) } });
            // The surface and the treatment info are written and read under the same culture,
            // which must still give back the exact values.
            var loadedSurface = (ToothSurface)new XmlSerializer(typeof(ToothSurface)).Deserialize(new StringReader(Xml(surface)));
            Assert.Equal(knots, loadedSurface.KnotVectorU);
            Assert.Equal(0.5, loadedSurface.Points[1, 1].Z);

            var info = new ToothTreatInfo { ToothNum = "01", Translation = new Vector3D(0.5, -1.25, 0) };
            var loadedInfo = (ToothTreatInfo)new XmlSerializer(typeof(ToothTreatInfo)).Deserialize(new StringReader(Xml(info)));
            Assert.Equal(new Vector3D(0.5, -1.25, 0), loadedInfo.Translation);

            // Written where the decimal separator is a point.
            var attachment = new Attachment();
            // Attribute text written with a decimal point. Parsed under de-DE, where the point
            // groups thousands, "1.5" would give 15, so this only passes if the reader ignores the
            // thread culture.
            attachment.ReadXml(XElement.Parse("<Attachment Width=\"1.5\" Height=\"0.25\"/>"));
            Assert.Equal(1.5, attachment.Width);
            Assert.Equal(0.25, attachment.Height);
            var ipr = (IPR)new XmlSerializer(typeof(IPR)).Deserialize(new StringReader("<IPR Value=\"0.2\"/>"));
            Assert.Equal(0.2, ipr.Value);
            // The plan is written under the invariant culture and read through ReadXml under
            // de-DE, the path a case file takes between two machines.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var plan = SmallPlan();
            plan.Denture.UpperMandible.Teeth[0].IntrusionExtrusion = 0.5;
            string planXml = Xml(plan);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var loadedPlan = new DentalPlan();
            loadedPlan.ReadXml(XElement.Parse(planXml));
            Assert.Equal(0.5, loadedPlan.Denture.UpperMandible.Teeth[0].IntrusionExtrusion);
        }

        [Fact]
        public void CaseFile_SavedUnderADecimalComma_ReadsUnderADecimalPoint()
        {
            // The reverse direction: everything is written under de-DE and read under en-US.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var plan = SmallPlan();
            plan.Denture.UpperMandible.Teeth[0].IntrusionExtrusion = 0.5;
            ((DentalTreatmentStep)plan.Steps[2]).Attachments[0].Proportion = 0.75;
            string planXml = Xml(plan);
            var text = new StringWriter();
            // An Eyeshot Line goes through the XmlWriter WriteLine extension, so its coordinates
            // are exercised outside any model type.
            using (var writer = XmlWriter.Create(text))
                writer.WriteLine(new devDept.Eyeshot.Entities.Line(new Point3D(0.5, 1.25, -2), new Point3D(1, 2, 3)));
            var tooth = CubeTooth("01", 0);
            // Float properties as well as doubles, including a negative dash length in the
            // pattern.
            tooth.LineWeight = 1.5f;
            tooth.LineTypePattern = new[] { 0.5f, -0.25f };
            string toothXml = Xml(tooth);

            // Everything below reads text produced under de-DE.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            var line = XmlReader.Create(new StringReader(text.ToString())).ReadLine();
            var loadedTooth = (Tooth)new XmlSerializer(typeof(Tooth)).Deserialize(new StringReader(toothXml));
            var loadedPlan = (DentalPlan)new XmlSerializer(typeof(DentalPlan)).Deserialize(new StringReader(planXml));

            Assert.Equal(new Point3D(0.5, 1.25, -2), line.StartPoint);
            Assert.Equal(1.5f, loadedTooth.LineWeight);
            Assert.Equal(new[] { 0.5f, -0.25f }, loadedTooth.LineTypePattern);
            Assert.Equal(0.5, loadedPlan.Denture.UpperMandible.Teeth[0].IntrusionExtrusion);
            Assert.Equal(7.25, loadedPlan.Steps[2].TreatInfos[0].Width);
            Assert.Equal(0.75, ((DentalTreatmentStep)loadedPlan.Steps[2]).Attachments[0].Proportion);
            Assert.Equal(0.3, loadedPlan.Steps[2].AddedIPRs[0].Value);
        }

        [Fact]
        public void StepTransformation_UnderADecimalComma_KeepsSixteenValues()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

            // The sixteen entries appear row by row, so the x translation is the fourth value. A
            // decimal comma would split 0.5 into two fields and give seventeen.
            Assert.Equal("1,0,0,0.5,0,1,0,0,0,0,1,0,0,0,0,1", DentalTreatmentStep.TransformationToString(new Translation(0.5, 0, 0)));
        }

        [Fact]
        public void Dent_WithWalaPoints_LoadsBackWithItsWidgets()
        {
            var dent = SmallDenture();
            // Two Wala points and one widget show that both lists of the denture come back in
            // order.
            dent.WalaList = new List<Point3D> { new Point3D(1, 2, 3), new Point3D(4, 5, 6) };
            dent.WidgetInfos.Add(new WidgetInfo("Ruler", "w1"));

            var loaded = (Dent)new XmlSerializer(typeof(Dent)).Deserialize(new StringReader(Xml(dent)));

            Assert.Equal(new[] { new Point3D(1, 2, 3), new Point3D(4, 5, 6) }, loaded.WalaList);
            Assert.Equal("w1", Assert.Single(loaded.WidgetInfos).Id);
        }

        [Fact]
        public void Plan_ReadFromXElement_TakesAttributesRecordAndDenture()
        {
            string xml = Xml(SmallPlan());

            var loaded = new DentalPlan();
            // ReadXml takes the parsed element directly, instead of going through XmlSerializer as
            // the first test does.
            loaded.ReadXml(XElement.Parse(xml));

            Assert.Equal("p1", loaded.Id);
            Assert.Equal("Wei", loaded.PatientName.FirstName);
            Assert.Equal(42, loaded.Record.PatientId);
            Assert.Equal(new[] { "01", "02" }, loaded.Denture.UpperMandible.Teeth.Select(t => t.Num));
            // (0.5, 0.5, 0.5) is the position SmallDenture gives its first upper tooth.
            Assert.Equal(new Point3D(0.5, 0.5, 0.5), loaded.Denture.UpperMandible.Teeth[0].Position);
            Assert.Null(loaded.Denture.LowerMandible.Teeth[0]);
        }

        [Fact]
        public void Step_WithNonEmptyToothTreatInfo_IsReadAndReaderMovesOn()
        {
            // A ToothTreatInfo with an end tag (as an editor may save it) used to stop the reader.
            string xml = "<DentalTreatmentStep Id=\"s1\" KeyFrameName=\"K\"><TreatInfos>"
                + "<ToothTreatInfo ToothNum=\"01\" Translation=\"1, 0, 0\"></ToothTreatInfo>"
                + "<ToothTreatInfo ToothNum=\"02\"/></TreatInfos><RemovedIPRs Ids=\"a|b\"/></DentalTreatmentStep>";

            // Reading runs on a task and the test waits 20 seconds. If the reader loops inside the
            // element, the assertion fails instead of blocking the test run.
            var reading = Task.Run(() => (DentalTreatmentStep)new XmlSerializer(typeof(DentalTreatmentStep)).Deserialize(new StringReader(xml)));
            Assert.True(reading.Wait(TimeSpan.FromSeconds(20)), "the step reader does not leave the ToothTreatInfo element");
            var step = reading.Result;

            // Both infos come back, the one with an end tag and the self-closing one. The
            // RemovedIPRs element after the list is read too, with "a|b" split at the bar, which
            // shows the reader moved past the list.
            Assert.Equal(new[] { "01", "02" }, step.TreatInfos.Select(i => i.ToothNum));
            Assert.Equal("K", step.KeyFrameName);
            Assert.Equal(new[] { "a", "b" }, step.RemovedIPRIds);
        }
    }
}
