/*
 * Declares backing fields and shared state for the viewer view model, plus four fields of the
 * editor view model. Most entries back a property that the inline comment names. The rest hold
 * loading, zoom, IPR and gingiva state. Several collections start non-null, so readers can use
 * them before any load has run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using devDept.Eyeshot.Entities;
using cyleLio.Common;
using cyleLio.Core.Model;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 其余各部分按原名读写、却没有声明的字段（类型按其用法）
    /// </summary>
    public partial class DentureViewerViewModel
    {
        // 属性的后备字段
        private int stepIndex;                  // StepIndex
        /// <summary>
        /// RevertLastStep clamps this value into the plan's step range. For example, 7 with five
        /// steps gives step 4, and -1 gives step 0.
        /// </summary>
        private int previousStepIndex;                  // StepIndex 改变前的步骤
        private int superStepIndex;                  // SuperStepIndex
        private int superAlpha;                  // SuperAlpha
        private double zoomFactor;               // ZoomFactor
        private Thickness controlMargin;            // ControlMargin
        private List<ToothBaseBlockReference> curveToothList;   // CurveToothList

        private bool gridOn;                 // IsGridOn
        private bool attachmentOn;                 // IsAttachmentOn
        private bool cuttingOn;                 // IsCuttingOn
        private bool iprOn;                 // IsIPROn
        private bool overOn;                 // IsOverOn
        private bool numberOn;                 // IsNumberOn
        private bool ponticOn;                 // IsPonticOn
        private bool teenOn;                 // IsTeenOn
        private bool archWidthOn;                 // IsArchWidthOn
        private bool overjetAndOverbiteOn;                 // IsOverjetAndOverbiteOn
        private bool superimposedOn;                 // IsSuperimposedOn
        private bool occlusalContactsOn;                 // IsOcclusalContactsOn
        private bool toothRootOn;                 // IsToothRootOn
        private bool photosOn;                 // IsPhotosOn
        private bool approveOn;                 // IsApproveOn
        private bool commentsOn;                 // IsCommentsOn
        private bool summaryOn;                 // IsSummaryOn
        private bool stagingOn;                 // IsStagingOn
        private bool diagnosticsOn;                 // IsDiagnosticsOn
        private bool insertModelOn;                 // IsInsertModelOn
        private bool isBoltonIndex;                 // IsBoltonIndex

        /// <summary>
        /// Every panel visibility starts as Collapsed, so a panel stays hidden until its property
        /// is set.
        /// </summary>
        private Visibility approveVisible = Visibility.Collapsed;   // ApproveVisible
        private Visibility photosVisible = Visibility.Collapsed;   // PhotosVisible
        private Visibility commentsVisible = Visibility.Collapsed;   // CommentsVisible
        private Visibility summaryVisible = Visibility.Collapsed;   // SummaryVisible
        private Visibility stagingVisible = Visibility.Collapsed;   // StagingVisible
        private Visibility insertMeasureVisible = Visibility.Collapsed;   // InsertMeasureVisible
        private Visibility insertClinicalVisible = Visibility.Collapsed;   // InsertClinicalVisible
        private Visibility diagnosisOrMeasureVisible = Visibility.Collapsed;   // DiagnonsisOrMeasureVisiable
        private Visibility toothEditingTipVisibility = Visibility.Collapsed;   // ToothEditingTipVisibility
        private Visibility editBarVisible = Visibility.Collapsed;   // EditBarVisiable

        // 其余状态
        private bool applyDefaultView;                 // 载入后回到默认视图
        private DateTime lastWheelZoomTime;             // 上次滚轮缩放的时间
        /// <summary>
        /// NaN, not 0, is the starting value, so it cannot be mistaken for a real saved zoom
        /// factor.
        /// </summary>
        private double savedCameraZoomFactor = double.NaN;  // 记下的相机缩放
        private Curve upperToothZAxisOffsetCurve;                // 上颌牙的 Z 轴偏移曲线
        private Curve lowerToothZAxisOffsetCurve;                // 下颌牙的 Z 轴偏移曲线
        private List<string> lockedToothNumbers;         // 锁定的牙号
        /// <summary>
        /// Starts empty rather than null, so lookups and additions need no null check.
        /// </summary>
        private Dictionary<int, double> trueIPRByToothNumber = new Dictionary<int, double>();   // 牙号 → 实际 IPR 值
        /// <summary>
        /// ShowPatientStructure replaces this list with `result[1] as List&lt;ToothBase&gt;`. That
        /// value is null when the slot holds any other type, so the empty starting list does not
        /// guarantee non-null later.
        /// </summary>
        private List<ToothBase> gingivaBaseTeeth = new List<ToothBase>();      // 生成牙龈所用的基础牙
        /// <summary>
        /// 每隔几步保留一份牙龈（作除数，不为 0）
        /// </summary>
        private int gingivaStepInterval = 1;
        /// <summary>
        /// Both per-step gingiva maps are cleared by BeforeToothListReload. This keeps the gum of a
        /// previous case from being picked up for the same step number.
        /// </summary>
        private Dictionary<int, Entity> upperGingivaByStep = new Dictionary<int, Entity>();   // 步骤 → 上颌牙龈
        private Dictionary<int, Entity> lowerGingivaByStep = new Dictionary<int, Entity>();   // 步骤 → 下颌牙龈
    }

    public partial class DentureEditorViewModel
    {
        /// <summary>
        /// This field is readonly, so every lock on it uses the same monitor object for the
        /// lifetime of the view model.
        /// </summary>
        private readonly object attachmentModelLock = new object();   // 附件模型读取锁
        private AttachmentObj attachmentUndoRecord;        // 附件坐标系/移动撤销前的状态
        private string soughtIdOrBlockName;               // 查找中的牙 Id / 块名
        private ToothBase hoveredTooth;            // 鼠标悬停中的牙
    }
}
