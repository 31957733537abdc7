using System;
using System.Collections.Generic;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Method;
using Xunit;

namespace cyleLio.Tests.MethodAlgorithm
{
    /// <summary>The measurement jobs, called as the program calls them: input in IODataBuffer, result read back from it.</summary>
    public class MeasurementTests
    {
        [Fact]
        public void DenturePlane_UpperAndLowerPlanesFaceTheirTeeth()
        {
            Teeth.FullArch();
            Measurement.Instance.GetDenturePlane();
            var planes = IODataBuffer.Instance.PlaneList;
            Assert.Equal(3, planes.Count);
            Assert.Equal(-1, planes[0].AxisZ.Z, 9);
            Assert.Equal(1, planes[1].AxisZ.Z, 9);
            Assert.Equal(0, Teeth.ArchPoint(3).DistanceTo(planes[0]), 9);
            Assert.Equal(0.5, Math.Abs(Teeth.ArchPoint(3).DistanceTo(planes[2])), 9);
        }

        [Fact]
        public void Arc_SpansTheMolarsAndReachesTheIncisors()
        {
            Teeth.FullArch();
            Measurement.GetArc();
            var arcs = IODataBuffer.Instance.ArcList;
            Assert.Equal(2, arcs.Count);
            Assert.Equal(Teeth.W, arcs[0].width, 9);
            Assert.Equal(Teeth.W, arcs[1].width, 9);
            // Incisors sit at x = -W/30, so their depth is D(1 - 1/225); the arc's y axis points to them.
            Assert.Equal(Teeth.D * 224 / 225, arcs[0].depth, 9);
            Assert.Equal(0, arcs[0].o.DistanceTo(new Point3D(0, 0, 0)), 9);

            // Upper 1.6 and 2.6 paired, 1.5, 1.1 and 2.2 unpaired: the depth comes from the teeth either side of the middle (1.1, 2.2).
            var teeth = Teeth.FullArch();
            foreach (int s in new[] { 0, 1, 4, 5, 6, 8, 10, 11, 12, 14, 15 }) teeth[s] = null;
            Measurement.GetArc();
            double y2 = Teeth.ArchPoint(2).Y;
            Assert.Equal((y2 - Teeth.ArchPoint(7).Y + y2 - Teeth.ArchPoint(9).Y) / 2, IODataBuffer.Instance.ArcList[0].depth, 9);
        }

        // Upper incisal edge 4 mm in front of and 4 mm below the lower incisal edge:
        // overjet 4 (grade I: 3-5 mm), overbite 4 of a 9 mm lower crown (grade I: 1/3-1/2).
        [Fact]
        public void OverjetAndOverbite_AreGradedFromTheIncisors()
        {
            Teeth.FreshBuffer();
            foreach (var s in new[] { 7, 8 })
            {
                double x = s == 7 ? -1 : 1;
                Teeth.Points(s, new Point3D(x, -29, 4), "e", new Point3D(x, -30, -2), "t", new Point3D(x, -29, 9), "a", new Point3D(x + 0.5, -29.5, 4));
            }
            foreach (var s in new[] { 23, 24 })
            {
                double x = s == 24 ? -1 : 1;
                Teeth.Points(s, new Point3D(x, -26.5, -2), "e", new Point3D(x, -26, 2), "b", new Point3D(x, -27, -7), "a", new Point3D(x + 0.5, -26.5, -3));
            }
            var buffer = IODataBuffer.Instance;
            var z = new Vector3D(0, 0, 1);
            buffer.ArcList = new List<Arc> { new Arc(new Point3D(), new Vector3D(1, 0, 0), new Vector3D(0, -1, 0), z * -1), new Arc(new Point3D(), new Vector3D(-1, 0, 0), new Vector3D(0, -1, 0), z) };

            // By name, as the editor bar invokes jobs; both names also have overloads with parameters.
            MethodInvoker.Instance.InvokeMethod("OverjetMeasure", 0);
            Assert.Equal(DeepOverjet.LevelOneOverjet, buffer.DeepOverJet);
            MethodInvoker.Instance.InvokeMethod("DeepMalocclusionMeasure", 0);
            Assert.Equal(DeepOverbite.LevelOneOverbite, buffer.DeepOverbite);
            Assert.Equal("DeepOverbite", buffer.ChangedPropertyNames);
        }

        // Overjet is read to the lower incisor's labial face nearest the upper edge (3.5 mm, grade I),
        // whichever vertex comes first; the lingual corner listed first gives 6 mm (grade II).
        [Fact]
        public void Overjet_IsTakenToTheLowerLabialFace()
        {
            Teeth.FreshBuffer();
            foreach (var s in new[] { 7, 8 })
                Teeth.Points(s, new Point3D(0, -29, 4), "e", new Point3D(s - 7.5, -30, -2), "t", new Point3D(s - 7.5, -30, 9), "a", new Point3D(s - 7.5, -29, 4));
            foreach (var s in new[] { 23, 24 })
                Teeth.Points(s, new Point3D(0, -25, -2), "l", new Point3D(23.5 - s, -24, 0), "b", new Point3D(23.5 - s, -26.5, -2), "a", new Point3D(23.5 - s, -26, -7));
            IODataBuffer.Instance.ArcList = new List<Arc> { null, new Arc(new Point3D(), new Vector3D(-1, 0, 0), new Vector3D(0, -1, 0), new Vector3D(0, 0, 1)) };
            Measurement.Instance.OverjetMeasure();
            Assert.Equal(DeepOverjet.LevelOneOverjet, IODataBuffer.Instance.DeepOverJet);
        }

        // Arc frame 100 mm behind the world origin: the middle FA point 2 mm inside the curve gives +2.
        [Fact]
        public void CuspQuantity_IsPositiveInsideTheArcWhereverTheArcSits()
        {
            Teeth.FreshBuffer();
            var arc = new Arc(new Point3D(0, 100, 0), new Vector3D(1, 0, 0), new Vector3D(0, -1, 0), new Vector3D(0, 0, -1)) { width = Teeth.W, depth = Teeth.D, e = 1 };
            foreach (var (s, x, y) in new[] { (6, -2.0, 29.9), (7, 0.0, 28.0), (8, 2.0, 29.9) })
                Teeth.Points(s, arc.LocalToGlobal(new Point3D(x, y, 0)), FeaturePoints.FacialAxisPoint, arc.LocalToGlobal(new Point3D(x, y, 0)));
            var buffer = IODataBuffer.Instance;
            buffer.ArcList = new List<Arc> { arc, null };
            buffer.InputToothIndexs = new List<int> { 6, 8, 7 };
            Measurement.Instance.GetCuspQuantity();
            Assert.Equal(2, buffer.DoubleList[0], 9);
        }

        // Two 2 mm boxes 1 mm apart: the gap between them and between their contact points.
        [Fact]
        public void DiastemaAndCongestion_MeasureTheGapBetweenNeighbours()
        {
            Teeth.FreshBuffer();
            Teeth.Box(7, new Point3D(-1.5, -30, 0), 1, 1, 1, "mesialPoint", new Point3D(-0.5, -31, -1), "distalPoint", new Point3D(-2.5, -31, -1));
            Teeth.Box(8, new Point3D(1.5, -30, 0), 1, 1, 1, "mesialPoint", new Point3D(0.5, -31, -1), "distalPoint", new Point3D(2.5, -31, -1));
            var buffer = IODataBuffer.Instance;
            buffer.PlaneList = new List<Plane> { Plane.XY, Plane.XY, Plane.XY };
            buffer.InputToothIndexs = new List<int> { 7, 8 };

            Measurement.Instance.GetDiastema();
            Assert.Equal(1, buffer.DoubleList[0], 6);
            Measurement.Instance.GetCongestion();
            Assert.Equal(1, buffer.DoubleList[0], 9);
        }

        // The upper mesiobuccal cusp over the lower buccal groove is class I; half a cusp forward is class II.
        [Fact]
        public void MolarRelationship_FollowsTheUpperMesialCusp()
        {
            foreach (var (cuspX, expected) in new[] { (7.0, AngleClassification.AngleI), (8.3, AngleClassification.AngleII) })
            {
                Teeth.FreshBuffer();
                Teeth.Points(2, new Point3D(5, 0, 0), "distalPoint", new Point3D(0, 1, 0), "mesialPoint", new Point3D(10, 1, 0), "mesialCuspPoint", new Point3D(cuspX, 0, 0));
                Teeth.Points(29, new Point3D(5, 0, -1), "distalPoint", new Point3D(0, 1, -1), "mesialPoint", new Point3D(10, 1, -1),
                    "mesialCuspPoint", new Point3D(8.5, 0, -1), "groovePoint", new Point3D(7, 0.5, -1), "distalCuspPoint", new Point3D(3, 0, -1));
                var buffer = IODataBuffer.Instance;
                buffer.PlaneList = new List<Plane> { Plane.XY, Plane.XY, Plane.XY };
                buffer.InputToothIndexs = new List<int> { 2, 29 };
                Measurement.Instance.GetRelationshipBetweenTwoMolars();
                Assert.Equal(expected, buffer.AngleClassification);
            }
        }

        // Crown torque: the long axis tipped 10° labio-lingually; crown tip (incline): tipped 5° mesio-distally.
        [Fact]
        public void CrownTorqueAndIncline_AreTheAxisTilts()
        {
            double a = 10 * Math.PI / 180, b = 5 * Math.PI / 180;
            var teeth = Teeth.FullArch();
            Teeth.Tetra(7, Teeth.ArchPoint(7), new Vector3D(0, -Math.Sin(a), -Math.Cos(a)), new Vector3D(0, -Math.Cos(a), Math.Sin(a)));
            Teeth.Tetra(8, Teeth.ArchPoint(8), new Vector3D(-Math.Sin(b), 0, -Math.Cos(b)), new Vector3D(0, -1, 0));
            var buffer = IODataBuffer.Instance;
            Measurement.Instance.GetDenturePlane();

            buffer.InputToothIndexs = new List<int> { 7 };
            Measurement.Instance.GetToothCrownTorque();
            Assert.Equal(a, buffer.DoubleList[0], 9);
            buffer.InputToothIndexs = new List<int> { 8 };
            Measurement.Instance.GetToothCrownInclineAngle();
            Assert.Equal(b, buffer.DoubleList[0], 9);
        }
    }
}
