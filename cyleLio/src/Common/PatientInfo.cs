using cyleLio.Properties;
using cyleLio.ViewModel;

namespace cyleLio.Common
{
    /// <summary>
    /// One row of the patient list. It derives from ViewModelBase so edits to cure_number and
    /// expire_date can notify bound views.
    /// </summary>
    public class PatientInfo : ViewModelBase
    {
        public int id { get; set; }
        /// <summary>
        /// 病例码
        /// </summary>
        public string case_number { get; set; }
        /// <summary>
        /// 病例图片
        /// </summary>
        public string image { get; set; }
        /// <summary>
        /// 治疗号
        /// </summary>
        public string cure_number
        {
            get { return _cure_number; }
            set
            {
                // The change notification fires only on a real change, which avoids redundant
                // binding refreshes.
                if (_cure_number != value)
                {
                    _cure_number = value;
                    OnPropertyChanged("cure_number");
                }
            }
        }
        private string _cure_number;
        /// <summary>
        /// 病人姓名
        /// </summary>
        public string full_name { get; set; }
        /// <summary>
        /// item0
        /// </summary>
        public string item0 { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public string year { get; set; }
        /// <summary>
        /// 月
        /// </summary>
        public string month { get; set; }
        /// <summary>
        /// 日
        /// </summary>
        public string day { get; set; }
        /// <summary>
        /// 医院
        /// </summary>
        public string work_hospital { get; set; }
        /// <summary>
        /// 医生科室
        /// </summary>
        public string clinical_setting { get; set; }
        /// <summary>
        /// 提交时间
        /// </summary>
        public string sub_time { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        public string birthday { get; set; }
        /// <summary>
        /// 到期时间
        /// </summary>
        public string expire_date
        {
            get
            {
                // Reads fall back to a localized placeholder when no date is stored, so bindings
                // never show an empty value.
                if (string.IsNullOrEmpty(_expire_date))
                    return Rs.GetStringValue("expire_date_null");
                else
                    return _expire_date;
            }
            set
            {
                // The change notification is raised only when the stored string actually differs.
                if (_expire_date != value)
                {
                    _expire_date = value;
                    // The notification here uses this property's own name.
                    OnPropertyChanged("expire_date");
                }
            }
        }
        private string _expire_date;

    }
}
