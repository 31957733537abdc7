/*
 * Code-behind for a measurement view that pairs a results list (measureResult) with an X-ray
 * editor (xrayEdit) and receives a view model and an image through two dependency properties. Its
 * two routed commands clear the current selection and the editor's drawn content. They then put a
 * new, untyped MeasureResult, built from the view model's landmark list, into the results control.
 * When the view becomes visible or the display language changes, it asks the results control and
 * the landmarks to reload or re-translate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using devDept.Geometry;
using cymeTo.SkullMeasurements.Model;
using cymeTo.SkullMeasurements.Enums;

namespace cymeTo.SkullMeasurements
{
    public partial class SkullMeasurementView : UserControl
    {
        /// <summary>
        /// Backed by VMProperty so XAML can bind it. It has no default value, so it is null until
        /// set, and both command handlers read VM.MeasurePointList, so it must be assigned before
        /// either command runs.
        /// </summary>
        public SkullMeasurementViewModel VM
        {
            get { return (SkullMeasurementViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }
        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(SkullMeasurementViewModel), typeof(SkullMeasurementView));

        public BitmapImage SkullXRayImage
        {
            get { return (BitmapImage)GetValue(XRayImageProperty); }
            set { SetValue(XRayImageProperty, value); }
        }
        /// <summary>
        /// Bindings use the registered name "SkullXRayImage", not the field name. No metadata is
        /// given, so a change triggers no callback here.
        /// </summary>
        public static readonly DependencyProperty XRayImageProperty =
            DependencyProperty.Register("SkullXRayImage", typeof(BitmapImage), typeof(SkullMeasurementView));

        public SkullMeasurementView()
        {
            InitializeComponent();

            // Static event, so this view is notified whenever the display language changes while it
            // is loaded; the handler re-reads every result's texts and the point names.
            cymeTo.Resources.LocalizableResourceCulture.FollowWhileLoaded(this, LocalizableResourceCulture_CultureChanged);
        }

        void LocalizableResourceCulture_CultureChanged(object sender, EventArgs e)
        {
            // Results are re-translated before the point names; with an empty result list, only
            // the point names are updated.
            foreach (MeasureResult result in measureResult.MeasureResultList)
            {
                result.UpdateLocalizableResources();
            }

            MeasurePoints.UpdatePointNamesWithMultiLanguage();
        }

        private void measureResult_MeasureResultSelectionChanged(object sender, RoutedEventArgs e)
        {

        }

        private void _this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            // Reload only on a hidden-to-visible change, not when the view is hidden again, and,
            // as in MeasureResultControl's constructor, only when every landmark is set.
            if(!oldValue && newValue && MeasurePoints.PointsIsNotNull())
            {
                measureResult.LoadData();
            }
        }


        private void MeasureDistance_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MeasureDistance_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deselecting first means no existing result stays highlighted once the new, unsaved
            // result becomes the selected item, and clearing grdContainer removes whatever the
            // editor had drawn for the previous one.
            measureResult.lbxMeasureItems.UnselectAll();
            xrayEdit.grdContainer.Children.Clear();

            MeasureResult newMeasureResult = new MeasureResult();
            newMeasureResult.MeasurePoints = VM.MeasurePointList;
            // ItemType None leaves the measurement kind open; this handler and
            // MeasureAngle_Executed build the same result, so the command chosen does not decide
            // the kind here.
            newMeasureResult.ItemType = MeasureItemTypes.None;
            measureResult.SeletecdMeasureItem = newMeasureResult;
        }

        private void MeasureAngle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MeasureAngle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            measureResult.lbxMeasureItems.UnselectAll();
            xrayEdit.grdContainer.Children.Clear();
            MeasureResult newMeasureResult = new MeasureResult();
            newMeasureResult.MeasurePoints = VM.MeasurePointList;
            newMeasureResult.ItemType = MeasureItemTypes.None;
            measureResult.SeletecdMeasureItem  = newMeasureResult;
        }

        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }
    }
}
