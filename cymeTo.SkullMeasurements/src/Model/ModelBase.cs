/*
 * Serializable abstract base for models, where OnPropertyChanged raises PropertyChanged with the
 * given name only when a handler is subscribed.
 */
using System;
using System.ComponentModel;

namespace cyleLio.Core.Model
{
    [Serializable]
    public abstract class ModelBase : INotifyPropertyChanged
    {

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
