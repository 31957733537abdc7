/*
 * Checks the rotation and frame helpers of TransformAlgorithms and the XML form of
 * CoordinateSystem. Euler angles are turned into matrices in ZYX and XYZ order and back, including
 * at a pitch of +-90 degrees, where only the matrix can be compared. A translated rotation is
 * split back into its two parts, and a frame built from an origin and three axes maps local points
 * into world space. AssertMatrix compares all sixteen entries to nine decimal places.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using cyleLio.Tests.CyleLioCore;
using cymeTo.Algorithm3D;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.Algorithm3D
{
    public class TransformAlgorithmsTests : CoreTestBase
    {
        // A tooth's treatment rotation is stored as ZYX Euler angles and rebuilt with GetRotation.
        [Fact]
        public void EulerAngles_RoundTripThroughTheirMatrices()
        {
            var r = new Vector3D(0.3, -0.4, 1.1);
            // With the world origin and axes, GetRotation must give exactly the ZYX matrix of r.
            // The recovered angles can match r only because the pitch of -0.4 lies inside (-pi/2,
            // pi/2).
            Transformation zyx = TransformAlgorithms.GetRotation(r, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            AssertMatrix(TransformAlgorithms.ZYXToRotationMatrix(r), zyx);
            DentalAlgorithmsTests.AssertPoint(r, TransformAlgorithms.RotationMatrixToVector(zyx), 1e-9);

            Transformation xyz = TransformAlgorithms.GetRotationXYZ(r, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            AssertMatrix(TransformAlgorithms.XYZToRotationMatrix(r), xyz);
            DentalAlgorithmsTests.AssertPoint(r, TransformAlgorithms.RotationMatrixToXYZ(xyz), 1e-9);
        }

        // At a pitch of +-90 degrees only one of the other two angles is free; the matrix must still be rebuilt.
        [Fact]
        public void EulerAngles_AtGimbalLock_RebuildTheSameMatrix()
        {
            foreach (double pitch in new[] { Math.PI / 2, -Math.PI / 2 })
            {
                // Here roll and yaw turn about the same axis, so many angle triples give this
                // matrix. The test rebuilds the matrix rather than comparing angles.
                var m = TransformAlgorithms.ZYXToRotationMatrix(0, pitch, 0.7);
                AssertMatrix(m, TransformAlgorithms.ZYXToRotationMatrix(TransformAlgorithms.RotationMatrixToZYX(m)));
                m = TransformAlgorithms.XYZToRotationMatrix(0.7, pitch, 0);
                AssertMatrix(m, TransformAlgorithms.XYZToRotationMatrix(TransformAlgorithms.RotationMatrixToXYZ(m)));
            }
        }

        [Fact]
        public void Decompose_SplitsTranslationFromRotation()
        {
            var rot = TransformAlgorithms.ZYXToRotationMatrix(0.2, 0.1, -0.5);
            // The rotation acts first and the translation after it. Decompose must return exactly
            // these two factors, so t * r gives tr back.
            var tr = new Translation(1, 2, 3) * rot;
            Transformation t, r;
            TransformAlgorithms.Decompose(tr, out t, out r);
            AssertMatrix(rot, r);
            DentalAlgorithmsTests.AssertPoint(new Vector3D(1, 2, 3), TransformAlgorithms.TranslationMatrixToVector(t));
            AssertMatrix(tr, t * r);

            // Origin (1,1,1) with AxisY as the first axis: local (2,0,0) goes to (1,1,1) + 2 *
            // (0,1,0) = (1,3,1).
            var frame = TransformAlgorithms.GetCoordinationTransformation(new Point3D(1, 1, 1), Vector3D.AxisY, Vector3D.AxisZ, Vector3D.AxisX);
            DentalAlgorithmsTests.AssertPoint(new Point3D(1, 3, 1), frame * new Point3D(2, 0, 0));
        }

        // Case files keep a tooth's frame as XML attributes; only what differs from the world frame is written.
        [Fact]
        public void CoordinateSystem_XmlRoundTrip()
        {
            // The two given axes are perpendicular, and AxisY x (-1,0,0) = (0,0,1) is the world Z
            // axis, so no AxisZ attribute may appear.
            var cs = new CoordinateSystem(new Point3D(1.5, -2, 3), Vector3D.AxisY, new Vector3D(-1, 0, 0));
            var ser = new XmlSerializer(typeof(CoordinateSystem));
            string xml = Xml(cs);
            Assert.DoesNotContain("AxisZ", xml);
            var back = (CoordinateSystem)ser.Deserialize(new StringReader(xml));
            Assert.True(cs.Equals(back));

            // A default frame equals the world frame, so not even its origin is written.
            xml = Xml(new CoordinateSystem());
            Assert.DoesNotContain("Origin", xml);
            Assert.True(new CoordinateSystem().Equals((CoordinateSystem)ser.Deserialize(new StringReader(xml))));

            // As a property the frame is written under the property's name, and what follows it must still be read.
            xml = Xml(new FrameHolder { Frame = cs, Tooth = 7 });
            // Tooth is read only if the frame's reader consumes its whole element.
            var held = (FrameHolder)new XmlSerializer(typeof(FrameHolder)).Deserialize(new StringReader(xml));
            Assert.True(cs.Equals(held.Frame));
            Assert.Equal(7, held.Tooth);
        }

        public class FrameHolder
        {
            public CoordinateSystem Frame { get; set; }
            public int Tooth { get; set; }
        }

        /// <summary>
        /// Compares to nine decimal places, because trigonometric round trips differ in the last
        /// bits.
        /// </summary>
        internal static void AssertMatrix(Transformation expected, Transformation actual)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    Assert.Equal(expected[i, j], actual[i, j], 9);
        }
    }
}
