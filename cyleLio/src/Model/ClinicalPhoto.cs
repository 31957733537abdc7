/*
 * Bindable model for one clinical photo entry, holding an Id, a Time string, a list of string
 * items and a display Title built from the localized clinicalResultTemp template.
 */
using System.Collections.ObjectModel;
using cyleLio.ViewModel;

namespace cyleLio.Model
{
    public class ClinicalPhoto : ViewModelBase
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
        private ObservableCollection<string> items;

        public ObservableCollection<string> Items
        {
            get 
            {
                // Created on first read so items can be added directly; the setter raises no
                // notification.
                if (items == null)
                {
                    items = new ObservableCollection<string>();
                }
                return items; 
            }
            set { items = value; }
        }

        private string title;

        public string Title
        {
            get 
            {
                // Built once from Id and Time and then cached, so set both before the first read;
                // later changes to them leave the title as it was.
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
