/*
 * Makes a custom dialog window that moves when its header is dragged and resizes when named edge
 * elements are dragged, by sending the native system size command through user32. The constructor
 * hooks SourceInitialized, which captures the handle source that DragResize later needs. It also
 * hooks a window-wide mouse move handler that resets the cursor. Edge elements named with the
 * Resize prefix take their direction and cursor from their own names. Minimize and close only hide
 * the window.
 */
using cyleLio.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace cyleLio.View.DialogViews
{
	public partial class StagingViewDialog : Window
	{
		/// <summary>
		/// Resize handles are found by name: an element named ResizeTopLeft becomes
		/// ResizeDirection.TopLeft once this prefix is removed.
		/// </summary>
		private const string ResizePrefix = "Resize";

		/// <summary>
		/// Null until SourceInitialized fires, and DragResize needs it for the native window
		/// handle.
		/// </summary>
		private HwndSource hwndSource;

		private Dictionary<ResizeDirection, Cursor> resizeCursors = new Dictionary<ResizeDirection, Cursor>
		{
			{ ResizeDirection.Top, Cursors.SizeNS },
			{ ResizeDirection.Bottom, Cursors.SizeNS },
			{ ResizeDirection.Left, Cursors.SizeWE },
			{ ResizeDirection.Right, Cursors.SizeWE },
			{ ResizeDirection.TopLeft, Cursors.SizeNWSE },
			{ ResizeDirection.BottomRight, Cursors.SizeNWSE },
			{ ResizeDirection.TopRight, Cursors.SizeNESW },
			{ ResizeDirection.BottomLeft, Cursors.SizeNESW }
		};

		public StagingViewDialog()
		{
			try
			{
				this.InitializeComponent();
				// This custom cursor lasts only until the first mouse move over an element without
				// the prefix, when OnWindowMouseMove replaces it with the arrow.
				base.Cursor = new Cursor(Application.GetResourceStream(new Uri("/cyleLio;component/Resources/Cursors/MouseDropArrow.cur", UriKind.Relative)).Stream);
				base.SourceInitialized += this.OnSourceInitialized;
				base.MouseMove += new MouseEventHandler(this.OnWindowMouseMove);
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.ExceptionHandle(ex);
			}
		}

		private void Header_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					base.DragMove();
				}
			}
			catch (WebException ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.ExceptionHandle(ex2);
			}
		}

		private void btnMinimize_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				base.Hide();
			}
			catch (WebException ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.ExceptionHandle(ex2);
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				base.Hide();
			}
			catch (WebException ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.WebExceptionHandle(ex);
			}
			catch (Exception ex2)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Helper.ExceptionHandle(ex2);
			}
		}

		private void OnSourceInitialized(object sender, EventArgs e)
		{
			this.hwndSource = (PresentationSource.FromVisual(sender as Visual) as HwndSource);
		}

		private void OnWindowMouseMove(object sender, MouseEventArgs e)
		{
			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				FrameworkElement element = e.OriginalSource as FrameworkElement;
				// Elements whose names contain the prefix keep the resize cursor that
				// ResizeRectangle_Mouse set.
				if (element != null && !element.Name.Contains(ResizePrefix))
				{
					base.Cursor = Cursors.Arrow;
				}
			}
		}

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		private void DragResize(ResizeDirection direction)
		{
			// 274 is WM_SYSCOMMAND and 61440 is SC_SIZE. The direction's integer value is added to
			// it, so the enum's numbering decides which edge Windows then drags.
			StagingViewDialog.SendMessage(this.hwndSource.Handle, 274U, new IntPtr(61440 + (int)direction), IntPtr.Zero);
		}

		private void ResizeRectangle_Mouse(object sender, MouseEventArgs e)
		{
			FrameworkElement element = sender as FrameworkElement;
			// Enum.Parse throws if the name, minus the prefix, is not a ResizeDirection member.
			ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), element.Name.Replace(ResizePrefix, ""));
			base.Cursor = this.resizeCursors[direction];
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				this.DragResize(direction);
			}
		}
	}
}
