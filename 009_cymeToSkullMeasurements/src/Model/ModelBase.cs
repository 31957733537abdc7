using System;
using System.ComponentModel;

namespace cymeTo.SkullMeasurements.Model
{
    /// <summary>
    /// Change-notification base of this part's models and view model. 009 keeps its own, since the
    /// part that holds the program's ModelBase (cyleLio.Core) itself references 009.
    /// </summary>
    [Serializable]
    public abstract class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged for the named property, and does nothing while there are no
        /// subscribers.
        /// </summary>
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
