/*
 * A WPF window that exposes a BoltonAnalysisResult through a dependency property, moves when
 * dragged with the left mouse button held, and closes from a button. Both event handlers send a
 * WebException to its own Helper handler and any other exception to a general one, breaking into
 * the debugger first when one is attached.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Net;

using cyleLio.Common;

namespace cyleLio.View
{
    /// <summary>
    /// Interaction logic for BoltonAnalysisDialog.xaml
    /// </summary>
    public partial class BoltonAnalysisDialog : Window
    {
        /// <summary>
        /// Registered with no default value or change callback, so the property stays null until a
        /// caller sets it, and WPF data binding can target it.
        /// </summary>
        public static readonly DependencyProperty AnalysisResultProperty = DependencyProperty.Register("AnalysisResult", typeof(BoltonAnalysisResult), typeof(BoltonAnalysisDialog));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, because bindings set the dependency
        /// property directly and would skip any extra logic placed here.
        /// </summary>
        public BoltonAnalysisResult AnalysisResult
        {
            get
            {
                return (BoltonAnalysisResult)GetValue(AnalysisResultProperty);
            }
            set
            {
                SetValue(AnalysisResultProperty, value);
            }
        }

        public BoltonAnalysisDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DragMove throws if the left button is not pressed, so the button-state check comes
        /// first.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (WebException ex)
            {
                // This catch must come before the general Exception catch, because C# rejects a
                // specific catch placed after a more general one.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                // Debugger.Break runs only under an attached debugger, so outside one the shared
                // handler is reached straight away.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures raised while the window closes reach the same two handlers used for
                // dragging.
                this.Close();
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

    }
}
