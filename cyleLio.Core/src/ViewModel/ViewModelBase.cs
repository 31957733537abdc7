/*
 * Gives view models a shared INotifyPropertyChanged implementation. Derived classes call
 * OnPropertyChanged with a property name, and each subscribed handler receives the event with this
 * instance as the sender.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 所有ViewModel的基类
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变事件（protected方法）
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged( string propertyName )
        {
            // Copying the delegate to a local means that a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;

            // With no subscribers, no event arguments are created and nothing happens.
            if ( handler != null )
                handler( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        protected ViewModelBase()
        {
        }

        #endregion
    }
}
