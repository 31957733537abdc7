using System.Windows.Controls;

namespace cyleLio
{
    /// <summary>
    /// TitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class TitleBar : UserControl
    {
    }
}
