/*
 * Menu bar view model that holds the main window view model and raises a notification when that
 * reference is replaced. NotifyPropertyChanged lets subclasses and the same assembly raise
 * notifications for any property name.
 */
namespace cyleLio.ViewModel
{
    /// <summary>
    /// 菜单栏视图模型
    /// </summary>
    public class MenuBarViewModel : ViewModelBase
    {
        #region 字段

        private MainWindowViewModel _mainWindowVM;

        #endregion

        #region 属性

        public MainWindowViewModel MainWindowVM
        {
            get { return _mainWindowVM; }
            set
            {
                // Reference inequality keeps a reassignment of the same instance from raising a
                // redundant notification.
                if (_mainWindowVM != value)
                {
                    _mainWindowVM = value;
                    OnPropertyChanged("MainWindowVM");
                }
            }
        }

        #endregion

        protected internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
