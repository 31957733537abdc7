/*
 * Lets a reviewer approve or reject one patient's current item, whose kind is set by
 * CurrentApproveType. Setting that property, or a culture change, runs BindData, which loads the
 * title and reject texts for that kind. The Yes and No buttons both pass CheckLicense and a
 * confirmation prompt, then call Reject. Reject sends the decision to the server through DAL, sets
 * a toolbar flag and closes the panel through btnClose_Click. When a plan has been edited,
 * rejecting it first writes its steps to a local timestamp file and uploads that file. After a
 * successful decision SetCommentInfo sends the doctor comment, and its finally block hides the
 * wait tip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Properties;
using cyleLio.View.DialogViews;
using cyleLio.ViewModel;
using cymeTo.Core.Helpers;
using cymeTo.Core.Model;
using cymeTo.Resources;

namespace cyleLio.View
{
    public partial class ApproveViewControl : UserControl
    {
        /// <summary>
        /// The view model this control reads and drives. It defaults to null, so until it is set
        /// any handler that touches it throws inside its try block and reaches the shared exception
        /// handler.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(MainWindowViewModel), typeof(ApproveViewControl), new PropertyMetadata(null));

        /// <summary>
        /// Every button handler and Reject reach the plan, the toolbar state and the editors
        /// through this property.
        /// </summary>
        public MainWindowViewModel VM
        {
            get { return (MainWindowViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentApproveType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentApproveTypeProperty =
            DependencyProperty.Register("CurrentApproveType", typeof(ApproveType), typeof(ApproveViewControl), new PropertyMetadata(ApproveType.None,(a,b)=>(a as ApproveViewControl).BindData()));
        /// <summary>
        /// Selects which review the control runs: occlusion, last step, plan, animation plan or
        /// patient plan. The change callback runs BindData, and WPF raises it only when the value
        /// actually changes, so the default None never loads any texts by itself.
        /// </summary>
        public ApproveType CurrentApproveType
        {
            get { return (ApproveType)GetValue(CurrentApproveTypeProperty); }
            set { SetValue(CurrentApproveTypeProperty, value); }
        }

        /// <summary>
        /// Heading shown above the review actions. BindData overwrites it for every known kind and
        /// clears it to empty for None.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(ApproveViewControl), new PropertyMetadata("当前步骤审核提交"));

        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }


        /// <summary>
        /// Hint text for rejecting. BindData leaves it unchanged for the default case, so after a
        /// switch back to None it still holds the previous kind's text.
        /// </summary>
        public static readonly DependencyProperty RejectTextProperty = DependencyProperty.Register("RejectText", typeof(string), typeof(ApproveViewControl), new PropertyMetadata(null));

        public string RejectText
        {
            get { return (string)GetValue(RejectTextProperty); }
            set { SetValue(RejectTextProperty, value); }
        }

        /// <summary>
        /// True while the comment box has keyboard focus. Only the two focus handlers below set it.
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty = DependencyProperty.Register("IsFocus", typeof(bool), typeof(ApproveViewControl), new PropertyMetadata(false));

        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        /// <summary>
        /// Number of plan steps written to the timestamp file by the latest rejection upload. It is
        /// passed to DAL.UploadFile as the step count of that upload.
        /// </summary>
        private int timeStamStep;

        public ApproveViewControl()
        {
            InitializeComponent();
            // Subscribes to a static culture event, so a language switch reloads the title and
            // reject texts in the new language.
            LocalizableResourceCulture.CultureChanged += OnCultureChanged;
        }

        void OnCultureChanged(object sender, EventArgs e)
        {
            BindData();
        }

        /// <summary>
        /// Hides the review panel by clearing IsApproveOn. Reject also calls it with null arguments
        /// to close the panel after a successful decision, so the handler must not use its
        /// parameters.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.IsApproveOn = false;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void txtComment_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = true;
        }

        private void txtComment_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = false;
        }

        /// <summary>
        /// Rejects the current item. Edited plans are saved first, the license and network are
        /// checked, and a kind-specific prompt asks for confirmation. If the plan differs from the
        /// previous step, it is uploaded before the rejection is sent. The doctor comment is
        /// written only if Reject succeeded.
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs before the license check, so the current edits are stored in the plan even
                // when the rejection stops at the license or prompt step.
                VM.PlayBarVM.SaveEditDataByApprove();
                if (!CheckLicense()) return;  

                string msgTip = string.Empty;
                // Each kind has its own confirmation text. PatientPlan reuses the Plan text, and
                // None leaves the prompt empty.
                if (CurrentApproveType == ApproveType.Occlus)
                    msgTip = Rs.GetStringValue("RejectOcclusApprove");
                else if (CurrentApproveType == ApproveType.LastStep)
                    msgTip = Rs.GetStringValue("RejectLastApprove");
                else if (CurrentApproveType == ApproveType.Plan)
                    msgTip = Rs.GetStringValue("RejectPlanApprove");
                else if (CurrentApproveType == ApproveType.AnimationPlan)
                    msgTip = Rs.GetStringValue("RejectAnimationPlanApprove");
                else if (CurrentApproveType == ApproveType.PatientPlan)
                    msgTip = Rs.GetStringValue("RejectPlanApprove");

                // Removes the {0} placeholder from the resource text, so the prompt shows no
                // unfilled marker.
                msgTip = msgTip.Replace("{0}", "");
                if (Helper.MessageBox(msgTip))
                {
                    bool isOK = false;
                    if (VM.DentureViewerVM.IsModify == true)//当前牙套与上一步牙套存在偏差，则保存步骤
                    {
                        // The wait tip is shown before the slow refresh and upload. Every later
                        // path must hide it again: success, a failed step upload and a missing
                        // step file. A failed timestamp upload hides it before it returns.
                        Helper.ShowWaitTip(Visibility.Visible);
                        Helper.MessageBox(Visibility.Collapsed);
                        // The final step is refreshed with false before the step file is checked
                        // and uploaded. The matching call with true runs after the upload, on both
                        // the success path and the failed-timestamp path.
                        VM.WorkAreaVM.DentureEditorVM.RefreshDoctorFinalStepAllDenture(false);
                        // The refresh is expected to leave the new step file on disk. Without it
                        // nothing is uploaded, isOK stays false and the rejection is not sent.
                        if (File.Exists(VM.WorkAreaVM.MainWindowVM.NewStepFileName))
                        {
                            // For patient id 42 this gives
                            // ApplicationBasePath\LocalSteps\42Zestimestamp.txt, so each patient
                            // keeps a single timestamp file.
                            string timestampFileName = Helper.ApplicationBasePath + "\\LocalSteps" + "\\" + Helper.PatientInfo.id + "Zestimestamp" + ".txt";//时间戳文件
                            // Creates the LocalSteps folder if it is missing. The call does
                            // nothing when the folder already exists.
                            Directory.CreateDirectory(Path.GetDirectoryName(timestampFileName));

                            // Removes any earlier copy of the file, so the upload carries only the
                            // steps serialized now.
                            if (File.Exists(timestampFileName)) File.Delete(timestampFileName);
                            DentalPlan plan = VM.DentureViewerVM.Plan;
                            SerializationHelper.XmlSerialize(timestampFileName, plan.Steps);
                            timeStamStep = plan.Steps.Count;
                            // The server answers with a value in data. That value is passed to
                            // UploadFile as the time argument and ties the step record to the file
                            // just uploaded.
                            Result resTime = DAL.UploadFileToServer(timestampFileName, Helper.PatientInfo.id);
                            if (resTime.code == 0)
                            {
                                string dataTime = resTime.data.ToString();
                                // If the server returns an empty value, no step record is uploaded
                                // and isOK stays false. The wait tip is still hidden below, and
                                // the method then returns without rejecting.
                                if (!string.IsNullOrEmpty(dataTime))
                                {
                                    Result res = DAL.UploadFile(Helper.PatientInfo.id, DAL.CurrentInfo.user_id, Helper.StepNum, timeStamStep, Helper.ModelVersion, Helper.Cur_Stage, dataTime);
                                    if (res.code == 0)
                                    {
                                        // The rejection is sent only after both uploads succeed,
                                        // so the server never sees a rejection without the edited
                                        // steps.
                                        isOK = Reject(false);
                                    }
                                    else
                                    {
                                        Helper.MessageBox(Rs.GetStringValue("UploadStepFailed"));
                                        Helper.Log("Upload file", res.msg);
                                    }
                                }
                            }
                            else
                            {
                                // This refreshes the final step with true and hides the wait tip
                                // before it returns.
                                Helper.MessageBox("Upload" + resTime.msg);
                                VM.WorkAreaVM.DentureEditorVM.RefreshDoctorFinalStepAllDenture(true);
                                Helper.ShowWaitTip(Visibility.Collapsed);
                                return;
                            }

                            // Restores the final step display after the upload attempt, whether or
                            // not the step record upload succeeded.
                            VM.WorkAreaVM.DentureEditorVM.RefreshDoctorFinalStepAllDenture(true);
                            Helper.ShowWaitTip(Visibility.Collapsed);
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("SaveLastTempFileTips"));
                        }
                    }
                    else
                    {
                        // An unmodified plan needs no upload, so the rejection is sent directly.
                        isOK = Reject(false);
                    }
                    // A failed rejection stops here, so no comment is written for a decision the
                    // server did not accept.
                    if (!isOK) return;
                    if (!SetCommentInfo())//写医师备注 
                    {
                        Helper.Log("说明", "打回时写医师备注失败。");
                    }
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Approves the current item. It checks the license, shows the disclaimer for the Plan
        /// kind, asks for confirmation and calls Reject(true). The doctor comment is sent only when
        /// one was entered.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckLicense()) return;

                // Confirmation texts mirror the reject branch, and PatientPlan again shares the
                // Plan text.
                string msgTip = string.Empty;
                if (CurrentApproveType == ApproveType.Occlus)
                    msgTip = Rs.GetStringValue("PassOcclusApprove");
                else if (CurrentApproveType == ApproveType.LastStep)
                    msgTip = Rs.GetStringValue("PassLastApprove");
                else if (CurrentApproveType == ApproveType.Plan)
                    msgTip = Rs.GetStringValue("PassPlanApprove");
                else if (CurrentApproveType == ApproveType.AnimationPlan)
                    msgTip = Rs.GetStringValue("PassAnimationPlanApprove");
                else if (CurrentApproveType == ApproveType.PatientPlan)
                    msgTip = Rs.GetStringValue("PassPlanApprove");

                msgTip = msgTip.Replace("{0}", "");

                bool commitFlag = true;
                // Only the Plan kind needs the disclaimer. A ShowDialog result of false, or null
                // when the window is closed otherwise, cancels before the confirmation prompt
                // appears.
                if (CurrentApproveType == ApproveType.Plan)
                {
                    var disclaimerView = new DisclaimerView();
                    bool? isAccept = disclaimerView.ShowDialog();
                    if (isAccept != true)
                        commitFlag = false;
                }

                // Short-circuit order matters: when the disclaimer was declined, the confirmation
                // prompt is never shown.
                if (commitFlag && Helper.MessageBox(msgTip))
                {
                    if (!Reject(true)) return; //Accepted! 
                    // Unlike rejection, approval skips the comment call for an empty comment, and
                    // the result of SetCommentInfo is ignored here.
                    if (!string.IsNullOrEmpty(VM.DentureViewerVM.Plan.Record.DoctorComment))
                        SetCommentInfo();
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Loads the title and reject texts for the current kind from the localized resources. The
        /// property callback and OnCultureChanged both call it, so the texts follow both the kind
        /// and the language. Errors are rethrown to the caller after an optional debugger break.
        /// </summary>
        private void BindData()
        {
            try
            {
                switch (CurrentApproveType)
                {
                    case ApproveType.Occlus:
                        TitleText = Rs.GetStringValue("OcclusApproveTips");
                        RejectText = Rs.GetStringValue("RejectOcclusTips");
                        break;
                    case ApproveType.LastStep:
                        TitleText = Rs.GetStringValue("LastStepApproveTip");
                        RejectText = Rs.GetStringValue("RejectLastStepTips");
                        break;
                    case ApproveType.Plan:
                        TitleText = Rs.GetStringValue("StepApproveTips");
                        RejectText = Rs.GetStringValue("RejectPlanTips");
                        break;
                    case ApproveType.AnimationPlan:
                        TitleText = Rs.GetStringValue("AnimationApproveTips");
                        RejectText = Rs.GetStringValue("RejectPlanTips");
                        break;
                    case ApproveType.PatientPlan:
                        TitleText = Rs.GetStringValue("ApproveTitleTips");
                        RejectText = Rs.GetStringValue("RejectPlanTips");
                        break;
                    default:
                        TitleText = String.Empty;
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// 检查软件是否过期
        /// </summary>
        /// <returns></returns>
        private bool CheckLicense()
        {
            try
            {
                if (!DAL.LocalConnectionStatus())
                {
                    Helper.MessageBox(Rs.GetStringValue("NoNetworkConnection"));
                }
                else
                {
                    PatientControl pc = Helper.GetMainWindow().patientControl;
                    // Refreshes the activation info before it is read on the next line, so the
                    // check uses current license data.
                    pc.CheckLicense();
                    if (pc.ActivationInfo == null || pc.ActivationInfo.IsTimeOver)
                    {
                        Helper.MessageBox(Rs.GetStringValue("SoftwareLicenseOvertime"));
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Sends the doctor comment for the patient. A blank or whitespace-only comment is replaced
        /// by the NoNotification text, and any other comment is trimmed. Returns true on code 0.
        /// Code 401 shows the plan-in-effect message, and any other code shows an upload failure
        /// and logs the server message. Exceptions are rethrown to the button handler.
        /// </summary>
        private bool SetCommentInfo()
        {
            try
            {
                //写医师备注
                var p = VM.DentureViewerVM.Plan;
                // For a comment of "  ok  " the text sent is "ok". For a comment of "   " the
                // NoNotification resource text is sent instead.
                var comment = string.IsNullOrWhiteSpace(p.Record.DoctorComment) ? Rs.GetStringValue("NoNotification") : p.Record.DoctorComment.Trim();
                Result ret = DAL.SetCommentInfoBy(Helper.PatientInfo.id, 2, DAL.CurrentInfo.user_id, comment, p.Record.AutoGeneratedComment, Helper.ModelVersion, Helper.StepNum);
                if (ret.code == 0)
                {
                    return true;
                }
                else if (ret.code == 401)
                {
                    Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));
                    return false;
                }
                else
                {
                    Helper.MessageBox(Rs.GetStringValue("UploadStepFailed"));
                    Helper.Log("setCommentInfo", ret.msg);
                    return false;
                }
            }
            catch (System.Net.WebException webEx)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw webEx;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
            finally
            {
                // Runs on every exit, including exceptions, so the wait tip opened during
                // rejection is hidden even when writing the comment fails.
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// 批准或者打回方案
        /// </summary>
        /// <param name="isApprove">批准与否</param>
        private bool Reject(bool isApprove)
        {
            try
            {
                PatientControl patientControl = Helper.GetMainWindow().patientControl;
                // Repeats the license check of CheckLicense because the upload in the reject path
                // can run in between. Unlike that check, it does not test the network connection.
                patientControl.CheckLicense();
                if (patientControl.ActivationInfo == null || patientControl.ActivationInfo.IsTimeOver)
                {
                    Helper.MessageBox(Rs.GetStringValue("SoftwareLicenseOvertime"));
                    return false;
                }
                MainWindow mainW = Helper.GetMainWindow();
                if (CurrentApproveType == ApproveType.LastStep)
                {
                    // Non-Plan kinds encode the decision as 1 for approve and 2 for reject.
                    Result res = DAL.ApprovePlan(2, Helper.PatientInfo.id, isApprove ? 1 : 2);
                    if (res.code == 0)
                    {
                        mainW.toolBar.IsApproveLastStep = true;
                        if (isApprove)
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("LastStepSubmitSuccessfull"));
                        }
                        else
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("LastStepFix"));
                        }
                        // Closing the panel comes after the toolbar flag and tip are set, so the
                        // toolbar already reflects the decision when the panel is hidden.
                        btnClose_Click(null, null);
                        return true;
                    }
                    else if (res.code == 401)
                    {
                        Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));//提示医嘱已生效，本次审阅无效
                        return false;
                    }
                    else
                    {
                        if (isApprove)
                        {
                            Helper.MessageBox(Rs.GetStringValue("ApproveLastStepFailed"));
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("RejectLastStepFailed"));
                        }
                    }

                    return false;
                }
                 else if (CurrentApproveType == ApproveType.Occlus)
                {
                    Result res = DAL.ApprovePlan(1, Helper.PatientInfo.id, isApprove ? 1 : 2);
                    if (res.code == 0)
                    {
                        mainW.toolBar.IsApproveOcclus = true;
                        if (isApprove)
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("OcclusSubmitSuccessfull"));
                        }
                        else
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("OcclusFix"));
                        }
                        btnClose_Click(null, null);
                        return true;
                    }
                    else if (res.code == 401)
                    {
                        Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));//提示医嘱已生效，本次审阅无效
                        return false;
                    }
                    else
                    {
                        if (isApprove)
                        {
                            Helper.MessageBox(Rs.GetStringValue("ApproveOcclusFailed"));
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("RejectOcclusFailed"));
                        }

                        return false;
                    }
                }
                else if (CurrentApproveType == ApproveType.PatientPlan)
                {
                    // The patient plan check always sends step 0.
                    int step = 0;
                    Result res = DAL.PatientCheckAnimation(Helper.PatientInfo.id, step, isApprove ? 1 : 2);
                    if (res.code == 0)
                    {
                        mainW.toolBar.IsPatientApprove = true;
                        if (isApprove)
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("SubmitSuccessfull"));
                        }
                        else
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("PlanFix"));//医师已打回,请修改
                        }
                        btnClose_Click(null, null);
                        return true;
                    }
                    else if (res.code == 401)
                    {
                        Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));//提示医嘱已生效，本次审阅无效
                        return false;
                    }
                    else
                    {
                        if (isApprove)
                        {
                            Helper.MessageBox(Rs.GetStringValue("ApproveFailed"));
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("RejectFailed"));
                        }
                        return false;
                    }
                }
                else if (CurrentApproveType == ApproveType.AnimationPlan)
                {
                    Result res = DAL.DoctorCheckAnimation(3, Helper.PatientInfo.id, isApprove ? 1 : 2);
                    if (res.code == 0)
                    {
                        mainW.toolBar.IsApproveAnimation = true;
                        if (isApprove)
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("AnimationSubmitSuccessfull"));
                        }
                        else
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("AnimationFix"));//医师已打回,请修改
                        }
                        btnClose_Click(null, null);
                        return true;
                    }
                    else if (res.code == 401)
                    {
                        Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));//提示医嘱已生效，本次审阅无效
                        return false;
                    }
                    else
                    {
                        if (isApprove)
                        {
                            Helper.MessageBox(Rs.GetStringValue("AnimationFailed"));
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("RejectAnimationFailed"));
                        }
                        return false;
                    }
                }
                else if (CurrentApproveType == ApproveType.Plan)
                {
                    // The Plan kind passes the step id and the bool decision itself rather than
                    // the 1 and 2 codes.
                    Result res = DAL.ApprovePlan(Helper.StepID, Helper.PatientInfo.id, isApprove);
                    if (res.code == 0)
                    {
                        // Runs on success before the toolbar flags are set, for both approval and
                        // rejection.
                        VM.PlayBarVM.CreateStage();
                        mainW.toolBar.IsApprove = true;
                        if (isApprove)
                        {
                            // Only approval sets IsProduce, in addition to IsApprove.
                            mainW.toolBar.IsProduce = true;
                            Helper.ShowSmileTip(Rs.GetStringValue("SubmitSuccessfull"));
                        }
                        else
                        {
                            Helper.ShowSmileTip(Rs.GetStringValue("PlanFix"));//医师已打回,请修改
                        }
                        btnClose_Click(null, null);
                        return true;
                    }
                    else if (res.code == 401)
                    {
                        Helper.MessageBox(Rs.GetStringValue("TheTreatmentPlanIsInEffect"));//提示医嘱已生效，本次审阅无效
                        return false;
                    }
                    else
                    {
                        if (isApprove)
                        {
                            Helper.MessageBox(Rs.GetStringValue("ApproveFailed"));
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("RejectFailed"));
                        }
                        return false;
                    }
                }
                // Reached only for kinds without a branch, such as None, so no server call is
                // made.
                return false;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
    }
}
