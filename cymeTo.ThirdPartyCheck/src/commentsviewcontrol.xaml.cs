/*
 * Shows a patient's comments grouped by plan version and lets the user post or clear a new
 * comment. The constructor binds to the shared ThirdPartyCheckViewModel singleton and loads
 * comments for its Patient_id through DataAccess. InitCommentInfo groups the comments by ver_num
 * into titled CommentGroups and expands the first group. Submit posts the view model's
 * DoctorComment with its Ver_num and Step_num, then clears the box and reloads the list. Clear
 * empties both the bound Plan's record comment and the view model's comment.
 */
using cyleLio.Core.Model;
using cymeTo.Core.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using cymeTo.ThirdPartyCheck.Common;
using cymeTo.ThirdPartyCheck.Properties;
using cymeTo.ThirdPartyCheck.ViewModel;

namespace cymeTo.ThirdPartyCheck
{
    public partial class CommentsViewControl : UserControl
    {
        public CommentsViewControl()
        {
            InitializeComponent();
            // The comment box edits the shared view model's DoctorComment, which submit posts.
            DataContext = ThirdPartyCheckViewModel.getInstance();
            // Loading reads Patient_id from the singleton, so that id has to be set before the
            // control is constructed.
            InitCommentInfo();
        }

        #region
        /// <summary>
        /// Holds the flat comment list; it has no change callback, so assigning it from outside
        /// does not rebuild CommentGroups.
        /// </summary>
        public static readonly DependencyProperty CommentInfosProperty = DependencyProperty.Register("CommentInfos", typeof(List<DataAccess.CommentInfo>), typeof(CommentsViewControl));
        public List<DataAccess.CommentInfo> CommentInfos { get { return (List<DataAccess.CommentInfo>)GetValue(CommentInfosProperty); } set { SetValue(CommentInfosProperty, value); } }
        #endregion

        #region
        public static readonly DependencyProperty PlanProperty = DependencyProperty.Register("Plan", typeof(DentalPlan), typeof(CommentsViewControl), new PropertyMetadata(OnPlanPropertyChanged));
        /// <summary>
        /// In the code shown, only btnClear_Click reads Plan, and it skips the record comment when
        /// Plan or its Record is null.
        /// </summary>
        public DentalPlan Plan { get { return (DentalPlan)GetValue(PlanProperty); } set { SetValue(PlanProperty, value); } }

        static void OnPlanPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var value = args.NewValue as DentalPlan;
        }

        #endregion

        #region 数据初始化

        public void InitCommentInfo()
        {
            try
            {
                int PatientID = ThirdPartyCheckViewModel.getInstance().Patient_id;
                this.CommentInfos = DataAccess.GetCommentInfoByPatientID(PatientID, string.Empty);

                // Distinct keeps versions in their first-seen order, so the group order, and which
                // group is expanded below, follows the order in which DataAccess returns the
                // comments.
                var versionList = CommentInfos.Select(t => t.ver_num).Distinct().ToList();
                var commentgroups = new List<DataAccess.CommentGroup>();
                foreach (var item in versionList)
                {
                    var cifs = CommentInfos.Where(t => t.ver_num.Equals(item)).ToList();
                    if (cifs != null && cifs.Count > 0)
                    {
                        var cg = new DataAccess.CommentGroup();
                        // Versions below 10 get a leading zero: ver_num "3" becomes "No.03", while
                        // "12" stays "No.12". The time shown comes from the first comment in the
                        // group. A non-numeric version or an unparsable time throws, so the catch
                        // below leaves the earlier groups on screen even though CommentInfos is
                        // already replaced.
                        cg.title = string.Format("No.{0} {1}                    {2}", Convert.ToInt32(cifs[0].ver_num) >= 10 ? cifs[0].ver_num : ("0" + cifs[0].ver_num), ResourceStrings.GetStringValue("Comments_CompanyPlan"), DateTime.Parse(cifs[0].programme_time).ToString("yyyy-MM-dd HH:mm"));
                        cg.Items = cifs;
                        commentgroups.Add(cg);
                    }
                }
                // Only the first group opens; an empty result leaves nothing expanded.
                if (commentgroups.Count > 0)
                    commentgroups.First().IsExpand = true;
                // Assigning a new list rather than filling the old one lets the dependency
                // property raise a change for bindings.
                CommentGroups = commentgroups;
            }
            catch (Exception)
            {
                // Failures are swallowed; outside a debugger the user sees no message.
                if (Debugger.IsAttached) Debugger.Break();

            }
        }

        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

        }


        public static readonly DependencyProperty CommentGroupsProperty = DependencyProperty.Register("CommentGroups", typeof(List<DataAccess.CommentGroup>), typeof(CommentsViewControl), new PropertyMetadata(new List<DataAccess.CommentGroup>()));
        /// <summary>
        /// 评论
        /// </summary>
        public List<DataAccess.CommentGroup> CommentGroups { get { return (List<DataAccess.CommentGroup>)GetValue(CommentGroupsProperty); } set { SetValue(CommentGroupsProperty, value); } }

        public static readonly DependencyProperty IsFocusProperty =
            DependencyProperty.Register("IsFocus", typeof(bool), typeof(CommentsViewControl), new PropertyMetadata(false));

        /// <summary>
        /// Set to true and false by the comment box focus handlers below, presumably for XAML
        /// styling.
        /// </summary>
        public bool IsFocus
        {
            get { return (bool)GetValue(IsFocusProperty); }
            set { SetValue(IsFocusProperty, value); }
        }

        /// <summary>
        /// 评论框获取到焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtComment_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = true;
        }

        private void txtComment_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocus = false;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // A plan's record comment is cleared when there is one; the comment box (the view
            // model's DoctorComment) always is.
            if (null != Plan && null != Plan.Record)
            {
                // The record comment is cleared separately because the next line only resets the
                // view model's copy.
                Plan.Record.DoctorComment = string.Empty;
            }
            ThirdPartyCheckViewModel.getInstance().DoctorComment = string.Empty;
        }


        /// <summary>
        /// 点击确定按钮事件
        /// Posts the comment for the patient and plan version in the view model, as the approve
        /// panel does; on success the box is cleared and the comments are read again. An empty
        /// comment posts nothing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = ThirdPartyCheckViewModel.getInstance();
                // A whitespace-only comment also returns here, and the comment is trimmed before
                // it is posted.
                if (string.IsNullOrWhiteSpace(vm.DoctorComment))
                    return;
                Result result = DataAccess.SetCommentInfoBy(vm.Patient_id, 2, vm.User_id, vm.DoctorComment.Trim(), "", vm.Ver_num, vm.Step_num);
                // A code of 0 is treated as success. Code 401 shows the no-right message, and any
                // other code shows the generic data error.
                if (result.code == 0)
                {
                    // Reuses the clear handler with null arguments, which it never reads.
                    btnClear_Click(null, null);
                    // Reloads so the new comment appears in its version group.
                    InitCommentInfo();
                }
                else
                {
                    new iFaceDialog()
                    {
                        Message = ResourceStrings.GetStringValue(result.code == 401 ? "ApproveHave_No_Right" : "Msg_DataReturn_Error"),
                        BoxButton = MessageBoxButton.OK,
                        BoxImage = MessageBoxImage.Information
                    }.ShowDialog();
                }
            }
            catch (Exception)
            {
                // As in loading, exceptions are swallowed without telling the user.
                if (Debugger.IsAttached) Debugger.Break();
            }
        }
    }
}
