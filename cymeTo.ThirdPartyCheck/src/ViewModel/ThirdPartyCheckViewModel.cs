/*
 * A single shared view model that the review window fills and its controls read. getInstance
 * creates it on first call and then returns the same object each time, so a value stays until
 * something overwrites it. The login and plan fields are plain properties that send no change
 * notice. DoctorComment, IsApprove and IsApproveOn raise OnPropertyChanged, which keeps bound
 * controls in step.
 */
using System.Linq;
using System.Windows;
using cyleLio.ViewModel;

namespace cymeTo.ThirdPartyCheck.ViewModel
{
    /// <summary>
    /// 第三方方案审阅的ViewModel（单例），由ThirdPartyCheck窗口填入登录信息和病人、方案信息
    /// </summary>
    public class ThirdPartyCheckViewModel : ViewModelBase
    {
        private static ThirdPartyCheckViewModel instance;

        public static ThirdPartyCheckViewModel getInstance()
        {
            if (instance == null)
                instance = new ThirdPartyCheckViewModel();
            return instance;
        }

        /// <summary>
        /// 当前打开的审阅窗口（最后打开的那个）
        /// </summary>
        public static ThirdPartyCheck GetMainWindow()
        {
            // Takes the last ThirdPartyCheck in the application's window collection and gives null
            // when none is open.
            return Application.Current.Windows.OfType<ThirdPartyCheck>().LastOrDefault();
        }

        public string Token { get; set; }
        public string Login_name { get; set; }
        public string User_from { get; set; }
        public string Role_id { get; set; }
        public int User_id { get; set; }
        public int Patient_id { get; set; }
        public int Step_id { get; set; }
        /// <summary>
        /// 模型版本
        /// </summary>
        public string Ver_num { get; set; }
        /// <summary>
        /// 方案版本
        /// </summary>
        public int Step_num { get; set; }

        private string doctorComment;
        /// <summary>
        /// 医生意见
        /// </summary>
        public string DoctorComment
        {
            get { return doctorComment; }
            // The equality check means that assigning the current value again raises no
            // PropertyChanged. The same pattern is used for IsApprove and IsApproveOn.
            set { if (doctorComment != value) { doctorComment = value; OnPropertyChanged("DoctorComment"); } }
        }

        private bool isApprove;
        /// <summary>
        /// 已审阅（通过或打回）
        /// </summary>
        public bool IsApprove
        {
            get { return isApprove; }
            set { if (isApprove != value) { isApprove = value; OnPropertyChanged("IsApprove"); } }
        }

        private bool isApproveOn;
        /// <summary>
        /// 审阅面板打开
        /// </summary>
        public bool IsApproveOn
        {
            get { return isApproveOn; }
            set { if (isApproveOn != value) { isApproveOn = value; OnPropertyChanged("IsApproveOn"); } }
        }
    }
}
