/*
 * Drives the gallery of denture viewports in the work area: it switches between Single, Dual,
 * Occlusal and Composite layouts, points each viewport's camera, and chooses which plan step each
 * viewport shows. RefreshViewMode is the entry point: it rewires mouse handlers, has the main
 * window's layout control place the viewports, sets default cameras, makes viewport 0 active and
 * refreshes the step shown in the other viewports. Two pairs of mutually exclusive flags choose
 * the step for viewport 1 (the Left flags) and viewport 0 (the Right flags), and each flag change
 * repaints its viewport at once. In Dual mode, dragging with the left button in viewport 0 or 1
 * copies that camera to the other, so the two views stay together.
 */
using devDept.Eyeshot;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.ViewModel;
using cyleLio.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace cyleLio.ViewModel
{
    #region 用于组合显示模式的义齿ViewModel

    /// <summary>
    /// 组合义齿ViewModel，兼容处理模的状态，三维处理状态，统一由该类来管理
    /// </summary>
    public class DentureCompositeEditorViewModel : DentureEditorViewModel
    {
        #region 字段、属性

        /// <summary>
        /// 组合编辑视图模型挂在工作区下，主窗口在建时已存在
        /// </summary>
        public DentureCompositeEditorViewModel(WorkAreaViewModel workAreaVM)
        {
            // Kept for IsEditable, which reads the work area's GalleryViewMode each time it is
            // queried.
            WorkAreaVM = workAreaVM;
            // The main window is looked up once here; RefreshViewMode later reaches its layout
            // control through this reference.
            mainWin = Helper.GetMainWindow();
        }

        // 矩阵视口布局的长与宽
        private double galleryViewWidth;
        private double galleryViewHeight;
        private MainWindow mainWin;
        private bool leftShowCompanyFinal;
        private bool leftShowInitialState;
        private bool rightShowDoctorFinal;
        private bool rightShowCompanyFinal;
        /// <summary>
        /// 画廊视图矩阵布局的宽
        /// </summary>
        public double GalleryViewWidth
        {
            get { return galleryViewWidth; }
            set
            {
                // The equality check keeps bindings from being notified when the layout reports
                // the same size again.
                if (galleryViewWidth != value)
                {
                    galleryViewWidth = value;
                    OnPropertyChanged("GalleryViewWidth");
                }
            }
        }

        /// <summary>
        /// 画廊视图矩阵布局的高
        /// </summary>
        public double GalleryViewHeight
        {
            get { return galleryViewHeight; }
            set
            {
                if (galleryViewHeight != value)
                {
                    galleryViewHeight = value;
                    OnPropertyChanged("GalleryViewHeight");
                }
            }
        }

        /// <summary>
        /// 定制方最终步骤的显示
        /// </summary>
        public bool LeftShowCompanyFinal
        {
            get { return leftShowCompanyFinal; }
            set
            {
                if (leftShowCompanyFinal != value)
                {

                    // The field is set before the refresh because RefreshLeftDentureColor reads
                    // this flag to choose between the last and the first step.
                    leftShowCompanyFinal = value;
                    RefreshLeftDentureColor();
                    OnPropertyChanged("LeftShowCompanyFinal");
                }
            }
        }

        /// <summary>
        /// 患者检出的状态，显示初始步骤
        /// </summary>
        public bool LeftShowInitialState
        {
            // Derived from LeftShowCompanyFinal rather than its own field, so the two left flags
            // are always opposites; the setter compares against this derived value.
            get { return !LeftShowCompanyFinal; }
            set
            {
                if (LeftShowInitialState != value)
                {
                    // Goes through LeftShowCompanyFinal's setter, which already repaints viewport
                    // 1 and raises its own name; this setter then repaints once more and raises
                    // LeftShowInitialState. Example: setting true while LeftShowCompanyFinal is
                    // true makes it false, so viewport 1 shows the first step.
                    LeftShowCompanyFinal = !value;
                    RefreshLeftDentureColor();
                    OnPropertyChanged("LeftShowInitialState");
                }
            }
        }

        /// <summary>
        /// 医生手工成品显示状态
        /// </summary>
        public bool RightShowDoctorFinal
        {
            get { return rightShowDoctorFinal; }
            set
            {
                if (rightShowDoctorFinal != value)
                {
                    // Set before the refresh since RefreshRightDentureColor branches on this flag.
                    rightShowDoctorFinal = value;
                    RefreshRightDentureColor();
                    OnPropertyChanged("RightShowDoctorFinal");
                }
            }
        }
        /// <summary>
        /// 定制方成品显示
        /// </summary>
        public bool RightShowCompanyFinal
        {
            // Always the opposite of RightShowDoctorFinal, so exactly one flag of the right pair
            // is true.
            get { return !RightShowDoctorFinal; }
            set
            {
                if (RightShowCompanyFinal != value)
                {
                    // Runs RightShowDoctorFinal's setter, which repaints viewport 0 and raises
                    // that name, before this setter repaints and raises its own.
                    RightShowDoctorFinal = !value;
                    RefreshRightDentureColor();
                    OnPropertyChanged("RightShowCompanyFinal");
                }
            }
        }

        /// <summary>
        /// 处理模式状态下，3D控件的状态控制，依据视图模式确定
        /// </summary>
        public override bool IsEditable
        {
            get
            {
                // True only when the mode is Single or Dual, viewport 0 is the active one and the
                // 3D controls are on; for example, Dual mode with index 1 active gives false.
                return IsEditableInViewMode(WorkAreaVM.GalleryViewMode) && ActiveViewportLayoutIndex == 0 && Is3DControlsOn;
            }
        }

        private int activeViewportLayoutIndex;
        /// <summary>
        /// Index of active viewport layout.
        /// </summary>
        public int ActiveViewportLayoutIndex
        {
            get { return activeViewportLayoutIndex; }
            set
            {
                if (activeViewportLayoutIndex != value)
                {
                    // ActiveViewportLayout has no field of its own and is read through this index,
                    // so its change is raised here as well.
                    activeViewportLayoutIndex = value;
                    OnPropertyChanged("ActiveViewportLayoutIndex");
                    OnPropertyChanged("ActiveViewportLayout");
                }
            }
        }

        /// <summary>
        /// Gets/Sets active viewport layout instance.
        /// </summary>
        public override DentureControl ActiveViewportLayout
        {
            // 获取当前的义齿控件
            get { return AllViewportLayouts == null ? null : AllViewportLayouts[ActiveViewportLayoutIndex]; }
            // The active layout can only be changed by setting ActiveViewportLayoutIndex;
            // assigning this property throws.
            set { throw new NotSupportedException(); }
        }
        #endregion

        /// <summary>
        /// 刷新左侧义齿的显示状态
        /// </summary>
        private void RefreshLeftDentureColor()
        {
            // Both left flags target viewport 1: company final shows the plan's last step, initial
            // state the first. On an empty step list, LastOrDefault and FirstOrDefault pass the
            // default value instead of throwing. RefreshViewMode checks Plan for null before
            // calling this.
            if (LeftShowCompanyFinal)
                RefreshSpecifiedStep(AllViewportLayouts[1], Plan.Steps.LastOrDefault());
            else if (LeftShowInitialState)
                RefreshSpecifiedStep(AllViewportLayouts[1], Plan.Steps.FirstOrDefault());
        }

        /// <summary>
        /// 刷新右侧义齿的显示状态
        /// </summary>
        private void RefreshRightDentureColor()
        {
            //医生手工成品
            if (RightShowDoctorFinal)
                RefreshDoctorFinalStepSpecifiedDenture(AllViewportLayouts[0]);
            //定制方成品，最终步骤进行显示
            else if (RightShowCompanyFinal)
                RefreshSpecifiedStep(AllViewportLayouts[0], Plan.Steps.LastOrDefault());
        }

        /// <summary>
        /// 刷新视图布局
        /// </summary>
        public void RefreshViewMode(GalleryViewMode viewMode)
        {
            // The active border is read before the layouts are placed again, and its margin is
            // reset to zero at the end.
            Border activeBorder = null;
            if (mainWin.wa.viewportLayouts != null)
                activeBorder = mainWin.wa.viewportLayouts.borderActive;
            // Handlers are rewired before the viewports are placed, so camera syncing between
            // viewports 0 and 1 is on only in Dual mode.
            SplitViewMode(viewMode);
            mainWin.wa.viewportLayouts.PlaceViewportLayouts(viewMode);
            // Viewport 0 always gets ViewAnter first; Composite later replaces it with ViewRight.
            ViewDefaultForSingle();
            // The other modes' viewports take their own cameras.
            if (viewMode == GalleryViewMode.Dual)
                ViewDefaultForDual();
            else if (viewMode == GalleryViewMode.Occlusal)
                ViewDefaultForOcclusal();
            else if (viewMode == GalleryViewMode.Composite)
                viewDefaultForComposite();
            // Index 0 is made active after every mode change, so in Single or Dual mode IsEditable
            // then depends only on Is3DControlsOn.
            ActiveViewportLayoutIndex = 0;
            // The mode's other viewports show the plan: Dual's left one the step its Left* flags
            // give, the others the current step.
            if (viewMode == GalleryViewMode.Dual && Plan != null)
                RefreshLeftDentureColor();
            RefreshSpecifiedStepOtherGalleryViews(Step);
            if (activeBorder != null)
                activeBorder.Margin = new Thickness(0);
            // With superimposition on, the superimposed display is redone for the newly placed
            // viewports.
            if (IsSuperimposedOn)
                RefreshSuperimposedSpecifiedGalleryViewMode();
            // GalleryViewMode is raised so that bindings re-read it along with IsEditable, whose
            // inputs have just changed.
            OnPropertyChanged("GalleryViewMode");
            OnPropertyChanged("IsEditable");
        }

        /// <summary>
        /// 视图回正
        /// </summary>
        public override void ViewDefaultView()
        {
            base.ViewDefaultView();
            // After the base reset, viewport 0 gets ViewAnter again, the same camera
            // RefreshViewMode starts from.
            ViewDefaultForSingle();
        }

        /// <summary>
        /// 单视图对视图的控制
        /// </summary>
        public void ViewDefaultForSingle()
        {
            ViewAnter(AllViewportLayouts[0]);
        }

        /// <summary>
        /// 双视图角度控制
        /// </summary>
        public void ViewDefaultForDual()
        {
            // Both Dual viewports start from the same camera, and the mouse sync then keeps them
            // together.
            ViewAnter(AllViewportLayouts[0]);
            ViewAnter(AllViewportLayouts[1]);
        }

        /// <summary>
        /// 咬合视图角度控制
        /// </summary>
        public void ViewDefaultForOcclusal()
        {
            // Occlusal uses viewports 3 and 4, so AllViewportLayouts must hold at least five
            // controls.
            ViewMaxil(AllViewportLayouts[3]);
            ViewMand(AllViewportLayouts[4]);
        }

        /// <summary>
        /// 组合视图角度控制
        /// </summary>
        public void viewDefaultForComposite()
        {
            // Composite uses all five viewports: 2, 1 and 0 get ViewLeft, ViewAnter and ViewRight,
            // and 3 and 4 take the occlusal cameras.
            ViewLeft(AllViewportLayouts[2]);
            ViewAnter(AllViewportLayouts[1]);
            ViewRight(AllViewportLayouts[0]);
            ViewDefaultForOcclusal();

        }

        /// <summary>
        /// 界面更新
        /// </summary>
        public void NotifycationUI()
        {
            // Raises both size changes without changing a value, so bindings re-read the current
            // width and height.
            OnPropertyChanged("GalleryViewWidth");
            OnPropertyChanged("GalleryViewHeight");
        }

        #region 事件相关

        void MakeCompositeCameraMove()
        {
            var span = new List<DentureControl>
            {
                AllViewportLayouts[0],
                AllViewportLayouts[1]
            };
            // Viewport 0 takes a clone of viewport 1's camera, so the two do not share one Camera
            // object; both are then redrawn.
            span[0].Camera = (Camera)span[1].Camera.Clone();
            span[0].Invalidate();
            span[1].Invalidate();
        }

        private void RemoveCameraMoveHandler(GalleryViewMode galleryViewMode)
        {
            var list = new List<DentureControl>
            {
                AllViewportLayouts[0],
                AllViewportLayouts[1]
            };
            foreach (var item in list)
            {
                // Removing first means repeated calls leave at most one subscription per control;
                // the handler is added back only for Dual.
                item.CameraMoveEnd -= OnCameraMoveEnd;
            }
            if (galleryViewMode == GalleryViewMode.Dual)
            {
                foreach (var item in list)
                {
                    item.CameraMoveEnd += OnCameraMoveEnd;
                }
            }
        }

        private void SplitViewMode(GalleryViewMode galleryViewMode)
        {
            foreach (var item in new List<DentureControl>
            {
                AllViewportLayouts[0],
                AllViewportLayouts[1]
            })
            {
                // Same remove-then-add pattern as RemoveCameraMoveHandler, here for MouseMove, so
                // switching modes never stacks handlers.
                item.MouseMove -= ControlMouseWheel;
            }
            if (galleryViewMode == GalleryViewMode.Dual)
            {
                foreach (var item in new List<DentureControl>
                {
                    AllViewportLayouts[0],
                    AllViewportLayouts[1]
                })
                {
                    item.MouseMove += ControlMouseWheel;
                }
            }
        }

        private void ControlMouseWheel(object sender, MouseEventArgs ee)
        {
            DentureControl dentureControl;
            // Only moves with the left button held are synced; any other mouse move returns at
            // once.
            if (ee.LeftButton == MouseButtonState.Pressed)
                dentureControl = (DentureControl)sender;
            else
                return;
            foreach (var item in new List<DentureControl> { AllViewportLayouts[0], AllViewportLayouts[1] })
            {
                if (item == dentureControl)
                    continue;
                // Each other viewport gets its own clone of the dragged viewport's camera and is
                // redrawn; with only 0 and 1 listed, this copies 0 to 1 or 1 to 0.
                item.Camera = (Camera)dentureControl.Camera.Clone();
                item.Invalidate();
            }
        }

        /// <summary>
        /// 通过视图模式判断3D控件是否可用
        /// </summary>
        private bool IsEditableInViewMode(GalleryViewMode viewMode)
        {
            switch (viewMode)
            {
                case GalleryViewMode.Single:
                case GalleryViewMode.Dual:
                    return true;
                case GalleryViewMode.Occlusal:
                case GalleryViewMode.Composite:
                    return false;
                // Unlisted modes fall to the default and count as not editable.
                default:
                    return false;
            }
        }

        private void OnCameraMoveEnd(object sender, devDept.Eyeshot.ViewportLayout.CameraMoveEventArgs e)
        {
            // Same copy as ControlMouseWheel, but run once when a camera move ends; the sender
            // must be a DentureControl, or the cast throws.
            DentureControl dentureControl = (DentureControl)sender;
            var galleryViewControlList = new List<DentureControl>
            {
                AllViewportLayouts[0],
                AllViewportLayouts[1]
            };
            foreach (var item in galleryViewControlList)
            {
                if (item == dentureControl)
                    continue;
                item.Camera = (Camera)dentureControl.Camera.Clone();
                item.Invalidate();
            }
        }
        #endregion
    }
    #endregion
}
