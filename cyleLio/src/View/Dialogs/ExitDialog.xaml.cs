using System;
using System.Diagnostics;
using System.Windows;

namespace cyleLio.View.Dialogs
{
    /// <summary>
    /// ExitDialog.xaml's logical code
    /// </summary>
    public partial class ExitDialog : Window
    {
        #region Constructor
        /// <summary>
        /// Structure
        /// </summary>
        public ExitDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        /// <summary>
        /// The logic of closing the program
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting DialogResult to true closes the dialog and makes ShowDialog return true.
                // This only works on a window opened with ShowDialog; otherwise it throws, which
                // the handler below reports. Cancel needs no handler because IsCancel makes
                // ShowDialog return false.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(ex.Source, ex.Message, ex.StackTrace);
            }
        }
        #endregion
    }
}
