/*
 * Bindable model for one clinical record of dental findings, holding Lip, Tongue, Twist, Missing
 * and Caries as plain strings alongside Id, Time and a display Title. Only Title raises a change
 * notification, and only when the assigned text differs.
 */
using cyleLio.ViewModel;

namespace cyleLio.Model
{
    public class ClinicalWrong : ViewModelBase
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

        private string title;

        public string Title
        {
            get 
            {
                // Formatted from Id and Time on first read and then cached; assigning null or an
                // empty string makes the next read rebuild it from the current Id and Time.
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

        /// <summary>
        /// The finding setters raise no notification, so bound views see new values only when they
        /// read again.
        /// </summary>
        private string lip;
        /// <summary>
        /// 唇
        /// </summary>
        public string Lip
        {
            get { return lip; }
            set { lip = value; }
        }

        private string tongue;
        /// <summary>
        /// 舌
        /// </summary>
        public string Tongue
        {
            get { return tongue; }
            set { tongue = value; }
        }


        private string twist;
        /// <summary>
        /// 扭转
        /// </summary>
        public string Twist
        {
            get { return twist; }
            set { twist = value; }
        }

        private string missing;
        /// <summary>
        /// 缺失
        /// </summary>
        public string Missing
        {
            get { return missing; }
            set { missing = value; }
        }

        private string caries;
        /// <summary>
        /// 龋齿
        /// </summary>
        public string Caries
        {
            get { return caries; }
            set { caries = value; }
        }
    }
}
