using System.Windows.Controls;

namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// Message layer over the X-ray work space in SkullMeasurementView; nothing writes to it yet.
    /// </summary>
    public partial class BubbleMessage : UserControl
    {
        public BubbleMessage()
        {
            InitializeComponent();
        }
    }
}
