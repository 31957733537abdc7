/*
 * Shows the main window's work-area state to a status bar by reading it through the main window
 * view model rather than keeping its own copies. Each derived property is resolved on every read
 * through null-conditional chains, so it returns null until a main window with a work area is
 * assigned. Setting MainWindowVM raises change notifications for the derived properties and
 * subscribes to the work area's gallery-mode event.
 */
using cyleLio.Core.Model;
using System.Windows;

namespace cyleLio.ViewModel
{
    public class StatusBarViewModel : ViewModelBase
    {
        // MainWindowVM
        private MainWindowViewModel _mainWindowVM;
        public MainWindowViewModel MainWindowVM
        {
            get => _mainWindowVM;
            set
            {
                // Skipping an equal value avoids duplicate notifications and a second event
                // subscription for the same instance.
                if (_mainWindowVM != value)
                {
                    _mainWindowVM = value;

                    OnPropertyChanged(nameof(MainWindowVM));
                    OnPropertyChanged(nameof(WorkAreaVM));
                    OnPropertyChanged(nameof(Plan));
                    OnPropertyChanged(nameof(DentureViewerVM));

                    if (_mainWindowVM != null && _mainWindowVM.WorkAreaVM != null)
                    {
                        // Plan is fetched from the work area on each read, so a gallery mode
                        // change re-announces it and WorkAreaVM.
                        _mainWindowVM.WorkAreaVM.GalleryViewModeChanged += (a, b) =>
                        {
                            OnPropertyChanged(nameof(Plan));
                            OnPropertyChanged(nameof(WorkAreaVM));
                        };
                    }
                }
            }
        }

        public WorkAreaViewModel WorkAreaVM
        {
            get => MainWindowVM?.WorkAreaVM;
        }

        public DentureViewerViewModel DentureViewerVM
        {
            get => WorkAreaVM?.DentureViewerVM;
        }
        public DentureEditorViewModel DentureEditorVM
        {
            // Returns null when the viewer is not a DentureEditorViewModel, as well as when any
            // link in the chain is null.
            get => DentureViewerVM as DentureEditorViewModel;
        }

        public DentalPlan Plan
        {
            get
            {
                return MainWindowVM?.WorkAreaVM?.Plan;
            }
            private set
            {
                // The value is dropped with no notification when the main window or its work area
                // is missing.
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
        /// Opens the protected OnPropertyChanged to code in the same assembly and to derived
        /// classes.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
