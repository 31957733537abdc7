/*
 * Hosts the menu bar user control and exposes its MenuBarViewModel as the VM dependency property
 * so XAML can bind a view model into it; the property change callback is empty.
 */
using cyleLio.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio
{
	/// <summary>
	/// MenuBar.xaml 的交互逻辑
	/// </summary>
	public partial class MenuBar : UserControl
	{
		public static readonly DependencyProperty VMProperty =
			DependencyProperty.Register("VM", typeof(MenuBarViewModel), typeof(MenuBar),
			new PropertyMetadata((d, e) => 
			{

			}));
		public MenuBarViewModel VM
        {
			get { return (MenuBarViewModel)GetValue(VMProperty); }
			set { SetValue(VMProperty, value); }
		}
		public MenuBar()
		{
			InitializeComponent();
		}
	}
}
