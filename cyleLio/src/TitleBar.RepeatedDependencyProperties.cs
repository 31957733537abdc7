/*
 * Registers two attached properties owned by TitleBar, each with a default value and a change
 * callback that WPF calls whenever the property's value on an element changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace cyleLio
{
    /// <summary>
    /// TitleBar.xaml の相互作用ロジック
    /// </summary>
    public partial class TitleBar : UserControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached(
            "IsChecked", typeof(bool), typeof(TitleBar),
            new PropertyMetadata(false, IsCheckedChanged));

        /// <summary>
        /// Typed as object with a null default, so any value can be attached.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.RegisterAttached(
            "VM", typeof(object), typeof(TitleBar),
            new PropertyMetadata(null, VMChanged));
    }
}
