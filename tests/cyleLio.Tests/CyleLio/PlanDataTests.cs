/*
 * Exercises the plan data paths of the viewer. These read solution steps and attachment tables
 * from XML files, choose the landmarks of teeth for each curve type, measure the IPR gap between
 * teeth in the shared buffer, build Mnteeth's grid over a dome crown and deep-copy a mesh. The IPR
 * test resets and fills the static IODataBuffer, so it depends on no earlier state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using cyleLio.AnalysisV1.Tooth;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Extensions;
using cyleLio.Model.Curves;
using cyleLio.Tests.CyleLioCore;
using cyleLio.Tests.MethodAlgorithm;
using cyleLio.ViewModel;
using cymeTo.MethodAlgorithm;
using devDept.Geometry;
using Xunit;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Path = System.IO.Path;
using ComputableMesh = cymeTo.MethodAlgorithm.ComputableMesh;

namespace cyleLio.Tests.CyleLio
{
    // cyleLio's plan files, curve landmarks, IPR gap, IPR grid mesh and mesh copy, as the viewer calls them (no WPF).
    public class PlanDataTests : CoreTestBase
    {
        [Fact]
        public void SolutionStepsAndAttachmentTables_AreReadInFileOrder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "xr_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The Steps element holds two serialized steps and an extra Note element; only two
                // steps are read back, so the Note is skipped.
                var steps = new XElement("Solution", new XElement("Steps",
                    XElement.Parse(Xml(StepWith32Infos())), XElement.Parse(Xml(new InsertCompareStep())), new XElement("Note")));
                steps.Save(Path.Combine(dir, "steps.xml"));
                var tables = new List<ToothAttachmentTable>
                {
                    new ToothAttachmentTable { ToothNum = "08", ToothFDINum = "1.1", IsConsider = true },
                    new ToothAttachmentTable { ToothNum = "09", ToothFDINum = "2.1" }
                };
                // The tables are written in XmlSerializer's list form, the form
                // GetToothAttachtTables is read back in.
                using (var w = File.Create(Path.Combine(dir, "tables.xml")))
                    new XmlSerializer(typeof(List<ToothAttachmentTable>)).Serialize(w, tables);

                List<StepBase> read = XmlRead.GetSolutionSteps(Path.Combine(dir, "steps.xml"));
                List<ToothAttachmentTable> readTables = XmlRead.GetToothAttachtTables(Path.Combine(dir, "tables.xml"));

                Assert.Equal(2, read.Count);
                Assert.Equal(32, Assert.IsType<DentalTreatmentStep>(read[0]).TreatInfos.Count);
                Assert.IsType<InsertCompareStep>(read[1]);
                Assert.Equal(new[] { "08", "09" }, readTables.Select(t => t.ToothNum));
                // IsConsider was left unset on the second table and reads back false.
                Assert.Equal(new[] { true, false }, readTables.Select(t => t.IsConsider));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CurveLandmarks_CutEdgeForFrontTeeth_BothCuspsForMolars()
        {
            // The front tooth "06" supplies only its cut-edge centre. The molar "03" supplies both
            // cusps, mesial then distal, as the X values 4 and 5 show.
            var canine = new ToothBaseBlockReference(CubeTooth("06", 0)) { CutEdgeCenterPoint = new Point3D(1, 2, 3) };
            var molar = new ToothBaseBlockReference(CubeTooth("03", 0)) { MalorMesialCuspPoint = new Point3D(4, 0, 0), MalorDistalCuspPoint = new Point3D(5, 0, 0) };

            Assert.Equal(new Point3D(1, 2, 3), DentalCurveManager.GetFearurePointWithToothForCurve(CurveTypes.SpeeCurve, canine).Single());
            Assert.Equal(new[] { 4.0, 5 }, DentalCurveManager.GetFearurePointWithToothForCurve(CurveTypes.CompensationCurve, molar).Select(p => p.X));
            Assert.Equal(new Point3D(1, 2, 3), DentalCurveManager.GetFearurePointWithToothForCurve(CurveTypes.WilsonCurveUpper, canine).Single());
            // For the real-time arch curve no landmark list is given for this tooth: the result is
            // null.
            Assert.Null(DentalCurveManager.GetFearurePointWithToothForCurve(CurveTypes.RealTimeArchCurveUpper, canine));
        }

        [Fact]
        public void IprSpace_BetweenTwoBufferedTeeth_IsTheirGap()
        {
            // FreshBuffer resets the shared buffer before the teeth are added, and the plane list
            // holds two planes.
            Teeth.FreshBuffer();
            IODataBuffer.Instance.PlaneList = new List<Plane> { Plane.XY, Plane.XY };
            // Boxes of half-size 0.5 around X = 0.5 and X = 3.5 span [0, 1] and [3, 4], a gap of
            // 2. The boxes stored at 7 and 8 are the teeth asked for as "8" and "9".
            Teeth.Box(7, new Point3D(0.5, 0.5, 0.5), 0.5, 0.5, 0.5);
            Teeth.Box(8, new Point3D(3.5, 0.5, 0.5), 0.5, 0.5, 0.5);

            double gap = new IPRSpaceManager().GetSingleIPRSpaceValue("8", "9", null, null);

            Assert.Equal(2, gap, 6);
        }

        [Fact]
        public void Mnteeth_GridsTheCrownFromItsCutEdge_OnCrownVertices_NoStartGivesNone()
        {
            // An open dome crown, 6 x 6 mm, highest (cut edge) at the centre.
            const int n = 25;
            var v = new List<Point3D>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    double x = -3 + i * 0.25, y = -3 + j * 0.25;
                    // The height is 5 at the centre and falls to 5 - 18 / 5 = 1.4 at the corners
                    // (x = y = 3), the two Z values passed to Mnteeth.
                    v.Add(new Point3D(x, y, 5 - (x * x + y * y) / 5));
                }
            var t = new List<IndexTriangle>();
            for (int i = 0; i + 1 < n; i++)
                for (int j = 0; j + 1 < n; j++)
                {
                    // Vertex index is i * n + j with X stepping by i; each of the 24 x 24 cells
                    // gives two triangles, 1152 in all.
                    int a = i * n + j;
                    t.Add(new IndexTriangle(a, a + n, a + 1));
                    t.Add(new IndexTriangle(a + 1, a + n, a + n + 1));
                }
            // The local axis sits at (0, 0, 2), aligned with the world axes.
            var axis = new LocalAxis(new Point3D(0, 0, 2), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1));
            var tooth = CubeTooth("24", 0);

            Mesh grid = AbstractTeeth.Mnteeth(new ComputableMesh(new Mesh(v.ToArray(), t.ToArray())), axis, new Point3D(0, 0, 5), new Point3D(0, 0, 1.4), tooth);

            Assert.True(grid.Triangles.Length > 100);
            // The grid reuses crown vertices instead of making new ones, and reaches X = -3, Y = 3
            // and the top at Z = 5, so it spans the whole crown.
            Assert.All(grid.Vertices, p => Assert.Contains(p, v));
            Assert.Equal(-3, grid.Vertices.Min(p => p.X));
            Assert.Equal(3, grid.Vertices.Max(p => p.Y));
            Assert.Equal(5, grid.Vertices.Max(p => p.Z));
            // Without a cut-edge start point no grid is built, and the result is null.
            Assert.Null(AbstractTeeth.Mnteeth(new ComputableMesh(new Mesh(v.ToArray(), t.ToArray())), axis, null, new Point3D(0, 0, 1.4), tooth));
        }

        [Fact]
        public void MeshDeepClone_CopiesVerticesAndTriangles_SourceUntouched()
        {
            var box = Algorithm3D.Meshes.Box(0, 0, 0, 1, 1, 1);
            // Editing the copy's first vertex and first triangle must leave the box unchanged, so
            // both arrays and their elements are new objects.
            Mesh copy = box.DeepClone();
            copy.Vertices[0].X = 9;
            copy.Triangles[0].V1 = 5;
            Assert.NotEqual(9, box.Vertices[0].X);
            Assert.NotEqual(5, box.Triangles[0].V1);
            Assert.Equal(box.Vertices.Length, copy.Vertices.Length);
        }
    }
}
