/*
 * Hosts the work area for a WorkAreaViewModel supplied through the VM dependency property, and
 * uses itself as data context so XAML bindings reach that property. Assigning VM moves the gallery
 * view mode subscription from the old model to the new one. When a dragged file list's first path
 * ends with the plan extension, the drag shows a copy effect and the drop asks the main window
 * model to open it. Each resize copies the control's actual size into the composite editor's
 * gallery dimensions.
 */
using cyleLio.Common;
using cyleLio.View;
using cyleLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio
{
    /// <summary>
    /// WorkArea.xaml 的交互逻辑
    /// </summary>
    public partial class WorkArea : UserControl
    {
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(WorkAreaViewModel), typeof(WorkArea), new PropertyMetadata(null, VMChanged));
        public WorkAreaViewModel VM
        {
            get { return (WorkAreaViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }
        public WorkArea()
        {
            InitializeComponent();
            this.DataContext = this;
            this.SizeChanged += WorkArea_SizeChanged;
        }

        /// <summary>
        /// Unsubscribing the old model first stops a replaced model from holding a reference to the
        /// handler.
        /// </summary>
        static void VMChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WorkAreaViewModel oldVM = e.OldValue as WorkAreaViewModel;
            if (oldVM != null)
                oldVM.GalleryViewModeChanged -= VM_GalleryViewModeChanged;

            WorkAreaViewModel newVM = e.NewValue as WorkAreaViewModel;
            if (newVM != null)
                newVM.GalleryViewModeChanged += VM_GalleryViewModeChanged;
        }
        static void VM_GalleryViewModeChanged(object sender, object e)
        {

        }

        private void WorkArea_PreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] temps = e.Data.GetData(DataFormats.FileDrop) as string[];
                // Only the first dropped path is checked, case-insensitively, so extra files in
                // the same drop are ignored.
                if (temps != null && temps.Length > 0 && temps[0].EndsWith(FileExt.iFaceEntry, StringComparison.InvariantCultureIgnoreCase))
                {
                    VM.MainWindowVM.OpenPlan(temps[0]);
                }
            }
        }

        private void WorkArea_PreviewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] temps = e.Data.GetData(DataFormats.FileDrop) as string[];
                    if (temps != null && temps.Length > 0 && temps[0].EndsWith(FileExt.iFaceEntry, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For any other data the effect is left unchanged.
                        e.Effects = DragDropEffects.Copy;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }

        private void WorkArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // VM must be set before the first resize, because this handler dereferences it without
            // a null check.
            VM.CompositeEditorViewModel.GalleryViewHeight = this.ActualHeight;
            VM.CompositeEditorViewModel.GalleryViewWidth = this.ActualWidth;
        }
    }
}
