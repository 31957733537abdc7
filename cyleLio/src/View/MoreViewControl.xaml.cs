/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// MoreViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class MoreViewControl : UserControl
    {
        public MoreViewControl()
        {
            InitializeComponent();
        }
    }
}
