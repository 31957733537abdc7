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
		public class AboutDialog : Window, IComponentConnector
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
					Debugger.Break();
					Helper.WebExceptionHandle(e1);
				}
				catch (Exception e2)
				{
					Debugger.Break();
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
					Debugger.Break();
					Helper.WebExceptionHandle(e1);
				}
				catch (Exception e2)
				{
					Debugger.Break();
					Helper.ExceptionHandle(e2);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
			[DebuggerNonUserCode]
			public void InitializeComponent()
			{
				if (_contentLoaded)
				{
					return;
				}
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/System.Xaml.Law2403;component/common/aboutdialog.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
			[DebuggerNonUserCode]
			[EditorBrowsable(EditorBrowsableState.Never)]
			void IComponentConnector.Connect(int connectionId, object target)
			{
				if (connectionId == 1)
				{
					this._this = (AboutDialog)target;
				}
				else if (connectionId == 2)
				{
					((UIElement)target).MouseMove += new MouseEventHandler(Root_MouseMove);
				}
				else if (connectionId != 3)
				{
					this._contentLoaded = true;
				}
				else
				{
					this.btnClose = (Button)target;
					((ButtonBase)this.btnClose).Click += new RoutedEventHandler(btnClose_Click);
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

			internal AboutDialog _this;

			internal Button btnClose;

			public static readonly DependencyProperty VersionInfoProperty = DependencyProperty.Register("VersionInfo", typeof(FileVersionInfo), typeof(AboutDialog));

			private bool _contentLoaded;
		}
}
