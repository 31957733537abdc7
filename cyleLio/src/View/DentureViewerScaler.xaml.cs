/*
 * Zoom control for a denture viewer. A dependency property carries the view model, and the zoom-in
 * and zoom-out command handlers forward to its ZoomIn and ZoomOut. Both commands are enabled only
 * while a view model is set. An exception during zoom is caught, breaks into an attached debugger,
 * and is then passed with its source, message and stack trace to OutputError rather than
 * propagated.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cyleLio.ViewModel;

namespace cyleLio.View
{
    /// <summary>
    /// DentureViewerScaler.xaml 的交互逻辑
    /// </summary>
    public partial class DentureViewerScaler : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with a null default, so both commands stay disabled
        /// until a view model is bound.
        /// </summary>
        public static readonly DependencyProperty DentureViewerVMProperty;

        public DentureViewerViewModel DentureViewerVM
        {
            get
            {
                return (DentureViewerViewModel)GetValue(DentureViewerVMProperty);
            }
            set
            {
                SetValue(DentureViewerVMProperty, value);
            }
        }

        public DentureViewerScaler()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The callback only casts the sender and takes no other action on change.
        /// </summary>
        private static void OnDentureViewerVMChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DentureViewerScaler _ = (DentureViewerScaler)d;
        }

        private void ZoomInCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabling the command while the view model is null keeps ZoomInExecuted from
            // dereferencing null.
            e.CanExecute = DentureViewerVM != null;
        }

        private void ZoomInExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DentureViewerVM.ZoomIn();
            }
            catch (Exception exception)
            {
                // The break happens only under a debugger; in normal runs the exception is just
                // reported.
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(exception.Source, exception.Message, exception.StackTrace);
            }
        }

        private void ZoomOutCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureViewerVM != null;
        }

        private void ZoomOutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DentureViewerVM.ZoomOut();
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached) Debugger.Break();
                GlobalManager.MM.OutputError(exception.Source, exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// Runs before any instance is created, so the property is registered before
        /// InitializeComponent binds it.
        /// </summary>
        static DentureViewerScaler()
        {
            DentureViewerVMProperty = DependencyProperty.Register(nameof(DentureViewerVM), typeof(DentureViewerViewModel), typeof(DentureViewerScaler), new PropertyMetadata(null, OnDentureViewerVMChanged));
        }
    }
}
