/*
 * Provides six reference dental-arch shapes (upper and lower jaw, each in small, medium and large)
 * and a sampled curve for each, built either from hand-set point outlines or from coefficient
 * pairs. The six fixed point lists are normalized and turned into degree-2 curves once, when the
 * class is first used, and are shared by every instance. The constructor picks one of two arch
 * kinds for all six shapes, then passes each through UtilArch.GetArchCurve with the same range and
 * step. FitPlane later moves just one of these stored curves onto a given plane.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cymeTo.Algorithm3D.Model
{
    public class StandardArch
    {
        /// <summary>
        /// Outline of the small upper arch in the XY plane, symmetric about X = 0 with its apex at
        /// (0, 7.8); the other five lists follow the same thirteen-point, mirrored layout.
        /// </summary>
        private static List<Point3D> archUpperSmallPoints = new List<Point3D>() 
        {
            new Point3D(-3.5, 1.2, 0), 
            new Point3D(-3.2, 3, 0), 
            new Point3D(-2.75, 4.8, 0),
            new Point3D(-2.4, 5.8, 0), 
            new Point3D(-1.9, 6.8, 0), 
            new Point3D(-1.1, 7.5, 0), 
            new Point3D(0, 7.8, 0), 
            new Point3D(1.1, 7.5, 0), 
            new Point3D(1.9, 6.8, 0), 
            new Point3D(2.4, 5.8, 0), 
            new Point3D(2.75, 4.8, 0), 
            new Point3D(3.2, 3, 0), 
            new Point3D(3.5, 1.2, 0)
        };
        /// <summary>
        /// Static initializers run in the order they are written, so each point list must stay
        /// above the curve built from it; otherwise NormalizeArchPoints would receive null.
        /// </summary>
        private static Curve curveUpperSmallArch = new Curve(2, NormalizeArchPoints(archUpperSmallPoints));

        private static List<Point3D> archUpperMediumPoints = new List<Point3D>() 
        {
            new Point3D(-3.6, 3, 0), 
            new Point3D(-3.1, 5.8, 0), 
            new Point3D(-2.9, 6.8, 0),
            new Point3D(-2.5, 7.8, 0), 
            new Point3D(-2, 8.8, 0), 
            new Point3D(-1.2, 9.5, 0), 
            new Point3D(0, 9.8, 0), 
            new Point3D(1.2, 9.5, 0), 
            new Point3D(2, 8.8, 0), 
            new Point3D(2.5, 7.8, 0), 
            new Point3D(2.9, 6.8, 0), 
            new Point3D(3.1, 5.8, 0), 
            new Point3D(3.6, 3, 0)
        };
        private static Curve curveUpperMediumArch = new Curve(2, NormalizeArchPoints(archUpperMediumPoints));

        private static List<Point3D> archUpperLargePoints = new List<Point3D>()
        {
            new Point3D(-3.8, 5.3, 0), 
            new Point3D(-3.2, 7.8, 0), 
            new Point3D(-2.9, 8.8, 0),
            new Point3D(-2.5, 9.8, 0), 
            new Point3D(-2, 10.8, 0), 
            new Point3D(-1.3, 11.5, 0), 
            new Point3D(0, 11.8, 0), 
            new Point3D(1.3, 11.5, 0), 
            new Point3D(2, 10.8, 0), 
            new Point3D(2.5, 9.8, 0), 
            new Point3D(2.9, 8.8, 0), 
            new Point3D(3.2, 7.8, 0), 
            new Point3D(3.8, 5.3, 0)
        };
        private static Curve curveUpperLargeArch = new Curve(2, NormalizeArchPoints(archUpperLargePoints));

        private static List<Point3D> archLowerSmallPoints = new List<Point3D>()
        {
            new Point3D(-3.5, 0.9, 0), 
            new Point3D(-3, 3.6, 0), 
            new Point3D(-2.5, 5.4, 0),
            new Point3D(-2, 6.6, 0), 
            new Point3D(-1.5, 7.2, 0), 
            new Point3D(-1, 7.5, 0), 
            new Point3D(0, 7.7, 0), 
            new Point3D(1, 7.5, 0), 
            new Point3D(1.5, 7.2, 0), 
            new Point3D(2, 6.6, 0), 
            new Point3D(2.5, 5.4, 0), 
            new Point3D(3, 3.6, 0), 
            new Point3D(3.5, 0.9, 0)
        };
        private static Curve curveLowerSmallArch = new Curve(2, NormalizeArchPoints(archLowerSmallPoints));

        private static List<Point3D> archLowerMediumPoints = new List<Point3D>()
        {
            new Point3D(-3.7, 2.5, 0), 
            new Point3D(-3, 6, 0), 
            new Point3D(-2.5, 7.7, 0),
            new Point3D(-2, 8.8, 0), 
            new Point3D(-1.5, 9.3, 0), 
            new Point3D(-1, 9.5, 0), 
            new Point3D(0, 9.8, 0), 
            new Point3D(1, 9.5, 0), 
            new Point3D(1.5, 9.3, 0), 
            new Point3D(2, 8.8, 0), 
            new Point3D(2.5, 7.7, 0), 
            new Point3D(3, 6, 0), 
            new Point3D(3.7, 2.5, 0)
        };
        private static Curve curveLowerMediumArch = new Curve(2, NormalizeArchPoints(archLowerMediumPoints));

        private static List<Point3D> archLowerLargePoints = new List<Point3D>()
        {
            new Point3D(-3.8, 5d, 0), 
            new Point3D(-3, 8.5, 0), 
            new Point3D(-2.5, 9.9, 0),
            new Point3D(-2, 10.9, 0), 
            new Point3D(-1.5, 11.3, 0), 
            new Point3D(-1, 11.6, 0), 
            new Point3D(0, 11.8, 0), 
            new Point3D(1, 11.6, 0), 
            new Point3D(1.5, 11.3, 0), 
            new Point3D(2, 10.9, 0), 
            new Point3D(2.5, 9.9, 0), 
            new Point3D(3, 8.5, 0), 
            new Point3D(3.8, 5, 0)
        };
        private static Curve curveLowerLargeArch = new Curve(2, NormalizeArchPoints(archLowerLargePoints));

        /// <summary>
        /// Coefficient pairs handed to ArchSimulate when the constructor takes the non-power
        /// branch; the A and B of each pair go to the arch of the same size and jaw.
        /// </summary>
        private static double smallUpperA = 0.000040491;
        private static double smallUpperB = 0.033263;

        private static double normalUpperA = 0.000034365;
        private static double normalUpperB = 0.032447;

        private static double bigUpperA = 0.0000227;
        private static double bigUpperB = 0.028277;

        private static double smallLowerA = 0.000037634;
        private static double smallLowerB = 0.041222;

        private static double normalLowerA = 0.000020198;
        private static double normalLowerB = 0.040564;
        
        private static double bigLowerA = 0.000026643;
        private static double bigLowerB = 0.028465;

        /// <summary>
        /// Each arch and its curve are set only in the constructor; the curve is what FitPlane
        /// moves afterwards.
        /// </summary>
        public Arch SmallUpperArch { get; }
        public Curve SmallUpperCurve { get; }

        public Arch NormalUpperArch { get; }
        public Curve NormalUpperCurve { get; }

        public Arch BigUpperArch { get; }
        public Curve BigUpperCurve { get; }

        public Arch SmallLowerArch { get; }
        public Curve SmallLowerCurve { get; }

        public Arch NormalLowerArch { get; }
        public Curve NormalLowerCurve { get; }

        public Arch BigLowerArch { get; }
        public Curve BigLowerCurve { get; }

        /// <summary>
        /// A negative maxValue is used by its absolute value, so for example -40 and 40 give the
        /// same curves.
        /// </summary>
        public StandardArch(ArchType type, double maxValue = 40, bool bByXValue = false)
        {
            // The same step is passed to all six GetArchCurve calls, so every curve is produced
            // with identical spacing.
            double interval = 0.1;//Default 0.1
            if (maxValue < 0)
                maxValue *= (-1);

            // Only ArchType.power uses the static outline curves; any other value builds all six
            // arches from the coefficient pairs instead.
            if (type == ArchType.power)
            {
                // Every instance built this way is handed the same shared static Curve objects.
                SmallUpperArch = new ArchDraw(curveUpperSmallArch);
                NormalUpperArch = new ArchDraw(curveUpperMediumArch);
                BigUpperArch = new ArchDraw(curveUpperLargeArch);
                SmallLowerArch = new ArchDraw(curveLowerSmallArch);
                NormalLowerArch = new ArchDraw(curveLowerMediumArch);
                BigLowerArch = new ArchDraw(curveLowerLargeArch);
            }
            else
            {
                SmallUpperArch = new ArchSimulate(smallUpperA, smallUpperB);
                NormalUpperArch = new ArchSimulate(normalUpperA, normalUpperB);
                BigUpperArch = new ArchSimulate(bigUpperA, bigUpperB);
                SmallLowerArch = new ArchSimulate(smallLowerA, smallLowerB);
                NormalLowerArch = new ArchSimulate(normalLowerA, normalLowerB);
                BigLowerArch = new ArchSimulate(bigLowerA, bigLowerB);
            }

            // These calls run after the branch so both arch kinds go through the same curve step
            // with the same maxValue, interval and bByXValue.
            SmallUpperCurve = UtilArch.GetArchCurve(SmallUpperArch, maxValue, interval, bByXValue);
            NormalUpperCurve = UtilArch.GetArchCurve(NormalUpperArch, maxValue, interval, bByXValue);
            BigUpperCurve = UtilArch.GetArchCurve(BigUpperArch, maxValue, interval, bByXValue);
            SmallLowerCurve = UtilArch.GetArchCurve(SmallLowerArch, maxValue, interval, bByXValue);
            NormalLowerCurve = UtilArch.GetArchCurve(NormalLowerArch, maxValue, interval, bByXValue);
            BigLowerCurve = UtilArch.GetArchCurve(BigLowerArch, maxValue, interval, bByXValue);
        }

        /// <summary>
        /// Shifts and flips an outline so its lowest points sit at Y = 0 and the rest go negative,
        /// keeping X and Z as they are.
        /// </summary>
        private static List<Point3D> NormalizeArchPoints(List<Point3D> points)
        {
            // Despite its name, maxY ends up holding the smallest Y in the list. For an empty list
            // it stays Double.MaxValue and an empty list is returned.
            double maxY = Double.MaxValue;
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].Y < maxY)
                    maxY = points[i].Y;
            }

            // Each output point has Y equal to that smallest Y minus its own Y. For the small
            // upper outline the smallest Y is 1.2, so the end points get 0 and the apex at 7.8
            // gets 1.2 - 7.8 = -6.6.
            List<Point3D> ret = new List<Point3D>();
            for (int i = 0; i < points.Count; i++)
                ret.Add(new Point3D(points[i].X, maxY - points[i].Y, points[i].Z));

            return ret;
        }

        /// <summary>
        /// Picks one of the six arches from the jaw flag and the size, asks that arch for a
        /// transformation onto the plane, and applies it to the matching curve in place. The other
        /// five curves are left as they are.
        /// </summary>
        public void FitPlane(Plane plane, bool bUpper, ArchSize size)
        {
            if (bUpper)
            {
                // Any size other than small or medium falls through to the large arch.
                if (size == ArchSize.small)
                {
                    var fit1 = SmallUpperArch.FitPlane(plane);
                    // The curve is moved in place, so each later call transforms the already moved
                    // curve again instead of starting over from the original.
                    SmallUpperCurve.TransformBy(fit1);
                }
                else if (size == ArchSize.medium)
                {
                    var fit2 = NormalUpperArch.FitPlane(plane);
                    NormalUpperCurve.TransformBy(fit2);
                }
                else
                {
                    var fit3 = BigUpperArch.FitPlane(plane);
                    BigUpperCurve.TransformBy(fit3);
                }
            }
            else
            {
                if (size == ArchSize.small)
                {
                    var fit4 = SmallLowerArch.FitPlane(plane);
                    SmallLowerCurve.TransformBy(fit4);
                }
                else if (size == ArchSize.medium)
                {
                    var fit5 = NormalLowerArch.FitPlane(plane);
                    NormalLowerCurve.TransformBy(fit5);
                }
                else
                {
                    var fit6 = BigLowerArch.FitPlane(plane);
                    BigLowerCurve.TransformBy(fit6);
                }
            }
        }
    }
}
