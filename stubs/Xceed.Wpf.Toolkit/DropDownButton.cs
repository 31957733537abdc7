// Stand-in for Xceed's DropDownButton (not served by any registry): a plain toggle button that shows its
// DropDownContent in a popup below it while IsOpen is true.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub is the toggle button itself, unlike Xceed's DropDownButton, a ContentControl whose
    /// template holds the toggle and the popup. IsChecked and IsOpen are kept equal by
    /// OnIsOpenChanged, OnChecked and OnUnchecked.
    /// </summary>
    public class DropDownButton : ToggleButton
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(DropDownButton), new PropertyMetadata(null, OnDropDownContentChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(DropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        private readonly Popup _popup;

        public DropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            _popup.Closed += (s, e) => IsOpen = false;
            AddLogicalChild(_popup);
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get { return new object[] { Content, _popup }.GetEnumerator(); }
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton button = (DropDownButton)d;
            UIElement element = e.NewValue as UIElement;
            button._popup.Child = element ?? new ContentPresenter { Content = e.NewValue };
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DropDownButton button = (DropDownButton)d;
            bool open = (bool)e.NewValue;
            button._popup.IsOpen = open;
            button.IsChecked = open;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsOpen = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsOpen = false;
        }
    }
}
