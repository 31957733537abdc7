using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace cymeTo.Windows.Helpers
{
    /// <summary>
    /// Drags data onto one drop target (a viewport) with a preview that follows the mouse over it.
    /// </summary>
    public class DragHelper
    {
        private readonly UIElement _dropTarget;
        private readonly string _previewFormat;

        /// <param name="dropTarget">The element the data is dropped on; it accepts drops while the drag runs.</param>
        /// <param name="previewFormat">Format under which the preview travels with the data.</param>
        public DragHelper(UIElement dropTarget, string previewFormat)
        {
            _dropTarget = dropTarget;
            _previewFormat = previewFormat;
        }

        /// <summary>
        /// Runs the drag and returns when it ends (dropped or cancelled).
        /// </summary>
        public DragDropEffects DoDragDrop(DataObject data, UIElement preview)
        {
            if (!string.IsNullOrEmpty(_previewFormat))
                data.SetData(_previewFormat, preview);

            bool allowDrop = _dropTarget.AllowDrop;
            _dropTarget.AllowDrop = true;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_dropTarget);
            PreviewAdorner adorner = layer == null ? null : new PreviewAdorner(_dropTarget, preview);
            if (adorner != null)
                layer.Add(adorner);
            DragEventHandler follow = (s, e) => adorner?.MoveTo(e.GetPosition(_dropTarget));
            _dropTarget.PreviewDragOver += follow;
            try
            {
                return DragDrop.DoDragDrop(_dropTarget, data, DragDropEffects.Copy);
            }
            finally
            {
                _dropTarget.PreviewDragOver -= follow;
                if (adorner != null)
                    layer.Remove(adorner);
                _dropTarget.AllowDrop = allowDrop;
            }
        }

        /// <summary>
        /// Shows the preview element at the mouse position over the drop target.
        /// </summary>
        private sealed class PreviewAdorner : Adorner
        {
            private readonly UIElement _preview;
            private Point _position;

            public PreviewAdorner(UIElement adornedElement, UIElement preview) : base(adornedElement)
            {
                _preview = preview;
                IsHitTestVisible = false;
                AddVisualChild(_preview);
            }

            public void MoveTo(Point position)
            {
                _position = position;
                InvalidateArrange();
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => _preview;

            protected override Size MeasureOverride(Size constraint)
            {
                _preview.Measure(constraint);
                return _preview.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _preview.Arrange(new Rect(_position, _preview.DesiredSize));
                return finalSize;
            }
        }
    }
}
