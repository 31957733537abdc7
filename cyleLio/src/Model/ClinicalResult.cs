/*
 * Bindable model for one clinical judgment result, pairing an Id and Time with a result index and
 * its text; Value and Title raise change notifications, while Id, Time and Value_Id do not.
 */
using cyleLio.ViewModel;

namespace cyleLio.Model
{
    /// <summary>
    /// 临床判定结果
    /// </summary>
    public class ClinicalResult : ViewModelBase
    {

        private int id;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string time;

        public string Time
        {
            get { return time; }
            set { time = value; }
        }

        private int value_Id;
        /// <summary>
        /// 结果Id index
        /// </summary>
        public int Value_Id
        {
            get { return value_Id; }
            set { value_Id = value; }
        }

        private string value;
        /// <summary>
        /// 结果
        /// </summary>
        public string Value
        {
            get { return value; }
            set
            {
                // this.value is required because the setter's implicit parameter shadows the field
                // of the same name.
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        private string title;

        public string Title
        {
            get 
            {
                // As in the other clinical models, a null or empty title is rebuilt from the
                // template with Id and Time and then kept.
                if (string.IsNullOrEmpty(title))
                {
                    title = string.Format(Properties.Rs.GetStringValue("clinicalResultTemp"), Id, Time);
                }
                return title; 
            }
            set 
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
    }
}
