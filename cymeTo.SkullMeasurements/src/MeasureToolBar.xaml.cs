/*
 * Code-behind for a toolbar whose toggle buttons act as one exclusive group that chooses the
 * measurement mode on the bound view model. Checking a button writes its mode to VM and then
 * unchecks every other ToggleButton directly inside splContainer.
 */
using cymeTo.SkullMeasurements.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace cymeTo.SkullMeasurements
{
    /// <summary>
    /// MeasureToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class MeasureToolBar : UserControl
    {
        public SkullMeasurementViewModel VM
        {
            get { return (SkullMeasurementViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(SkullMeasurementViewModel), typeof(MeasureToolBar));

        public MeasureToolBar()
        {
            InitializeComponent();
        }

        private void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tbtn = sender as ToggleButton;
            // The Tag is read as an integer and cast to MeasureMode. For example, a Tag of "3"
            // selects mode 3. A null Tag gives 0.
            int tag_value = Convert.ToInt32(tbtn.Tag);
            // VM is dereferenced here, so it has to be assigned before any button is checked.
            VM.MeasureMode = (MeasureMode)tag_value;

            for (int i = 0; i < splContainer.Children.Count; i++)
            {
                ToggleButton tb = splContainer.Children[i] as ToggleButton;
                // The sender is skipped so that it stays checked, and children that are not
                // ToggleButtons are ignored. Unchecking raises Unchecked, not Checked, so this
                // handler does not run again.
                if (tb != null && tb != tbtn)
                {
                    tb.IsChecked = false;
                }
            }
        }
    }
}
