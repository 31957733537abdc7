/*
 * Sets camera presets on the denture viewport and fills the IPR/space values shown at each site.
 * Each secondary view has an overload that takes a DentureControl and does nothing when it is
 * null, plus a parameterless virtual wrapper that targets ActiveViewportLayout. Most presets call
 * PrepareSecondaryView, then SetView with a view type and a numeric argument, then Invalidate to
 * request a redraw. The IPR methods gather the MaxIPRSiteValueInfoSet entries of plan steps and
 * keep the last match per site. IPRSpaceManager.IsMaxValueOn records whether those max values are
 * applied, so RefreshIPRSpaceWithCurrentToothState can skip rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;

using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Windows.Controls;
using cyleLio.Model;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {  
        #region 7.主视图的6方向平行显示
        /// <summary>
        /// 右侧视图.
        /// <para>主视图的6方向平行显示</para>
        /// </summary>
        public virtual void ViewRight()
        {
            // The two jaw checks are independent, so if both flags were set, ViewUpper(false) and
            // then ViewLower(false) would both run before the camera moves.
            if (WorkAreaVM.DentureEditorVM.IsOnlyUpper)
                ViewUpper(false);
            if (WorkAreaVM.DentureEditorVM.IsOnlyLower)
                ViewLower(false);
            // Delegates to the overload that takes the layout, so the direction logic lives in one
            // place for both entry points.
            ViewRight(this.ActiveViewportLayout);
        }

        /// <summary>
        /// 左侧视图.
        /// <para>主视图的6方向平行显示</para>
        /// </summary>
        public virtual void ViewLeft()
        {
            if (WorkAreaVM.DentureEditorVM.IsOnlyUpper)
                ViewUpper(false);
            if (WorkAreaVM.DentureEditorVM.IsOnlyLower)
                ViewLower(false);
            ViewLeft(this.ActiveViewportLayout);
        }
        #endregion

        #region 3.1.6.3  牙颊-尖牙-单侧 右方向
        /// <summary>
        /// 右侧视图.
        /// <para>3.1.6.3  牙颊-尖牙-单侧 右方向</para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewRightBuccalOverjet(DentureControl viewportLayout)
        {
            // A null layout skips preparation, the camera change and the redraw alike.
            if (viewportLayout != null)
            {
                // Preparation runs before SetView, and Invalidate comes last so the repaint shows
                // the new camera.
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.vcLeftFaceBottom, true, false, 100, false);
                viewportLayout.Invalidate();
            }
        }

        /// <summary>
        /// Parameterless form for callers without a layout reference; it inherits the null check of
        /// the overload.
        /// </summary>
        public virtual void SecondaryViewRightBuccalOverjet()
        {
            SecondaryViewRightBuccalOverjet(this.ActiveViewportLayout);
        }
        #endregion

        #region 3.2.6.3  唇-尖牙-单侧 前方向   
        /// <summary>
        /// 前侧视图.
        /// <para>3.2.6.3  唇-尖牙-单侧 前方向  </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewAnteriorOverjet(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.vcBottomFaceTop, true, false, 100, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewAnteriorOverjet()
        {
            SecondaryViewAnteriorOverjet(this.ActiveViewportLayout);
        }

        #endregion

        #region 3.3.6.3  舌-尖牙-单侧 左方向
        /// <summary>
        /// 左侧视图.
        /// <para>3.3.6.3  舌-尖牙-单侧 左方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewLeftBuccalOverjet(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.vcRightFaceBottom, true, false, 100, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewLeftBuccalOverjet()
        {
            SecondaryViewLeftBuccalOverjet(this.ActiveViewportLayout);
        }
        #endregion

        #region 4.1.6.3  牙舌-第一磨牙-右方向
        /// <summary>
        /// 右侧视图.
        /// <para>4.1.6.3  牙舌-第一磨牙-右方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewRightLingual(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                // Unlike most presets here, this one calls ViewRight(viewportLayout) instead of
                // PrepareSecondaryView and then sets viewType.Right.
                ViewRight(viewportLayout);
                viewportLayout.SetView(viewType.Right, true, false, -220, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewRightLingual()
        {
            SecondaryViewRightLingual(this.ActiveViewportLayout);
        }
        #endregion

        #region 4.1.6.2  牙舌-第一磨牙-左方向
        /// <summary>
        /// 右侧视图.
        /// <para>4.1.6.2  牙舌-第一磨牙-左方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewRightDistalMolar(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.vcBackFaceRight, true, false, 200, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewRightDistalMolar()
        {
            SecondaryViewRightDistalMolar(this.ActiveViewportLayout);
        }
        #endregion

        #region 4.2.6.3  唇舌-切牙-后方向
        /// <summary>
        /// 后侧视图.
        /// <para>4.2.6.3  唇舌-切牙-后方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewLingualIncisor(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.Rear, true, false, -200, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewLingualIncisor()
        {
            SecondaryViewLingualIncisor(this.ActiveViewportLayout);
        }
        #endregion

        #region 4.3.6.2  牙舌-第一磨牙-左方向   
        /// <summary>
        /// 左侧视图.
        /// <para>4.3.6.2  牙舌-第一磨牙-左方向  </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewLeftDistalMolar(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                // This preset calls neither PrepareSecondaryView nor ViewLeft or ViewRight, so it
                // changes only the camera and keeps whatever other state the layout already has.
                viewportLayout.SetView(viewType.vcBackFaceLeft, true, false, 200, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewLeftDistalMolar()
        {
            SecondaryViewLeftDistalMolar(this.ActiveViewportLayout);
        }
        #endregion

        #region 4.3.6.3  牙舌-第一磨牙-右方向
        /// <summary>
        /// 左侧视图.
        /// <para>4.3.6.3  牙舌-第一磨牙-右方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewLeftLingual(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                // Mirrors SecondaryViewRightLingual: ViewLeft(viewportLayout) runs first, then
                // viewType.Left is set.
                ViewLeft(viewportLayout);
                viewportLayout.SetView(viewType.Left, true, false, -220, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewLeftLingual()
        {
            SecondaryViewLeftLingual(this.ActiveViewportLayout);
        }
        #endregion

        #region 5.6.6.3  上颌-协调-后方向
        /// <summary>
        /// 后侧视图.
        /// <para>5.6.6.3  上颌-协调-后方向 </para>
        /// </summary>
        /// <param name="viewportLayout">activeViewportLayout</param>
        public void SecondaryViewPosterior(DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                PrepareSecondaryView(viewportLayout);
                viewportLayout.SetView(viewType.Rear, true, false, 250, false);
                viewportLayout.Invalidate();
            }
        }

        public virtual void SecondaryViewPosterior()
        {
            SecondaryViewPosterior(this.ActiveViewportLayout);
        }

        #endregion

        #region ///     刷新牙齿显示状态下局部牙弓IPR/间隙值
        /// <summary>
        /// 刷新牙齿显示状态下局部牙弓IPR/间隙值
        /// </summary>
        public void RefreshIPRSpaceWithCurrentToothState()
        {
            try
            {
                // When there are no site infos there is nothing to update, so the refresh returns
                // without touching IsMaxValueOn.
                if (this.IPRSpaceManager.IPRSiteInfos == null)
                    return;

                // Despite its name, this counts the steps whose IsValidStep is true; for example,
                // a plan with four steps, two of them valid, gives 2.
                int stepIndex = WorkAreaVM.DentureViewerVM.Plan.Steps.Where(s => s.IsValidStep).Count();
                // With 3D controls on, diagnostics on, or exactly two valid steps, values for both
                // jaws are recomputed. IsMaxValueOn is then cleared, so a later refresh that
                // reaches the other branch rebuilds the max values.
                if (this.WorkAreaVM.DentureEditorVM.Is3DControlsOn || IsDiagnosticsOn || stepIndex == 2)
                {
                    this.IPRSpaceManager.GetAllIPRSpaceValueWithDentalKind(this.IPRSpaceManager.IPRSiteInfos, DentalUpperLowerKind.Both, false);
                    this.IPRSpaceManager.IsMaxValueOn = false;
                }
                else
                {
                    // Max values are already applied, so they are not rebuilt on every refresh.
                    if (this.IPRSpaceManager.IsMaxValueOn)
                        return;

                    SetIPRMaxValue();
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the step query or the IPR fill, goes to
                // Helper.ExceptionHandle and is not rethrown.
                Helper.ExceptionHandle(ex);
            } 
        }

        /// <summary>
        /// 设置临床诊断标准下最大IPR/间隙值
        /// </summary>
        public void SetIPRMaxValue()
        {
            // Entries are appended in plan step order, and steps with a null set are skipped.
            // Later steps' entries therefore follow earlier ones, which is what makes Last() pick
            // the latest step.
            List<MaxIPRSiteValueInfo> maxIPRSiteValueInfoList = new List<MaxIPRSiteValueInfo>();

            foreach (StepBase step in Plan.Steps)
            {
                if (step.MaxIPRSiteValueInfoSet==null)
                    continue;

                maxIPRSiteValueInfoList.AddRange(step.MaxIPRSiteValueInfoSet);
            }

            foreach (var item in this.IPRSpaceManager.IPRSiteInfos)
            {
                // An entry matches when its SiteType equals this view model's IPRSiteType and its
                // SiteCode equals the site's Number.
                var tempInfo = maxIPRSiteValueInfoList.Where(mm => mm.SiteType == IPRSiteType && mm.SiteCode == item.Number).ToList();
                MaxIPRSiteValueInfo temp = null;
                
                if (tempInfo!=null && tempInfo.Count() != 0)
                    temp = tempInfo.Last();

                // The test uses the absolute value, so negative values count by magnitude. Sites
                // with no match, or below Helper.IPROrSpaceMinAbsValue, lose their IPR, but their
                // Visible flag is left as it was.
                if (temp == null || !(Math.Abs(temp.IPRSpaceValue) >= Helper.IPROrSpaceMinAbsValue))
                {
                    item.IPR = null;
                    continue;
                }

                // An existing IPR object is reused and updated in place; one is created only when
                // the site has none.
                if (item.IPR == null)
                    item.IPR = new IPR();

                item.IPR.IprIndex = temp.StepIndex;
                item.IPR.Value = temp.IPRSpaceValue;
                // Visible is set to true only here, for sites that end up with a value.
                item.Visible = true;
            }
            
            // Setting this flag makes RefreshIPRSpaceWithCurrentToothState return early next time
            // instead of calling this method again.
            this.IPRSpaceManager.IsMaxValueOn = true;
        }

        /// <summary>
        /// 设置临床诊断标准下最大IPR/间隙值
        /// </summary>
        public void SetIPRMaxValue(int stepIndex)
        {
            List<MaxIPRSiteValueInfo> maxIPRSiteValueInfoList = new List<MaxIPRSiteValueInfo>();
            // Steps 0 through stepIndex inclusive are read by index, so stepIndex must be a valid
            // index into Plan.Steps. A negative stepIndex skips the loop, and every site's IPR is
            // then cleared.
            for (int i = 0; i <= stepIndex; i++)
            {
                StepBase step = Plan.Steps[i];

                if (step.MaxIPRSiteValueInfoSet==null)
                    continue;
               
                maxIPRSiteValueInfoList.AddRange(step.MaxIPRSiteValueInfoSet);
            }

            foreach (var item in this.IPRSpaceManager.IPRSiteInfos)
            {
                // Matching and the choice of Last() follow the parameterless overload, but only
                // entries up to the given step are considered.
                var tempInfo = maxIPRSiteValueInfoList.Where(mm => mm.SiteType == IPRSiteType && mm.SiteCode == item.Number).ToList();
                MaxIPRSiteValueInfo temp = null;

                if (tempInfo != null && tempInfo.Count() != 0)
                    temp = tempInfo.Last();

                if (temp == null || !(Math.Abs(temp.IPRSpaceValue) >= Helper.IPROrSpaceMinAbsValue))
                {
                    item.IPR = null;
                    continue;
                }

                if (item.IPR == null)
                    item.IPR = new IPR();

                // Unlike the parameterless overload, IprIndex is not assigned here, so an existing
                // IPR keeps its earlier IprIndex and a new one keeps the default.
                item.IPR.Value = temp.IPRSpaceValue;
                item.Visible = true;
            }
            
            // This overload also sets the flag, so a later RefreshIPRSpaceWithCurrentToothState on
            // its max path returns early and keeps these step-limited values.
            this.IPRSpaceManager.IsMaxValueOn = true;
        }
        #endregion
    }
}
