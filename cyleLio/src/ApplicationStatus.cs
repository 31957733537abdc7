/*
 * Holds the currently active account and raises a PropertyChanged notification named "User"
 * whenever a different value is assigned, so listeners bound to it can refresh.
 */
using System.ComponentModel;
using cyleLio.Model;

namespace cyleLio
{
    public class ApplicationStatus : INotifyPropertyChanged
    {
        #region 属性变更通知
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region 属性
        private UserAccount userAccount;
        /// <summary>
        /// 获取或设置当前激活的账号
        /// </summary>
        public UserAccount User
        {
            get
            {
                return this.userAccount;
            }
            set
            {
                // Re-assigning the value already held raises no notification, so listeners are not
                // told about changes that did not happen.
                if (this.userAccount != value)
                {
                    this.userAccount = value;
                    this.OnPropertyChanged("User");
                }
            }
        }
        #endregion

        public ApplicationStatus()
        {
        }
    }
}
