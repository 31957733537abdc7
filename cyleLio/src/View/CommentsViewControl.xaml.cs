/*
 * Shows a patient's earlier treatment comments grouped by version, and lets the doctor clear or
 * submit a new comment. After a submit, it saves the plan's treatment steps to a local XML file
 * and uploads that file. Setting SolutionVM copies its Plan into Plan. The Loaded handler stamps
 * the plan record with patient and user ids and then builds CommentGroups from the server's
 * comment list. btnSubmit_Click posts the comment, rebuilds the groups and hands off to
 * SaveStepFile and SaveNewFile, which record WantedUploadStepNum before registering the upload.
 * LocalAxisAndGlobalAxisConverter separately folds a relative transformation into one tooth's
 * rotation and translation within a treatment step.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Properties;
using cymeTo.Core.Helpers;
using cymeTo.Core.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// CommentsViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class CommentsViewControl : UserControl
    {
        /// <summary>
        /// The change callback copies the new view model's Plan into Plan only when SolutionVM
        /// itself is assigned; later changes to SolutionVM.Plan are not followed.
        /// </summary>
        public static readonly DependencyProperty SolutionVMProperty = DependencyProperty.Register("SolutionVM", typeof(ViewModel.DentureEditorViewModel), typeof(CommentsViewControl), new PropertyMetadata(new PropertyChangedCallback(SolutionVMChanged)));
        public static readonly DependencyProperty PlanProperty = DependencyProperty.Register("Plan", typeof(DentalPlan), typeof(CommentsViewControl), new PropertyMetadata(new PropertyChangedCallback(PlanChanged)));
        public static readonly DependencyProperty CommentInfosProperty = DependencyProperty.Register("CommentInfos", typeof(List<CommentInfo>), typeof(CommentsViewControl), new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The default list is one instance held in the metadata and shared by every control until
        /// InitCommentInfo assigns a fresh list.
        /// </summary>
        public static readonly DependencyProperty CommentGroupsProperty = DependencyProperty.Register("CommentGroups", typeof(List<CommentGroup>), typeof(CommentsViewControl), new PropertyMetadata(new List<CommentGroup>()));

        /// <summary>
        /// Tracks whether txtComment has keyboard focus; the GotFocus and LostFocus handlers at the
        /// end of the class set it to true and false.
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty = DependencyProperty.Register("IsFocus", typeof(Boolean), typeof(CommentsViewControl), new PropertyMetadata(false));

        /// <summary>
        /// Number of steps written by SaveNewFile, captured just before upload and sent with the
        /// upload registration; Wc_UploadFileCompleted reads the same value.
        /// </summary>
        private int WantedUploadStepNum;

        public static void CommentInfosChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
        }

        public List<CommentGroup> CommentGroups
        {
            get
            {
                return (List<CommentGroup>)GetValue(CommentGroupsProperty);
            }
            set
            {
                SetValue(CommentGroupsProperty, value);
            }
        }

        public Boolean IsFocus
        {
            get { return (Boolean)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        public delegate void CommentInfoRefresh(Visibility visible);
        public event CommentInfoRefresh CommentInfoRefreshHandle;
        public ViewModel.DentureEditorViewModel SolutionVM
        {
            get { return (ViewModel.DentureEditorViewModel)GetValue(SolutionVMProperty); }
            set { SetValue(SolutionVMProperty, value); }
        }

        public DentalPlan Plan
        {
            get { return (DentalPlan)GetValue(PlanProperty); }
            set { SetValue(PlanProperty, value); }
        }

        public List<CommentInfo> CommentInfos
        {
            get
            {
                return (List<CommentInfo>)GetValue(CommentInfosProperty);
            }
            set
            {
                SetValue(CommentInfosProperty, value);
            }
        }

        public CommentsViewControl()
        {
            InitializeComponent();

            // Runs on every Loaded, so the comment list is fetched again each time the control is
            // loaded. The ids stamped on Plan.Record here are the ones btnSubmit_Click later sends
            // to SetCommentInfoBy, with AdviceUser fixed at 2.
            Loaded += (a, b) =>
            {
                if (Plan != null)
                {
                    if (Plan.Record != null)
                    {
                        Plan.Record.PatientId = Helper.PatientInfo.id;
                        Plan.Record.AdviceUser = 2;
                        Plan.Record.UserId = DAL.CurrentInfo.user_id;
                    }
                }
                InitCommentInfo();
                txtComment.Focus();
            };
        }

        /// <summary>
        /// Returns early with a message when there is no connection, leaving CommentGroups as it
        /// was. Otherwise it fetches every comment for the current patient and builds one group per
        /// distinct ver_num, in the order each ver_num first appears in the server list.
        /// </summary>
        public void InitCommentInfo()
        {
            try
            {
                if (!DAL.LocalConnectionStatus())
                {
                    Helper.MessageBox(Rs.GetStringValue("Comment_Internet_Error"));
                    return;
                }
                CommentInfos = DAL.GetCommentInfoByPatientID(Helper.PatientInfo.id, string.Empty);
                var commentGroups = CommentInfos.Select(t => t.ver_num).Distinct().ToList();
                var comments = new List<CommentGroup>();
                foreach (var item in commentGroups)
                {
                    var model = CommentInfos.Where(t => t.ver_num.Equals(item)).ToList();
                    if (model == null || model.Count <= 0)
                    {
                        continue;
                    }

                    // Versions below 10 get a leading zero: ver_num "3" gives "【03】", while "12"
                    // stays "【12】"; the label and date come from the group's first comment, shown
                    // to the minute. A non-numeric ver_num or unparsable programme_time throws and
                    // ends in the general catch below.
                    var group = new CommentGroup
                    {
                        title = $"【{(Convert.ToInt32(model[0].ver_num) >= 10 ? model[0].ver_num : $"0{model[0].ver_num}")}】{Rs.GetStringValue("Comment_Evaluation_Date")}: {DateTime.Parse(model[0].programme_time).ToString("yyyy-MM-dd HH:mm")}",
                        Items = model
                    };
                    comments.Add(group);
                }

                // Only the first group (the first version returned by the server) starts expanded;
                // with no comments the list stays empty.
                if (comments.Count > 0)
                {
                    comments.First().IsExpand = true;
                }
                // A new list reference is assigned, so the dependency property registers a change
                // and bindings refresh.
                CommentGroups = comments;
            }
            catch (System.Net.WebException webex)
            {
                // When a debugger is attached it breaks here first; network failures go to the
                // web-specific handler and everything else to the general one.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private static void SolutionVMChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var commentsViewControl = (CommentsViewControl)sender;
            commentsViewControl.Plan = commentsViewControl.SolutionVM.Plan;
        }

        private static void PlanChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var commentsViewControl = (CommentsViewControl)sender;
            var newPlan = e.NewValue;
        }

        /// <summary>
        /// Clears only the comment text on the record. btnSubmit_Click also calls this with null
        /// arguments after a successful post.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (Plan != null && Plan.Record != null)
            {
                Plan.Record.DoctorComment = string.Empty;
            }
        }

        /// <summary>
        /// The wait tip is shown before the confirmation dialog, and the finally block hides it on
        /// every exit, including a "No" answer. Checks run in order: confirmation, connection,
        /// license period, then content. The final-step refresh runs before anything is saved or
        /// posted.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowWaitTip(Visibility.Visible);
                if (!Helper.MessageBox(Rs.GetStringValue("Comment_is_Submit"), Common.MessageBoxButton.YesNo))
                {
                    return;
                }

                if (!DAL.LocalConnectionStatus())
                {
                    Helper.MessageBox(Rs.GetStringValue("Comment_Internet_Error"));
                    return;
                }

                var mainWindow = Helper.GetMainWindow();
                var patientControl = mainWindow.patientControl;
                // CheckLicense runs first so that ActivationInfo is current when it is tested just
                // below.
                patientControl.CheckLicense();
                //判断开通时间是否已到
                if (patientControl.ActivationInfo == null || patientControl.ActivationInfo.IsTimeOver)
                {
                    Helper.MessageBox(Rs.GetStringValue("result_msg_3015"));
                    return;
                }

                // Requires either a model change or comment text. For example, an unmodified model
                // with an empty comment stops here, while a modified model with an empty comment
                // goes on and only saves the step file.
                if (!SolutionVM.WorkAreaVM.DentureViewerVM.IsModify && string.IsNullOrEmpty(Plan.Record.DoctorComment))
                {
                    Helper.MessageBox(Rs.GetStringValue("Comment_Illustrate"));
                    return;
                }

                SolutionVM.WorkAreaVM.DentureEditorVM.RefreshDoctorFinalStepAllDenture(false);

                if (string.IsNullOrEmpty(Plan.Record.DoctorComment))
                {
                    SaveStepFile();
                    return;
                }
                // Sends the patient, AdviceUser and user ids stamped in the Loaded handler,
                // together with both comment texts and the current model version and step number;
                // a non-zero code means the comment was rejected.
                var result = DAL.SetCommentInfoBy(Plan.Record.PatientId, Plan.Record.AdviceUser, Plan.Record.UserId, Plan.Record.DoctorComment, Plan.Record.AutoGeneratedComment, Helper.ModelVersion, Helper.StepNum);
                if (result.code == 0)
                {
                    CommentInfos = DAL.GetCommentInfoByPatientID(Helper.PatientInfo.id, string.Empty);
                    // The comment box is cleared before the groups are rebuilt, so the new entry
                    // appears in the history and not in the input.
                    btnClear_Click(null, null);
                    InitCommentInfo();
                    SaveStepFile();
                }
                else
                {
                    Helper.MessageBox(Rs.GetStringValue("Comment_Submit_Error"));
                    Helper.Log("writecomment", result.msg);
                }
            }
            catch (System.Net.WebException webex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
            finally
            {
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Saving goes ahead only if the file at NewStepFileName exists. SaveNewFile then writes to
        /// its own per-patient path, so this check only gates the save.
        /// </summary>
        private void SaveStepFile()
        {
            if (!System.IO.File.Exists(SolutionVM.WorkAreaVM.MainWindowVM.NewStepFileName))
            {
                Helper.MessageBox(Rs.GetStringValue("Denture_not_generated"));
                return;
            }
            SaveNewFile();
        }

        /// <summary>
        /// Returns, in viewport order, the block references in the active editor layout that point
        /// to a Tooth and have no EntityData attached; it gives an empty array when none match.
        /// </summary>
        private ToothBlockReference[] GetTooth()
        {
            var listTooth = new List<ToothBlockReference>();
            int count = SolutionVM.WorkAreaVM.DentureEditorVM.ActiveViewportLayout.Entities.Count;
            for (int i = 0; i < count; i++)
            {
                var br = SolutionVM.WorkAreaVM.DentureEditorVM.ActiveViewportLayout.Entities[i] as ToothBlockReference;
                if (br == null)
                    continue;
                if (!(br.EntityRefed is Tooth) || br.EntityData != null)
                    continue;
                listTooth.Add(br);
            }
            return listTooth.ToArray();
        }

        /// <summary>
        /// Writes Plan.Steps as XML to modelage\Steps\&lt;patient id&gt;.abx under the application
        /// base path, then uploads it in two stages. First the file goes to the server. Then the
        /// returned data string is registered with the patient, user, step numbers, model version
        /// and stage. Failures are logged with their stack trace and rethrown, so btnSubmit_Click's
        /// handlers report them.
        /// </summary>
        private void SaveNewFile()
        {
            try
            {
                string texturePath = Helper.ApplicationBasePath + @"modelage\Steps\" + Helper.PatientInfo.id + @".abx";
                // Creates the Steps folder when it is missing, and deletes any earlier file for
                // this patient so the new serialization starts from a fresh file.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(texturePath));
                if (System.IO.File.Exists(texturePath))
                {
                    System.IO.File.Delete(texturePath);
                }

                SerializationHelper.XmlSerialize(texturePath, Plan.Steps);

                // Captured after serialization, so it equals the number of steps just written; for
                // example, a plan with 5 steps registers 5.
                WantedUploadStepNum = Plan.Steps.Count;
                // Called with true here, whereas btnSubmit_Click calls it with false before
                // saving.
                SolutionVM.WorkAreaVM.DentureEditorVM.RefreshDoctorFinalStepAllDenture(true);
                var result = DAL.UploadFileToServer(texturePath, Helper.PatientInfo.id);
                if (result.code == 0)
                {
                    string strResult = result.data.ToString();
                    // If the upload succeeds but returns an empty data string, nothing is
                    // registered and no message is shown.
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        result = DAL.UploadFile(Helper.PatientInfo.id, DAL.CurrentInfo.user_id, Helper.StepNum, WantedUploadStepNum, Helper.ModelVersion, Helper.Cur_Stage, strResult);
                        if (result.code == 0)
                        {
                            Helper.MessageBox(Rs.GetStringValue("Denture_Upload_Success"), Common.MessageBoxImage.Success);
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("result_msg_3010"));
                            Helper.Log("result_msg_3010", result.msg);
                        }
                    }  
                }
                else
                {
                    Helper.MessageBox($"Save Failed:{result.msg}");
                }
            }
            catch (System.Net.WebException webex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(webex.StackTrace, webex.Message);
                throw webex;
            }
            catch (System.Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
            finally
            {
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Turns relativeTransformation into a change to the tooth's stored motion in the given
        /// step. The frame built from the tooth's position and the global X, Y and Z axes is
        /// inverted on a clone, so the original stays available as the right-hand factor of inverse
        /// * relative * frame. Missing Rotation or Translation vectors become zero vectors first,
        /// so the arithmetic below always has operands.
        /// </summary>
        public void LocalAxisAndGlobalAxisConverter(ToothBlockReference toothBaseBr, devDept.Geometry.Transformation relativeTransformation, DentalTreatmentStep step)
        {
            // The index into step.TreatInfos is the tooth's position in the plan's Teeth list, so
            // the two lists are taken to line up entry for entry.
            var toothBaseIndex = GetToothBaseIndex(toothBaseBr);
            var oldCoordinationTransformation = cymeTo.Algorithm3D.TransformAlgorithms.GetCoordinationTransformation(toothBaseBr.Position, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
            var agreedoldCoordinationTransformation = (devDept.Geometry.Transformation)oldCoordinationTransformation.Clone();
            agreedoldCoordinationTransformation.Invert();

            if (step.TreatInfos[toothBaseIndex].Rotation == null)
            {
                step.TreatInfos[toothBaseIndex].Rotation = new devDept.Geometry.Vector3D();
            }

            if (step.TreatInfos[toothBaseIndex].Translation == null)
            {
                step.TreatInfos[toothBaseIndex].Translation = new devDept.Geometry.Vector3D();
            }

            // M rebuilds the rotation already stored for this tooth, about the origin and global
            // axes.
            var M = cymeTo.Algorithm3D.TransformAlgorithms.GetRotation(step.TreatInfos[toothBaseIndex].Rotation, devDept.Geometry.Point3D.Origin, devDept.Geometry.Vector3D.AxisX, devDept.Geometry.Vector3D.AxisY, devDept.Geometry.Vector3D.AxisZ);
            var agreeRotationM = agreedoldCoordinationTransformation * relativeTransformation * oldCoordinationTransformation;
            devDept.Geometry.Transformation translationPart, rotationPart;
            cymeTo.Algorithm3D.TransformAlgorithms.Decompose(agreeRotationM, out translationPart, out rotationPart);
            // The rotation part of the conjugated transform is multiplied on the left of M, and
            // the product is turned back into a rotation vector.
            step.TreatInfos[toothBaseIndex].Rotation = cymeTo.Algorithm3D.TransformAlgorithms.RotationMatrixToVector(rotationPart * M);

            var OldAgreedTrans = cymeTo.Algorithm3D.TransformAlgorithms.TranslationMatrixToVector(translationPart);
            // Translations accumulate by vector addition onto the stored value.
            step.TreatInfos[toothBaseIndex].Translation = step.TreatInfos[toothBaseIndex].Translation + OldAgreedTrans;
        }

        /// <summary>
        /// Resolves the block named by a.BlockName in the main window's viewer layout and reads its
        /// first entity as a ToothBase. It then searches the main window plan's Teeth by Id,
        /// skipping null slots, and returns the first matching index, or -1 when no tooth matches.
        /// </summary>
        private int GetToothBaseIndex(ToothBlockReference a)
        {
            MainWindow main = Helper.GetMainWindow();
            ToothBase toothBase = main.VM.DentureViewerVM.ActiveViewportLayout.Blocks[a.BlockName].Entities[0] as ToothBase;
            int index = -1;
            ToothBase[] teethSources = main.VM.Plan.Denture.Teeth.ToArray();
            for (int i = 0; i < teethSources.Length; i++)
            {
                if (teethSources[i] == null)
                    continue;

                if (teethSources[i].Id == toothBase.Id)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Handles an asynchronous upload response: the raw bytes are decoded as UTF-8 JSON into a
        /// Result. It then follows the same registration step as SaveNewFile, using
        /// WantedUploadStepNum from the latest save. A non-zero code shows the server's message
        /// directly.
        /// </summary>
        private void Wc_UploadFileCompleted(object sender, System.Net.UploadFileCompletedEventArgs e)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<Result>(System.Text.Encoding.UTF8.GetString(e.Result));
                if (result.code == 0)
                {
                    string strResult = result.data.ToString();
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        var ret = DAL.UploadFile(Helper.PatientInfo.id, DAL.CurrentInfo.user_id, Helper.StepNum, WantedUploadStepNum, Helper.ModelVersion, Helper.Cur_Stage, strResult);
                        if (ret.code == 0)
                        {
                            Helper.MessageBox(Rs.GetStringValue("Denture_Upload_Success"), Common.MessageBoxImage.Success);
                        }
                        else
                        {
                            Helper.MessageBox(Rs.GetStringValue("result_msg_3010"));
                            Helper.Log("result_msg_3010", ret.msg);
                        }
                    }
                }
                else
                {
                    Helper.MessageBox(result.msg);
                }
            }
            catch (System.Net.WebException webex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(webex.StackTrace, webex.Message);
                throw webex;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
            finally
            {
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Closing works only by clearing the comments flag on the play bar view model; the control
        /// changes nothing else itself.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            SolutionVM.WorkAreaVM.MainWindowVM.PlayBarVM.IsCommentsOn = false;

        }

        private void txtComment_GotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocus = true;
        }

        private void txtComment_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocus = false;
        }
    }
}
