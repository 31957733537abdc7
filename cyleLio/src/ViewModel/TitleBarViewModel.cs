/*
 * Exposes the work area, arch viewer, treatment plan and print page settings to a title bar by
 * reading them through a main window view model. Assigning MainWindowVM raises change notices for
 * every property derived from it and subscribes to the work area's gallery view mode event, which
 * re-raises the viewer properties. Print margins are converted when set through SetPageSettings.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Windows.Controls;
using System.Windows.Ink;
using cyleLio.Common;
using cyleLio.Core.Model;
using System.Drawing.Printing;

namespace cyleLio.ViewModel
{
    public class TitleBarViewModel : ViewModelBase
    {
        private MainWindowViewModel mainWindowVM;

        public MainWindowViewModel MainWindowVM
        {
            get => mainWindowVM;
            set
            {
                // Assigning the same instance again does nothing: it raises no notices and adds no
                // second event subscription.
                if ((mainWindowVM == value))
                {
                    return;
                }
                mainWindowVM = value;
                // WorkAreaVM, DentureViewerVM and Plan are read through MainWindowVM, so bindings
                // to them must refresh as well.
                OnPropertyChanged("MainWindowVM");
                OnPropertyChanged("WorkAreaVM");
                OnPropertyChanged("DentureViewerVM");
                OnPropertyChanged("Plan");
                // The handler is attached only if a work area already exists when the main window
                // view model is assigned.
                if (mainWindowVM != null && mainWindowVM.WorkAreaVM != null)
                {
                    mainWindowVM.WorkAreaVM.GalleryViewModeChanged += OnGalleryViewModeChanged;
                }
            }
        }

        /// <summary>
        /// A gallery mode change can swap the viewer, so the viewer properties are raised again.
        /// DentureEditorVM depends on the viewer's runtime type.
        /// </summary>
        private void OnGalleryViewModeChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("WorkAreaVM");
            OnPropertyChanged("DentureViewerVM");
            OnPropertyChanged("DentureEditorVM");
        }

        /// <summary>
        /// 工作区展示对象
        /// </summary>
        public WorkAreaViewModel WorkAreaVM
        {
            get
            {
                if (MainWindowVM != null)
                {
                    return MainWindowVM.WorkAreaVM;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 牙弓视图
        /// </summary>
        public DentureViewerViewModel DentureViewerVM
        {
            get
            {
                // Yields null whenever the chain back to MainWindowVM is broken.
                return WorkAreaVM != null ? WorkAreaVM.DentureViewerVM : null;
            }
        }

        /// <summary>
        /// 牙弓视图，仅当出现牙弓视图时才有值
        /// </summary>
        public DentureEditorViewModel DentureEditorVM
        {
            // The "as" cast yields null when the current viewer is not a DentureEditorViewModel.
            get { return DentureViewerVM as DentureEditorViewModel; }
        }


        private PatientInfo patientInformation;

        public PatientInfo PatientInformatiom
        {
            get { return patientInformation; }
            set
            {
                if (patientInformation != value)
                {
                    patientInformation = value;
                    OnPropertyChanged("PatientInformatiom");
                }
            }
        }

        /// <summary>
        /// 治疗设计报告
        /// </summary>
        public DentalPlan Plan
        {
            get
            {
#pragma warning disable 618
                if (MainWindowVM != null && MainWindowVM.WorkAreaVM != null)
                {
                    return MainWindowVM.WorkAreaVM.Plan;
                }
#pragma warning restore 618
                return null;
            }
            // A value set while MainWindowVM or its work area is null is dropped without any
            // error.
            private set
            {
                if (MainWindowVM != null)
                {
                    if (MainWindowVM.WorkAreaVM != null)
                    {
                        MainWindowVM.WorkAreaVM.Plan = value;
                    }
                }
            }
        }
        /// <summary>
        /// 页面设置信息
        /// </summary>
        private PageSettings printPageSettings = new PageSettings() { Margins = new Margins(20, 20, 20, 20) };

        /// <summary>
        /// SetPageSettings converts the margins, but this setter stores the object unchanged.
        /// </summary>
        public PageSettings PageSettings
        {
            get { return printPageSettings; }
            set { printPageSettings = value; }
        }

        private double HundredthsInchToMillimeters(double a)
        {
            // This works out to a times 0.254, rounded. For example, 200 gives 50.8, which rounds
            // to 51.
            return Math.Round(a / 100 * 2.54 * 10);
        }

        private double HundredthsInchToCentimeters(double a)
        {
            // For example, 100 gives 2.54.
            return a / 100 * 2.54;
        }
        /// <summary>
        /// 页面打印设置
        /// </summary>
        public void SetPageSettings(PageSettings pageSettings)
        {
            // Each margin is multiplied by 10 and then converted, which works out to margin times
            // 2.54, rounded. A margin of 20 becomes 51. The caller's object is changed in place
            // and then stored.
            pageSettings.Margins = new Margins((int)HundredthsInchToMillimeters(pageSettings.Margins.Left * 10), (int)HundredthsInchToMillimeters(pageSettings.Margins.Top * 10), (int)HundredthsInchToMillimeters(pageSettings.Margins.Right * 10), (int)HundredthsInchToMillimeters(pageSettings.Margins.Bottom * 10));
            PageSettings = pageSettings;
        }

        /// <summary>
        /// Lets other types in the assembly, and derived types, raise change notices for this view
        /// model.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
