/*
 * Two dependency properties drive the notice. IsShow switches Visibility and starts a 2.5-second
 * DispatcherTimer whose tick sets IsShow back to false. TipContent is bound into the inner
 * TextBlock, and changing it while the tip is up restarts that timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace cymeTo.Core.Control
{
    /// <summary>
    /// A short notice laid over the window: setting IsShow shows TipContent in a dark box in
    /// the middle, which hides itself again after a few seconds. It never takes the mouse.
    /// </summary>
    public class Tip : UserControl
    {
        public static readonly DependencyProperty TipContentProperty = DependencyProperty.Register(
            "TipContent", typeof(string), typeof(Tip), new PropertyMetadata(string.Empty, OnTipContentChanged));

        public static readonly DependencyProperty IsShowProperty = DependencyProperty.Register(
            "IsShow", typeof(bool), typeof(Tip), new PropertyMetadata(false, OnIsShowChanged));

        private readonly DispatcherTimer hideTimer;

        public string TipContent
        {
            get { return (string)GetValue(TipContentProperty); }
            set { SetValue(TipContentProperty, value); }
        }

        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }

        public Tip()
        {
            // Clicks pass through to whatever lies under the tip.
            IsHitTestVisible = false;
            // Starting collapsed matches the IsShow default of false.
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;

            TextBlock text = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 16,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 480,
                Margin = new Thickness(24, 12, 24, 12),
            };
            // The binding's source is the control itself, so it works whatever DataContext the
            // window supplies.
            text.SetBinding(TextBlock.TextProperty, new Binding("TipContent") { Source = this });
            // The 0xCC alpha makes the box about 80% opaque (204/255).
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x30, 0x30, 0x30)),
                CornerRadius = new CornerRadius(6),
                Child = text,
            };

            hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2.5) };
            // The tick goes through OnIsShowChanged, which stops the timer, so it fires once per
            // showing.
            hideTimer.Tick += (sender, e) => IsShow = false;
        }

        private static void OnIsShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tip tip = (Tip)d;
            // WPF calls this only when the value changes, so setting IsShow to true while it is
            // already true does not restart the countdown.
            tip.hideTimer.Stop();
            tip.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            if ((bool)e.NewValue)
            {
                tip.hideTimer.Start();
            }
        }

        private static void OnTipContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A new text while the tip is up gets its own full showing time.
            Tip tip = (Tip)d;
            // While hidden, a new text changes no timing; the next showing starts a fresh
            // countdown.
            if (tip.IsShow)
            {
                tip.hideTimer.Stop();
                tip.hideTimer.Start();
            }
        }
    }
}
