/*
 * A base window class whose look comes from its own theme style. Once its template is applied, it
 * connects the standard close, maximize, minimize and restore system commands to itself. Maximize
 * and restore are enabled only when ResizeMode allows resizing, while minimize is enabled whenever
 * ResizeMode is not NoResize. Each handler catches its own exceptions: it breaks into an attached
 * debugger, then passes web exceptions and all other exceptions to separate Helper handlers, so
 * nothing escapes into command routing.
 */
using cyleLio.Common;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SystemCommands = System.Windows.SystemCommands;

// WindowEx takes its default style from Themes/Generic.xaml in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace cyleLio.Windows.Controls
{
    public class WindowEx : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WindowEx()
        {
            // Registers typeof(WindowEx) as the default style key, so WPF looks up WindowEx's own
            // theme style instead of Window's. A subclass keeps this key unless it overrides the
            // metadata again.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WindowEx), new FrameworkPropertyMetadata(typeof(WindowEx)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WindowEx()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template's caption buttons can raise the SystemCommands, which bubble up to
            // these window-level bindings. A new set is added each time the template is applied.
            // Close has no CanExecute handler, so it is always enabled.
            CommandBindings.Add(new CommandBinding(
                            SystemCommands.CloseWindowCommand,
                            OnCloseWindow));
            CommandBindings.Add(new CommandBinding(
                SystemCommands.MaximizeWindowCommand,
                OnMaximizeWindow, OnCanResizeWindow));
            CommandBindings.Add(new CommandBinding(
                SystemCommands.MinimizeWindowCommand,
                OnMinimizeWindow, OnCanMinimizeWindow));
            CommandBindings.Add(new CommandBinding(
                            SystemCommands.RestoreWindowCommand,
                            OnRestoreWindow, OnCanResizeWindow));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // CanMinimize and NoResize both disable maximize and restore, because this handler
                // backs both commands.
                e.CanExecute = (this.ResizeMode == ResizeMode.CanResize
                    || this.ResizeMode == ResizeMode.CanResizeWithGrip);
            }
            catch (System.Net.WebException we)
            {
                // This catch must come before the general Exception catch, because a WebException
                // would otherwise be handled there.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Minimize is enabled for CanMinimize, CanResize and CanResizeWithGrip.
                e.CanExecute = this.ResizeMode != ResizeMode.NoResize;
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                // SystemCommands.CloseWindow calls Close, so the normal Closing and Closed events
                // still run.
                SystemCommands.CloseWindow(this);
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.MaximizeWindow(this);
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                SystemCommands.MinimizeWindow(this);
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Restore returns a maximized or minimized window to the Normal state.
                SystemCommands.RestoreWindow(this);
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting WindowState directly does not consult OnCanMinimizeWindow, so this
                // minimizes the window even when ResizeMode is NoResize.
                this.WindowState = WindowState.Minimized;
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
    }
}
