using cyleLio.Common;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace cyleLio.View
{
		public partial class AboutDialog : Window
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public AboutDialog()
			{
				InitializeComponent();
				VersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void btnClose_Click(object sender, RoutedEventArgs e)
			{
				try
				{
					DialogResult = new bool?(true);
				}
				catch (WebException e1)
				{
					if (Debugger.IsAttached) Debugger.Break();
					Helper.WebExceptionHandle(e1);
				}
				catch (Exception e2)
				{
					if (Debugger.IsAttached) Debugger.Break();
					Helper.ExceptionHandle(e2);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private void Root_MouseMove(object sender, MouseEventArgs e)
			{
				try
				{
					if (((MouseEventArgs)e).LeftButton == MouseButtonState.Pressed)
					{
						((Window)this).DragMove();
					}
				}
				catch (WebException e1)
				{
					if (Debugger.IsAttached) Debugger.Break();
					Helper.WebExceptionHandle(e1);
				}
				catch (Exception e2)
				{
					if (Debugger.IsAttached) Debugger.Break();
					Helper.ExceptionHandle(e2);
				}
			}

			/// <summary>
			/// Gets the version info.
			/// </summary>
			/// <value>The version info.</value>
			public FileVersionInfo VersionInfo
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (FileVersionInfo)((DependencyObject)this).GetValue(VersionInfoProperty);
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				private set
				{
					((DependencyObject)this).SetValue(VersionInfoProperty, value);
				}
			}

			public static readonly DependencyProperty VersionInfoProperty = DependencyProperty.Register("VersionInfo", typeof(FileVersionInfo), typeof(AboutDialog));
		}
}
