/*
 * Hosts the plan approval panel: a comment box plus close, reject and approve buttons, all working
 * on a ThirdPartyCheckViewModel. Reject and approve each ask for confirmation in an iFaceDialog,
 * then call DataAccess.ApprovePlan with the view model's step and patient ids and post the
 * doctor's comment through SubmitComments. Rejecting posts the comment first and stops if that
 * fails, while approving posts it only after the server accepts. The close button and both success
 * paths clear IsApproveOn and call the main window's UpdateUI. A result code of 0 counts as
 * success, 401 as missing rights, and anything else as an error.
 */
using cymeTo.Core.Model;
using cymeTo.ThirdPartyCheck.Common;
using cymeTo.ThirdPartyCheck.Properties;
using cymeTo.ThirdPartyCheck.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace cymeTo.ThirdPartyCheck
{
    /// <summary>
    /// ApproveViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ApproveViewControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The default value is the view model returned by getInstance(), fetched once when this
        /// static field is initialised and shared as the default by every instance of the control.
        /// Assigning VM on one control replaces it only for that control.
        /// </summary>
        public static readonly DependencyProperty VMProperty =
                DependencyProperty.Register(
                    "VM", typeof(cymeTo.ThirdPartyCheck.ViewModel.ThirdPartyCheckViewModel), typeof(ApproveViewControl),
                    new PropertyMetadata(cymeTo.ThirdPartyCheck.ViewModel.ThirdPartyCheckViewModel.getInstance()));

        public cymeTo.ThirdPartyCheck.ViewModel.ThirdPartyCheckViewModel VM
        {
            get { return (ThirdPartyCheckViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// True while the comment text box holds focus, and false at start; txtComment_GotFocus and
        /// txtComment_LostFocus keep it in step.
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty =
               DependencyProperty.Register(
                   "IsFocus", typeof(bool), typeof(ApproveViewControl),
                   new PropertyMetadata(false));

        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        public ApproveViewControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// 关闭当前界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // IsApproveOn is cleared before UpdateUI so the refresh runs against the new state.
            // Any exception breaks into an attached debugger and is otherwise swallowed.
            try
            {
                VM.IsApproveOn = false;
                ThirdPartyCheckViewModel.GetMainWindow().UpdateUI();
            }
            catch (Exception )
            {
                if (Debugger.IsAttached) Debugger.Break();
                return;
            }
        }
        /// <summary>
        /// 不通过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            string Str_Take_Value;
            Str_Take_Value = ResourceStrings.GetStringValue("String_Approve_Plan_Reject");
            iFaceDialog myDialog = new iFaceDialog()
            {
                Message = Str_Take_Value,
                BoxButton = MessageBoxButton.OKCancel,
                BoxImage = MessageBoxImage.Information
            };
            // Only an explicit OK, where ShowDialog returns true, goes on; Cancel, closing the
            // dialog or a null result do nothing.
            bool? dlog_result = myDialog.ShowDialog();
            if (dlog_result == true)
            {
                bool S_Bool;
                // The comment is posted before the rejection. If SubmitComments returns false it
                // has already shown its own message, and the plan is not rejected.
                S_Bool = SubmitComments();
                if (S_Bool == false)
                {
                    return;
                }
                // Passes false where btnYes_Click passes true.
                Result _r = cymeTo.ThirdPartyCheck.Common.DataAccess.ApprovePlan(VM.Step_id, VM.Patient_id, false);
                if (_r.code == 0)
                {
                    // IsApprove is set to true after a rejection as well as after an approval. The
                    // panel is then closed and the main window refreshed before the success
                    // message is shown.
                    VM.IsApprove = true;
                    VM.IsApproveOn = false;
                    ThirdPartyCheckViewModel.GetMainWindow().UpdateUI();
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("ApprovePlan_Back_Success"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
                else if (_r.code == 401)
                {
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("ApproveHave_No_Right"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
                else //提示数据获取错误
                {
                    // The resource text is followed directly by code and msg, so code 500 and msg
                    // "timeout" append "500timeout".
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("Msg_DataReturn_Error") + _r.code + _r.msg,
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
            }
        }
        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            string Str_Take_Value;
            Str_Take_Value = ResourceStrings.GetStringValue("String_Approve_Plan_Approve");
            iFaceDialog myDialog = new iFaceDialog()
            {
                Message = Str_Take_Value,
                BoxButton = MessageBoxButton.OKCancel,
                BoxImage = MessageBoxImage.Information
            };
            bool? dlog_result = myDialog.ShowDialog();
            if (dlog_result == true)
            {
                // Approval comes first here, and the comment is posted only once the server
                // returns code 0.
                Result _r = cymeTo.ThirdPartyCheck.Common.DataAccess.ApprovePlan(VM.Step_id, VM.Patient_id, true);
                if (_r.code == 0)
                {
                    VM.IsApprove = true;
                    // SubmitComments shows its own dialog on 401 or other codes, and the remaining
                    // steps here run whatever it returns.
                    SubmitComments();

                    VM.IsApproveOn = false;
                    ThirdPartyCheckViewModel.GetMainWindow().UpdateUI();
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("ApprovePlan_OK_Success"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
                else if (_r.code == 401)
                {
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("ApproveHave_No_Right"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
                else //提示数据获取错误
                {
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("Msg_DataReturn_Error"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                }
            }
        }

        #region 提交医生意见
        /// <summary>
        /// Posts the doctor's comment for the current patient, user, version and step number,
        /// returning true only when the server answers code 0. Code 401 and any other code show a
        /// message and return false. Exceptions break into an attached debugger and are rethrown to
        /// the calling button handler.
        /// </summary>
        private bool SubmitComments()
        {
            try
            {
                // Blank or whitespace-only input falls back to the String_Approve_DoctorComment
                // resource text. Otherwise surrounding whitespace is removed, so "  agreed " is
                // sent as "agreed".
                string comment = string.IsNullOrWhiteSpace(VM.DoctorComment) ? ResourceStrings.GetStringValue("String_Approve_DoctorComment") : VM.DoctorComment.Trim();
                Result PutResult = cymeTo.ThirdPartyCheck.Common.DataAccess.SetCommentInfoBy(VM.Patient_id, 2, VM.User_id, comment, "", VM.Ver_num, VM.Step_num);
                if (PutResult.code == 0)
                {
                    return true;
                }
                else if (PutResult.code == 401)
                {
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("ApproveHave_No_Right"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                    return false;
                }
                else //提示数据获取错误
                {
                    iFaceDialog myDialog1 = new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue("Msg_DataReturn_Error"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    };
                    bool? dlog_result1 = myDialog1.ShowDialog();
                    return false;
                }

            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        #endregion

        private void txtComment_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = true;
        }

        private void txtComment_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = false;
        }
    }
}
