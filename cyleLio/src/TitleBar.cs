using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace cyleLio {
	
	
	/// <summary>
	/// TitleBar
	/// </summary>
	public partial class TitleBar : System.Windows.Controls.UserControl {
		
		private void TreatmentOverviewButton_Click(object a, System.Windows.RoutedEventArgs b) {
			try 
            {
                var treatmentOverview = VM.MainWindowVM.ToolWindows.SingleOrDefault(item => (item.Item2.CurrentToolWindow is View.TreatmentOverviewControl));
                if (treatmentOverview == null)
                {
                    View.TreatmentOverviewControl control = new View.TreatmentOverviewControl()
                    {
                        Plan = VM.Plan
                    };
                    ToolWindowWrapper wrapper = new ToolWindowWrapper()
                    {
                        AllToolWindows = VM.MainWindowVM.ToolWindows
                    };
                    wrapper.CurrentToolWindow = control;
                    wrapper.Title = Properties.Rs.Instance.GetString("_Summary52");
                    ToolWindowWrapper view = wrapper;
                    treatmentOverview = new Tuple<string, ToolWindowWrapper>(view.UniqueID, view);
                    VM.MainWindowVM.ToolWindows.Add(treatmentOverview);
                    view.Owner = System.Windows.Window.GetWindow(this);
                    view.Show();
                }
                else if (treatmentOverview.Item2.IsVisible)
                {
                    treatmentOverview.Item2.Activate();
                }
                else
                {
                    treatmentOverview.Item2.Show();
                }
            }
            catch (System.Net.WebException exw)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.WebExceptionHandle(exw);
            }
            catch (Exception ex)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.ExceptionHandle(ex);
            }
        }
		
		private void ToothStagingButton_Click(object a, System.Windows.RoutedEventArgs b) {
			try
            {
                var toothStagingView = VM.MainWindowVM.ToolWindows.SingleOrDefault(item => (item.Item2.CurrentToolWindow is View.ToothStagingViewControl));
                if (toothStagingView == null)
                {
                    View.ToothStagingViewControl control = new View.ToothStagingViewControl()
                    {
                        AlignInfo = (View.ToothStagingViewControl.DentalAlignInfo)new Windows.Data.PlanToAlignInfoConverter().Convert(VM.Plan, null, null, null)
                    };
                    control.SetBinding(View.ToothStagingViewControl.CurrentStageIndexProperty, new System.Windows.Data.Binding("CurrentStageIndex") { Source = VM.WorkAreaVM });
                    ToolWindowWrapper wrapper = new ToolWindowWrapper()
                    {
                        AllToolWindows = VM.MainWindowVM.ToolWindows
                    };
                    wrapper.CurrentToolWindow = control;
                    wrapper.Title = Properties.Rs.Instance.GetString("_Stage152");
                    ToolWindowWrapper view = wrapper;
                    toothStagingView = new Tuple<string, ToolWindowWrapper>(view.UniqueID, view);
                    VM.MainWindowVM.ToolWindows.Add(toothStagingView);
                    view.Owner = System.Windows.Window.GetWindow(this);
                    view.Show();
                }
                else if (toothStagingView.Item2.IsVisible)
                {
                    toothStagingView.Item2.Activate();
                }
                else
                {
                    toothStagingView.Item2.Show();
                }
            }
            catch (System.Net.WebException exw)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.WebExceptionHandle(exw);
            }
            catch (Exception ex)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.ExceptionHandle(ex);
            }
        }
		
		private void NoActionButton_Click(object a, System.Windows.RoutedEventArgs b) {
		}
		
		private void MoreViewButton_Click(object a, System.Windows.RoutedEventArgs b) {
			try
            {
                var moreViewToolWin = VM.MainWindowVM.ToolWindows.SingleOrDefault(item => (item.Item2.CurrentToolWindow is View.MoreViewControl));
                if (moreViewToolWin == null)
                {
                    View.MoreViewControl control = new View.MoreViewControl();

                    ToolWindowWrapper wrapper = new ToolWindowWrapper()
                    {
                        AllToolWindows = VM.MainWindowVM.ToolWindows
                    };
                    wrapper.CurrentToolWindow = control;
                    wrapper.Title = Properties.Rs.Instance.GetString("More58");
                    ToolWindowWrapper view = wrapper;
                    moreViewToolWin = new Tuple<string, ToolWindowWrapper>(view.UniqueID, view);
                    VM.MainWindowVM.ToolWindows.Add(moreViewToolWin);
                    view.Owner = System.Windows.Window.GetWindow(this);
                    view.Show();
                }
                else if (moreViewToolWin.Item2.IsVisible)
                {
                    moreViewToolWin.Item2.Activate();
                }
                else
                {
                    moreViewToolWin.Item2.Show();
                }
            }
            catch (System.Net.WebException exw)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.WebExceptionHandle(exw);
            }
            catch (Exception ex)
            {
                SplashScreenHelper.HideSplashScreen();
                Common.Helper.ExceptionHandle(ex);
            }
        }
		
		public void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
			if (this.OnStoryboardBegin != null) {
				this.OnStoryboardBegin.Invoke();
			}
		}
		
		private void SummaryOnButton_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.IsSummaryOn = true;
		}
		
		private void SummaryOffButton_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.IsSummaryOn = false;
		}
		
		private void btn_Photo_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.IsPhotosOn = true;
		}
		
		private void btnSummary_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.IsSummaryOn = true;
		}
		
		/// <summary>
		/// Shows a portal page in a browser window placed at (left, top) with the given size.
		/// </summary>
		private void OpenExchangeUrl(string url, double left, double top, double width, double height) {
			System.Windows.Window window = new System.Windows.Window {
				WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
				Left = left, Top = top, Width = width, Height = height,
				Owner = Common.Helper.GetMainWindow(),
				Content = new WebBrowser { Source = new Uri(url) }
			};
			window.Show();
		}
		
		/// <summary>
		/// Opens the help document that ships beside the program.
		/// </summary>
		private void OpenHelpDocument() {
			string path = System.IO.Path.Combine(Common.Helper.ApplicationBasePath, "Help.pdf");
			if (!System.IO.File.Exists(path))
				throw new System.IO.FileNotFoundException(path);
			System.Diagnostics.Process.Start(path);
		}
		
		/// <summary>
		/// Writes the plan as XML into a new zip file.
		/// </summary>
		private void CompressPlanTo(string fileName) {
			string planFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(fileName) + ".xml");
			cymeTo.Core.Helpers.SerializationHelper.XmlSerialize(planFile, this.VM.Plan);
			if (System.IO.File.Exists(fileName))
				System.IO.File.Delete(fileName);
			using (var zip = System.IO.Compression.ZipFile.Open(fileName, System.IO.Compression.ZipArchiveMode.Create)) {
				System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, planFile, System.IO.Path.GetFileName(planFile));
			}
			System.IO.File.Delete(planFile);
		}
		
		private void SummaryToggleButton_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.IsSummaryOn = !this.VM.DentureViewerVM.IsSummaryOn;
		}
		
		private void GingivaColorMenu_SubmenuOpened(object a, System.Windows.RoutedEventArgs b) {
			System.Windows.Controls.MenuItem menuRoot = a as System.Windows.Controls.MenuItem;
			
			if (this.VM.DentureViewerVM == null) return;
			Common.ColorSchema currentGingivaType = this.VM.DentureViewerVM.GingivaWorkerManager.ColorSchema;
			
			for (int i = 0; i < menuRoot.Items.Count; i++)
			{
				MenuItem item = menuRoot.Items[i] as MenuItem;
				if (item != null)
				{
					if ((string)item.Tag == currentGingivaType.ToString() && !item.IsChecked)
					{
						item.IsChecked = true;
					}
				}
			}
		}
		
		private void NormalColorSchemaMenuItem_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.GingivaWorkerManager.ColorSchema = Common.ColorSchema.Normal;
		}
		
		private void NaturalColorSchemaMenuItem_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.GingivaWorkerManager.ColorSchema = Common.ColorSchema.Natural;
		}
		
		private void VividColorSchemaMenuItem_Click(object a, System.Windows.RoutedEventArgs b) {
			this.VM.DentureViewerVM.GingivaWorkerManager.ColorSchema = Common.ColorSchema.Vivid;
		}
		
		private void SwitchUserMenu_Loaded(object a, System.Windows.RoutedEventArgs b) {
			
			if (GlobalManager.SaveAccounts==null) return;
			var checkaccount=GlobalManager.SaveAccounts.Count(item=>item.log_name == GlobalManager.CurrentAccount.log_name);
			if (checkaccount < 1) return;
			MenuItem menuRoot = a as MenuItem;
			if (menuRoot.HasItems) return;
			for (int i = 0; i < GlobalManager.SaveAccounts.Count; i++)
			{
				if (GlobalManager.SaveAccounts[i].Equals(GlobalManager.CurrentAccount))
				{
					continue;
				}
				if (string.IsNullOrWhiteSpace(GlobalManager.SaveAccounts[i].pwd))
				{
					continue;
				}
				MenuItem item = new MenuItem();
				item.Background = Brushes.Transparent;
				item.Header = GlobalManager.SaveAccounts[i].log_name;
				item.Click += AccountMenuItem_Click;
				item.MouseEnter += AccountMenuItem_MouseEnter;
				item.MouseLeave += AccountMenuItem_MouseLeave;
				menuRoot.Items.Add(item);
			}
        }
		
		private void AccountMenuItem_MouseLeave(object sender, MouseEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			
			item.Background = Brushes.Transparent;
		}
		
		private void AccountMenuItem_MouseEnter(object sender, MouseEventArgs e)
		{
				MenuItem item = sender as MenuItem;
				item.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFE8F1F8"));
		}
		
		private void AccountMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			App.IsLogout = true;
			App.SwitchUser = GlobalManager.SaveAccounts.FirstOrDefault(item2 => item2.log_name == (item.Header as String));
			App.CurrentMainWindow.Close();
		}
		
		private void LogoutMenuItem_Click(object a, System.Windows.RoutedEventArgs b) {
			try
			{
				App.IsLogout = true ;
				App.CurrentMainWindow.Close();
			}
			catch (System.Net.WebException)
			{
				SplashScreenHelper.HideSplashScreen();
			}
			catch (Exception ex)
			{
				SplashScreenHelper.HideSplashScreen();
				Common.Helper.ExceptionHandle(ex);
			}
		}
	}
}
