/*
 * Partial view model that adds 3D editing state to the denture viewer, covering edit mode, the
 * editing category, tooth selection and manipulation mode, plus lists for attachments, arch
 * measurements and per-tooth transformations. Turning Is3DControlsOn on pauses playback, picks a
 * default category and calls BeginEditTooth. Turning it off ends manipulation and editing, buries
 * the manipulator and clears undo history. The selection is stored only as a tooth id, and each
 * read looks the tooth up again in ActiveViewportLayout. Several setters raise change notices for
 * computed flags that depend on them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using devDept.Eyeshot;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Helpers;
using cyleLio.Manipulation;
using cyleLio.View.DialogViews;
using cyleLio.Windows.Controls;
using cymeTo.BoltonIndex;
using ManipulatorBase = cyleLio.Manipulation.ManipulatorBase;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {

		/// <summary>
		/// Static, so every instance of this view model shares one list.
		/// </summary>
		public static List<ToothTreatInfo> TreatInfos { get; set; }

        #region Fields         
        private bool _is3DControlsOn;
        private bool _isOnlyUpper;
        private bool _isOnlyLower;
        private EditingCategory _editingCategory;
        private string _selectedToothId;
        private cyleLio.Common.ToothManipulatorType _toothManipulatingMode;
        /// <summary>
        /// Created by the ActiveViewportLayout setter, so it stays null until a non-null layout is
        /// assigned.
        /// </summary>
        private IToothMovementDifficultyCalculator _toothMovementDifficultyCalculator;
        private bool _hideToothMovementDifficulties;
        private ObservableCollection<ToothMovementDifficultyInfo> _movementDifficultyInformation;
        private readonly List<DentalTreatmentStep> _dentalTreatmentSteps;
        private int _itero;

        /// <summary>
        /// Read and written through ToothTransDic, whose getter creates the dictionary on first
        /// use.
        /// </summary>
        private Dictionary<string, List<Transformation>> _toothTransDic;

        //鼠标是否移动在某颗牙齿上
        private bool _isToothUnderMouse;

        private string _toothidUndermouse;

        /// <summary>
        /// Not read-only, unlike most flags here, and starts explicitly false.
        /// </summary>
        bool _isToothTransform = false;
        private bool _isArchTransform;
        private bool _isAttachmentTransform;

        public List<cyleLio.Model.ToothBlockReference> toothBlockReferenceList;

        /// <summary>
        /// 附件模型路径。 相对路径是："files\\AttachmentModel"
        /// </summary>
        public static string ATTA_MODEL_PATH = AppDomain.CurrentDomain.BaseDirectory + "files\\AttachmentModel";

        public List<string> AddAttachmentList = new List<string>();

        /// <summary>
        /// 删除的附件
        /// </summary>
        public List<cyleLio.Core.Model.Attachment> DelAttachmentList = new List<Core.Model.Attachment>();

        public List<AOOData> UpperArchData;
        public List<AOOData> LowerArchData;
        public ArchWidthView archWidthView;

        public List<AOOData> OverjetData;
        public List<AOOData> OverbiteData;
        public OverjetAndOverbiteView overjetAndOverbiteView;

        public BoltonIndexView boltonIndexView;

        public bool LastRootOn = true;

        /// <summary>
        /// Static, so it is shared across instances just like TreatInfos.
        /// </summary>
        private static List<ToothTreatInfo> _virtualAssemblyTreatInfos;

        public ManipulatorBase manipulate;

        private cyleLio.Core.Model.ToothBase _lastTooth;
        private cyleLio.Core.Model.ToothBase _currentTooth;
        private DateTime _lastOperationTime;

        private TransObj _transObj = new TransObj();

        public float[] _gingivaUpperVerticesBufferTemp;
        public float[] _gingivaLowerVerticesBufferTemp;

        public List<string> LockedToothList = new List<string>();

        public int UpperArchWidth;
        public int UpperArchHeight;
        public int LowerArchWidth;
        public int LowerArchHeight;

        private List<AttachmentManipulatorBase> _attachmentManipulators;
        private AttachmentObj _attachmentObj;
        private object _lockObject;
        #endregion

        #region Properties
        /// <summary>
        /// Overridden so that each new layout also gets its own movement difficulty calculator.
        /// </summary>
        public override DentureControl ActiveViewportLayout
        {
            get => base.ActiveViewportLayout; set
            {
                base.ActiveViewportLayout = value;
                if (value != null)
                {
                    // The lambda captures this specific layout, so the calculator keeps using it
                    // even if the property is read differently later. Assigning null leaves the
                    // previous calculator in place.
                    _toothMovementDifficultyCalculator = new ConfigurableToothMovementDifficultyCalculator(() => value);
                }
            }
        }
        /// <summary>
        /// 3D编辑正在进行
        /// </summary>
        public bool Is3DControlsOn
        {
            get { return this._is3DControlsOn; }
            set
            {
                // Returning early here stops a repeated assignment from running the whole enter or
                // exit sequence again, which would clear the undo history or restart editing a
                // second time.
                if (_is3DControlsOn == value)
                    return;

                _is3DControlsOn = value;
                // Hover tracking follows edit mode, so turning editing off also clears the
                // under-mouse flag.
                this.IsToothUnderMouse = value;

                // The IsEditing flags and IsEditable are computed from Is3DControlsOn, so bindings
                // only refresh if they are notified here as well.
                OnPropertyChanged("Is3DControlsOn");
                OnPropertyChanged("IsEditingTooth");
                OnPropertyChanged("IsEditingArch");
                OnPropertyChanged("IsEditingAttachAndCuts");
                OnPropertyChanged("IsEditingIPR");
                OnPropertyChanged("IsEditable");

                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.Toolbar3D_Animation(value);
                Toggle3DControls(_is3DControlsOn);

                if (_is3DControlsOn)
                {
                    // Playback is paused before editing begins, so the animation does not move
                    // teeth while they are being edited.
                    if (WorkAreaVM.MainWindowVM.PlayBarVM.IsPlaying)
                    {
                        WorkAreaVM.MainWindowVM.PlayBarVM.PlayOrPause();
                    }
                }

                if (_is3DControlsOn)
                {
                    // If no category is chosen yet, Tooth is used, which makes IsEditingTooth true
                    // right away.
                    if (this.EditingCategory == EditingCategory.None)
                    {
                        this.EditingCategory = EditingCategory.Tooth;
                    }

                    BeginEditTooth();
                    // Cleared after BeginEditTooth, so setup work done while entering edit mode
                    // does not count as a user change.
                    IsModify = false;
                }
                else
                {
                    // The exit order is manipulation first, then editing, then hiding the
                    // manipulator. The undo history is cleared last, so edits from this session
                    // cannot be undone once edit mode has ended.
                    EndManipulatingTooth();
                    EndEditTooth();
                    BuryManipulator();
                    WorkAreaVM.MainWindowVM.PlayBarVM.SetDoctorStageBackground();
                    cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ClearArchAndArchControlPoint();

                    cymeTo.UndoRedoManager.UndoRedoManager.Instance().Clear();
                }
            }
        }

        public bool IsOnlyUpper
        {
            get { return this._isOnlyUpper; }
            set
            {              
                if (this._isOnlyUpper == value)
                    return;

                this._isOnlyUpper = value;

                // Only one of the two flags can be true. Setting IsOnlyUpper to true sets
                // IsOnlyLower to false, and that setter does not call back here because its value
                // is false.
                if (value)
                {
                    this.IsOnlyLower = false;
                }

                OnPropertyChanged("IsOnlyUpper");
            }
        }

        public bool IsOnlyLower
        {
            get { return this._isOnlyLower; }
            set
            {
                if (this._isOnlyLower == value)
                    return;

                this._isOnlyLower = value;
                // Same rule as IsOnlyUpper, the other way round.
                if (value)
                {
                    this.IsOnlyUpper = false;
                }

                OnPropertyChanged("IsOnlyLower");
            }
        }

        public virtual bool IsEditable => this.Is3DControlsOn;
        /// <summary>
        /// True for any category other than None and ToothStop, so it stays true while editing
        /// Arch, AttachAndCuts or IPR too.
        /// </summary>
        public bool IsEditingTooth => this.Is3DControlsOn && this.EditingCategory != EditingCategory.ToothStop && this.EditingCategory != EditingCategory.None;
        public bool IsEditingArch => this.Is3DControlsOn && this.EditingCategory == EditingCategory.Arch && this.EditingCategory != EditingCategory.None;
        public bool IsEditingAttachAndCuts => this.Is3DControlsOn && this.EditingCategory == EditingCategory.AttachAndCuts && this.EditingCategory != EditingCategory.None;
        public bool IsEditingIPR => this.Is3DControlsOn && this.EditingCategory == EditingCategory.IPR && this.EditingCategory != EditingCategory.None;

        public bool IsToothUnderMouse
        {
            get { return this._isToothUnderMouse; }
            set
            {
                if (this._isToothUnderMouse != value)
                {
                    this._isToothUnderMouse = value;

                    OnPropertyChanged("IsToothUnderMouse");
                }

            }
        }
        public string ToothIdUnderMouse
        {
            get { return this._toothidUndermouse; }
            set
            {
                if (this._toothidUndermouse != value)
                {
                    this._toothidUndermouse = value;

                    OnPropertyChanged("ToothIdUnderMouse");
                }
            }
        }

        /// <summary>
        /// 3d编辑类别
        /// </summary>
        public EditingCategory EditingCategory
        {
            get { return this._editingCategory; }
            set
            {
                // OnEditingCategoryChanged runs before the field is updated, so during that call
                // _editingCategory still holds the old category and the new one arrives as the
                // argument.
                if (this._editingCategory != value)
                {
                    OnEditingCategoryChanged(value);

                    this._editingCategory = value;      
                    OnPropertyChanged("EditingCategory");

                    OnPropertyChanged("IsEditingTooth");
                    OnPropertyChanged("IsEditingArch");
                    OnPropertyChanged("IsEditingAttachAndCuts");
                    OnPropertyChanged("IsEditingIPR");
                }
            }
        }

		/// <summary>
		/// Searches the top-level entities for a tooth whose Id equals the stored id, unlike
		/// SelectedTooth, which searches the block table.
		/// </summary>
		public cyleLio.Core.Model.ToothBase SelectedToothRef
        { 
            get 
            {
                if (_selectedToothId == null)
                    return null;

                // SingleOrDefault returns null when there is no match and throws if two entities
                // share the id.
                return (cyleLio.Core.Model.ToothBase)this.ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is ToothBase t && t.Id == this._selectedToothId);
            }
        }

        /// <summary>
        /// 获取当前选中的牙块
        /// </summary>
        public ToothBase SelectedTooth
        {
            get 
            {
                if (_selectedToothId == null)
                    return null;

                // Blocks is keyed by tooth id. When no block has that id, the getter returns null
                // even though an id is still stored.
                if (this.ActiveViewportLayout.Blocks.ContainsKey(this._selectedToothId))
                {
                    var blockRef = this.ActiveViewportLayout.Blocks[this._selectedToothId];
                    // The tooth is taken to be the first entity in its block.
                    ToothBase t = (ToothBase)blockRef.Entities[0];

                    //取该牙齿在最后步骤的移动值，用于显示数字
                    int toothBlockRefIndexfortreatinfo = GetToothBlockReferenceIndexOfToothArray(t.Id);
                    // Uses the last plan step, so the values shown are the cumulative movement at
                    // the end of the plan. Last throws if the plan has no steps.
                    var treats = Plan.Steps.Last().TreatInfos;

                    t.IntrusionExtrusion = treats[toothBlockRefIndexfortreatinfo].TranslationExtrusionDelta;
                    t.TranslationBuccalLingual = treats[toothBlockRefIndexfortreatinfo].TranslationBuccalDelta;
                    t.TranslationMesialDistal = treats[toothBlockRefIndexfortreatinfo].TranslationMesialDelta;
                    t.RotationMesialDistal = treats[toothBlockRefIndexfortreatinfo].RotationTraverseAngle;
                    t.AngulationMesialDistal = treats[toothBlockRefIndexfortreatinfo].RotationCrownAxisAngle;
                    t.OverturnRootTorqueAngle = treats[toothBlockRefIndexfortreatinfo].OverturnRootTorqueAngle;
                    // The crown tip angle is the root torque angle negated, so a torque of 5 is
                    // shown as a crown tip of -5.
                    t.OverturnCrownTipAngle = treats[toothBlockRefIndexfortreatinfo].OverturnRootTorqueAngle * -1;

                    return t;
                }

                return null;

            }
            set
            {                             
                // Assigning null gives a null id, which clears the selection.
                string selectId = value?.Id;

                if (this._selectedToothId != selectId)
                {
                    this._selectedToothId = selectId;
                    OnPropertyChanged("SelectedTooth");
                }

                // This runs even when the id has not changed, so selecting the same tooth again
                // still refreshes whatever depends on the selection.
                _selectedToothChange();

                if (WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStepOn)
                {
                    // Reading back through the getter copies the last-step values onto the tooth.
                    // -1 is passed to the table when nothing is selected.
                    cyleLio.Core.Model.ToothBase selectTooth = WorkAreaVM.DentureEditorVM.SelectedTooth;

                    //更新选中牙齿数据状态
                    this.toothDataTable.SelectedDataGridCells((selectTooth == null) ? -1 : Convert.ToInt32(selectTooth.Num));
                }
             
            }
        }


        public cyleLio.Model.ToothBlockReference SelectedToothBlockReference
        {
            get
            {
                if (_selectedToothId == null)
                    return null;

                // Same lookup as SelectedToothRef, but it matches ToothBlockReference entities by
                // their ID property.
                return (cyleLio.Model.ToothBlockReference)this.ActiveViewportLayout.Entities.SingleOrDefault(ent => ent is cyleLio.Model.ToothBlockReference t && t.ID == this._selectedToothId);
            }
        }

        /// <summary>
        /// 牙齿操作方式
        /// </summary>
        public cyleLio.Common.ToothManipulatorType ToothManipulatingMode
        {
            get
            {
                return this._toothManipulatingMode;
            }
            set
            {
                if (this._toothManipulatingMode == value)
                    return;

                this._toothManipulatingMode = value;

                OnPropertyChanged("ToothManipulatingMode");
                // Switching mode refreshes selection-dependent state just as changing the
                // selection does.
                _selectedToothChange();
                if (WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStepOn)
                {
                    this.RefreshSelectedCell();
                }
            }
        }

        /// <summary>
        /// 是否隐藏牙齿移动难度
        /// </summary>
        public bool HideToothMovementDifficulties
        {
            get { return this._hideToothMovementDifficulties; }
            set
            {
                if (this._hideToothMovementDifficulties == value)
                    return;

                this._hideToothMovementDifficulties = value;
                OnPropertyChanged("HideToothMovementDifficulties");

                // Difficulties are recalculated against DoctorFinalStep whenever visibility
                // changes.
                CalculatorFaceTooth(DoctorFinalStep);
            }
        }

        /// <summary>
        /// 牙齿的偏移和旋转信息
        /// </summary>
        public Dictionary<string, List<Transformation>> ToothTransDic
        {
            get
            {
                // Created lazily, so the getter never returns null. Setting null and then reading
                // gives a new empty dictionary.
                if (_toothTransDic == null)
                    _toothTransDic = new Dictionary<string, List<Transformation>>();

                return this._toothTransDic;
            }
            set
            {
                // Notifies only when a different dictionary instance is assigned. Changes inside
                // the existing dictionary raise no notice.
                if (this._toothTransDic != value)
                {
                    this._toothTransDic = value;
                    
                    this.OnPropertyChanged("ToothTransDic");
                }

            }
        }
        #endregion
    }
}
