// Stand-in for Blend's Arc shape (not served by any registry): a plain ring segment from StartAngle to EndAngle
// (degrees, clockwise from the top) inside the shape's box, ArcThickness pixels wide.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Media;

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(
            "ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessUnitProperty = DependencyProperty.Register(
            "ArcThicknessUnit", typeof(UnitType), typeof(Arc), new FrameworkPropertyMetadata(UnitType.Pixel, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        public UnitType ArcThicknessUnit
        {
            get { return (UnitType)GetValue(ArcThicknessUnitProperty); }
            set { SetValue(ArcThicknessUnitProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = double.IsNaN(Width) ? ActualWidth : Width;
                double height = double.IsNaN(Height) ? ActualHeight : Height;
                double radius = Math.Min(width, height) / 2;
                if (radius <= 0)
                    return Geometry.Empty;
                Point center = new Point(width / 2, height / 2);
                // ArcThickness is always read as pixels here because ArcThicknessUnit is never
                // consulted. Blend's Arc also accepts a percent unit, which scales the thickness
                // to the radius.
                double inner = Math.Max(0, radius - ArcThickness);
                double sweep = Math.Max(-359.99, Math.Min(359.99, EndAngle - StartAngle));

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    bool large = Math.Abs(sweep) > 180;
                    SweepDirection outward = sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                    SweepDirection back = sweep >= 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                    context.BeginFigure(PointOn(center, radius, StartAngle), true, true);
                    context.ArcTo(PointOn(center, radius, StartAngle + sweep), new Size(radius, radius), 0, large, outward, true, false);
                    context.LineTo(PointOn(center, inner, StartAngle + sweep), true, false);
                    context.ArcTo(PointOn(center, inner, StartAngle), new Size(inner, inner), 0, large, back, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private static Point PointOn(Point center, double radius, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new Point(center.X + radius * Math.Sin(radians), center.Y - radius * Math.Cos(radians));
        }
    }
}
