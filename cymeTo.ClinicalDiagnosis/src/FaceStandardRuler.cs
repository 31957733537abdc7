using System.Windows;
using System.Windows.Media;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// 面部标准线标尺: the face is split into three equal heights by four horizontal lines, with a
    /// vertical midline. FaceStandardLineView moves it (Margin) and zooms it (Width/Height) over the photo.
    /// </summary>
    public class FaceStandardRuler : FrameworkElement
    {
        private static readonly Pen _pen = CreatePen();

        public FaceStandardRuler()
        {
            // The view zooms by adding to Width and Height, so both start with a size.
            Width = 200;
            Height = 300;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        private static Pen CreatePen()
        {
            var pen = new Pen(Brushes.Red, 1);
            pen.Freeze();
            return pen;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double w = ActualWidth;
            double h = ActualHeight;
            for (int i = 0; i <= 3; i++)
            {
                double y = h * i / 3;
                drawingContext.DrawLine(_pen, new Point(0, y), new Point(w, y));
            }
            drawingContext.DrawLine(_pen, new Point(w / 2, 0), new Point(w / 2, h));
        }
    }
}
