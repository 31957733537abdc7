using System.Windows;
using cyleLio.Properties;

namespace cyleLio.View.DialogViews
{
    /// <summary>
    /// Shows the disclaimer before a plan is approved; ShowDialog returns true only when it is accepted.
    /// </summary>
    public partial class DisclaimerView : Window
    {
        public DisclaimerView()
        {
            InitializeComponent();
            Title = Rs.GetStringValue("DisclaimerTitle");
            txtDisclaimer.Text = Rs.GetStringValue("DisclaimerText");
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
