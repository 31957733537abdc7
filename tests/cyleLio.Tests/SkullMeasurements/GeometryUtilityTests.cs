using System;
using System.Windows;
using cymeTo.SkullMeasurements.Common;
using Xunit;

namespace cyleLio.Tests.SkullMeasurements
{
    public class GeometryUtilityTests
    {
        // SNA, SNB, U1-SN …: the angle at the vertex, in radians.
        [Fact]
        public void IncludeAngle_IsTakenAtTheVertex()
        {
            double angle = GeometryUtility.GetIncludeAngle(new Point(10, 0), new Point(0, 0), new Point(0, 5));
            Assert.Equal(Math.PI / 2, angle, 9);
            double sna = GeometryUtility.GetIncludeAngle(new Point(-10, 0), new Point(0, 0), new Point(10, 10)) / Math.PI * 180;
            Assert.Equal(135, sna, 9);
        }

        // U1-NA mm / L1-NB mm: distance from the incisor to its foot on the line.
        [Fact]
        public void PerpendicularFoot_GivesTheDistanceToTheLine()
        {
            Point foot = GeometryUtility.CalculateIntersectionPointWithPointVerticalLine(new Point(0, 0), new Point(4, 4), new Point(0, 2));
            Assert.Equal(1, foot.X, 9);
            Assert.Equal(1, foot.Y, 9);
            Assert.Equal(Math.Sqrt(2), GeometryUtility.GetLengthWithTwoPoints(new Point(0, 2), foot), 9);
            // N and A one above the other: the foot is straight across, not NaN.
            foot = GeometryUtility.CalculateIntersectionPointWithPointVerticalLine(new Point(3, 0), new Point(3, 5), new Point(0, 2));
            Assert.Equal(new Point(3, 2), foot);
        }

        // U1-L1, FMA, IMPA …: where the two lines cross, whichever of them is horizontal or vertical.
        [Fact]
        public void TwoLines_CrossAtOnePoint_ParallelLinesThrow()
        {
            Point p = GeometryUtility.CalculateIntersectionPointWithTwoLine(new Point(0, 0), new Point(2, 2), new Point(0, 4), new Point(4, 0));
            Assert.Equal(new Point(2, 2), p);
            p = GeometryUtility.CalculateIntersectionPointWithTwoLine(new Point(0, 0), new Point(2, 2), new Point(0, 3), new Point(5, 3));
            Assert.Equal(new Point(3, 3), p);
            p = GeometryUtility.CalculateIntersectionPointWithTwoLine(new Point(0, 0), new Point(2, 2), new Point(1, -5), new Point(1, 5));
            Assert.Equal(new Point(1, 1), p);
            p = GeometryUtility.CalculateIntersectionPointWithTwoLine(new Point(3, 0), new Point(3, 9), new Point(0, 1), new Point(1, 2));
            Assert.Equal(new Point(3, 4), p);

            Assert.Throws<Exception>(() => GeometryUtility.CalculateIntersectionPointWithTwoLine(new Point(0, 0), new Point(1, 1), new Point(0, 1), new Point(1, 2)));
        }

        // The angle arcs drawn on the X-ray: points at the arc radius along each arm.
        [Fact]
        public void ArcPoints_LieOnTheArmsAtTheRadius()
        {
            Point onArm = GeometryUtility.CalculateArcSegmentPoint(new Point(1, 1), new Point(-2, -3), 10);
            Assert.Equal(-5, onArm.X, 9);
            Assert.Equal(-7, onArm.Y, 9);

            Point start, end;
            GeometryUtility.GetTwoPointsForArc(10, Math.PI / 2, new Point(20, 0), new Point(0, 0), out start, out end);
            Assert.Equal(10, end.X, 9);
            Assert.Equal(0, end.Y, 9);
            Assert.Equal(0, start.X, 9);
            Assert.Equal(10, start.Y, 9);
        }
    }
}
