/*
 * A review window that first sets the data-access address and fills the shared view model with the
 * login, patient and plan values passed in. It then titles itself with the patient's full name and
 * adds the photo, comment and approve controls to their grids. Last, it opens or merges the right
 * grid according to whether the plan status turns the review panel on.
 */
using cymeTo.ThirdPartyCheck.Common;
using cymeTo.ThirdPartyCheck.View;
using cymeTo.ThirdPartyCheck.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;

namespace cymeTo.ThirdPartyCheck
{
    /// <summary>
    /// 第三方方案审阅窗口：照片（中）、评论（下）、审阅（右）
    /// </summary>
    public partial class ThirdPartyCheck : Window
    {
        // cyleLio PatientStatus values at which the plan waits for the doctor's approval
        private const int StatusApprovePlan = 9;
        private const int StatusApprovePlanAgain = 11;

        /// <param name="status">012 PatientStatus as int</param>
        public ThirdPartyCheck(int patient_id, string path, int step_id, string token, string login_name, string role_id, string user_from,
            int user_id, string ver_num, int step_num, string url, int status, int pro_type)
        {
            InitializeComponent();
            DataAccess.URL = url;
            ThirdPartyCheckViewModel vm = ThirdPartyCheckViewModel.getInstance();
            vm.Patient_id = patient_id;
            vm.Step_id = step_id;
            vm.Token = token;
            vm.Login_name = login_name;
            vm.Role_id = role_id;
            vm.User_from = user_from;
            vm.User_id = user_id;
            vm.Ver_num = ver_num;
            vm.Step_num = step_num;
            // These two are reset on every open because the view model is a singleton. Without the
            // reset, a window opened earlier would leave its comment and review state behind.
            vm.DoctorComment = string.Empty;
            vm.IsApprove = false;
            // Only statuses 9 and 11 open the review panel; any other status, for example 10,
            // gives false.
            vm.IsApproveOn = status == StatusApprovePlan || status == StatusApprovePlanAgain;

            try
            {
                Title = DataAccess.GetPatientInfoByPatientId(patient_id).full_name;
            }
            catch (Exception)
            {
                // If the patient lookup fails, the window keeps its default title and still opens.
                // The code stops here only when a debugger is attached.
                if (Debugger.IsAttached) Debugger.Break();
            }
            // The controls read the view model in their constructors, so they are made after it is filled.
            middleMerge.Children.Add(new PhotoViewControl());
            bottomMerge.Children.Add(new CommentsViewControl());
            rightMerge.Children.Add(new ApproveViewControl());
            UpdateUI();
        }

        /// <summary>
        /// 审阅面板打开时显示右边，否则合并
        /// </summary>
        public void UpdateUI()
        {
            // The flag is read from the singleton, so calling this again after IsApproveOn changes
            // switches the layout to match.
            if (ThirdPartyCheckViewModel.getInstance().IsApproveOn)
                DataAccess.OpenRightGrid();
            else
                DataAccess.MergeRightGrid();
        }
    }
}
