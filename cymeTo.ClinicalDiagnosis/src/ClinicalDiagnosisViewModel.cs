/*
 * Drives a clinical-diagnosis screen as one shared view model: it loads per-step clinical records
 * from a web endpoint, keeps the record for the current step in ClinicalDatas, and posts that
 * record back on save. Setting ClinicalType first undoes every earlier visual change (extra
 * layers, tooth materials, moved arches, the click handler) and then applies the change for the
 * new type, such as recoloring teeth, drawing reference meshes, laying the arches out, or
 * computing values written into ClinicalDatas. InitializeViewModel must run before any type change
 * or Reset, because those steps use the viewport and material names it stores. Reset with a
 * patient id fills ClinicalDatasSet and remembers the endpoint that SaveClinicalDataWithStep posts
 * to. Throughout, teeth are split into upper and lower by Num: 16 or below is upper, above 16 is
 * lower.
 */
using cyleLio.Core;
using cyleLio.Core.Model;
using ResponseResult = cymeTo.Core.Model.Result;
using cymeTo.ClinicalDiagnosis.Model;
using cymeTo.DynamicGingival.Model;
using cymeTo.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;


namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// Derives from ModelBase for OnPropertyChanged. Because the constructor is private, the only
    /// instance comes from Instance, so the selected step, loaded records and scene changes are
    /// shared by every caller.
    /// </summary>
    public class ClinicalDiagnosisViewModel : ModelBase
    {
        /// <summary>
        /// Current diagnosis type. It changes only through ClinicalType, whose setter undoes the
        /// previous scene changes and applies the new ones.
        /// </summary>
        private ClinicalTypes clinicalType;
        private ViewportLayout viewportLayout;
        /// <summary>
        /// Summed per jaw by ResolveToothSpaces. It must hold a collection before the ToothSpace
        /// type is chosen, because that method enumerates it directly.
        /// </summary>
        private ObservableCollection<IPRSiteInfo> iprSiteInfos;
        /// <summary>
        /// Backing list for every step's record. The getter creates it lazily, and Reset with a
        /// patient id replaces it with the downloaded list.
        /// </summary>
        private List<ClinicalDatas> clinicalDatasSet;
        /// <summary>
        /// Record for the current step. The drawing, Bolton and click code read and write its
        /// fields directly, so it must be non-null before a type other than None is chosen or a
        /// tooth is clicked.
        /// </summary>
        private ClinicalDatas clinicalDatas;
        private ClinicalItems currentItem;
        private bool _isInitialized;   //是否已经初始化
        /// <summary>
        /// Decides where materials go. Design recolors the tooth block reference itself; Check
        /// recolors its referenced entity or one of its surfaces. With any other value the material
        /// helpers change nothing.
        /// </summary>
        public ProjectType CurrentProjectType;
        /// <summary>
        /// Shared by the molar marker cylinders and the overbite lines. DrawingIncisorCoverLines
        /// also places its connecting bar 0.9 of this length back from P2.
        /// </summary>
        private double _lineLength = 10;   //绘制的线的长度
        /// <summary>
        /// A fresh GUID string serves as the material key, so it cannot clash with fixed names such
        /// as WRONG_LIPS. The material itself is registered by GenerateToothMaterial.
        /// </summary>
        private string _specifiedToothMaterial = Guid.NewGuid().ToString(); //用来当作选中为重点关注的牙齿
        /// <summary>
        /// Set once by InitializeViewModel. The click handler treats a tooth as recolorable only
        /// while its material equals one of these two names.
        /// </summary>
        private string _normalToothMaterialUpper = string.Empty;  //正常牙齿的材质
        private string _normalToothMaterialLower = string.Empty;  //正常牙齿的材质

        /// <summary>
        /// Item1 is the step id and Item2 the step number; both are used to pick the matching
        /// record.
        /// </summary>
        private Tuple<string, int> currentStepInfo;
        private int patientId;     //Reset 记下的病人与服务器地址，保存时用
        private string baseUri;

        public Tuple<string, int> CurrentStepInfo
        {
            get
            {
                return currentStepInfo;
            }
            set
            {
                // The setter always reselects ClinicalDatas and notifies, even when the same tuple
                // is assigned again.
                currentStepInfo = value;
                OnCurrentStepInfoChanged(value);
                OnPropertyChanged("CurrentStepInfo");
            }
        }

        /// <summary>
        /// Picks the record for a step without ever leaving ClinicalDatas unmatched. A null tuple
        /// or an empty id is ignored and the current record stays in place.
        /// </summary>
        private void OnCurrentStepInfoChanged(Tuple<string, int> tuple)
        {
            if (tuple == null || string.IsNullOrEmpty(tuple.Item1))
            {
                return;
            }
            string stepId = tuple.Item1;
            int stepNum = tuple.Item2;

            //根据步骤重新确定临床数据
            ClinicalDatas ds = ClinicalDatasSet.SingleOrDefault(item => item.step_id == stepId);
            // The step_id lookup runs first, then step_num is tried. SingleOrDefault throws
            // InvalidOperationException if two records share the same id, or the same number, in
            // the list.
            if (ds == null)
            {
                ds = ClinicalDatasSet.SingleOrDefault(item => item.step_num == stepNum);
                if (ds == null)
                {
                    // Neither key matched, so a new record is created and appended. Example: the
                    // list holds only step_num 1, and step ("s2", 2) is chosen; a record with both
                    // keys is added, and SaveClinicalDataWithStep later finds it.
                    ds = new ClinicalDatas
                    {
                        step_id = stepId,
                        step_num = stepNum
                    };
                    ClinicalDatasSet.Add(ds);
                }
            }
            // Assigning through the property raises PropertyChanged only when a different object
            // is chosen.
            ClinicalDatas = ds;
        }


        /// <summary>
        /// 当存储临床数据的时候。需要知道步骤信息
        /// </summary>
        public void SaveClinicalDataWithStep()
        {
            // Saving needs the current record to be present in ClinicalDatasSet. The lookup below
            // finds it again by its step keys rather than using the ClinicalDatas object directly.
            string stepId = ClinicalDatas.step_id;
            int stepNum = ClinicalDatas.step_num;
            // Matches by id OR number. If one record matches the id and another matches the
            // number, SingleOrDefault throws. If none matches, the method throws, so nothing is
            // posted.
            ClinicalDatas ds = ClinicalDatasSet.SingleOrDefault(item => item.step_id == stepId || item.step_num == stepNum);
            if (ds == null)
            {
                throw new Exception("The element not found in collection");
            }
            // Posted as the summary table's upload posts it (ClinicalSummaryTable.UploadDatas_Executed).
            string query = string.Format("data={0}&patientId={1}", WebUtility.UrlEncode(JsonConvert.SerializeObject(new ClinicalDatas[] { ds })), patientId);
            // The query holds the URL-encoded JSON array with one record, plus the patientId
            // remembered by Reset. It is both appended to baseUri and sent as the request body, so
            // baseUri must be an absolute address without a query for the Uri to parse as
            // intended.
            WebClient client = new WebClient();
            client.Headers.Add("Accept-Type", "application/json");
            // UploadString posts and returns the response text, which is parsed into the shared
            // result shape. A non-zero code becomes an exception carrying the server message;
            // network errors propagate as WebException.
            ResponseResult result = JsonConvert.DeserializeObject<ResponseResult>(client.UploadString(new Uri(string.Format("{0}?{1}", baseUri, query)), query));
            if (result.code != 0)
            {
                throw new Exception(result.msg);
            }
        }

        public ClinicalTypes ClinicalType
        {
            get { return clinicalType; }
            set
            {
                // Only a real change triggers redrawing, so assigning the current type again
                // leaves the scene untouched.
                if (clinicalType != value)
                {
                    this.clinicalType = value;
                    // The scene work runs before the notification, so bound views see the finished
                    // scene.
                    OnClinicalTypeChanged(value);
                    OnPropertyChanged("ClinicalType");
                }
            }
        }

        public ViewportLayout ViewportLayout
        {
            get { return viewportLayout; }
            set
            {
                if (viewportLayout != value)
                {
                    this.viewportLayout = value;
                    OnPropertyChanged("ViewportLayout");
                }
            }
        }

        public ObservableCollection<IPRSiteInfo> IPRSiteInfos
        {
            get { return iprSiteInfos; }
            set
            {
                if (iprSiteInfos != value)
                {
                    iprSiteInfos = value;
                    OnPropertyChanged("IPRSiteInfos");
                }
            }
        }

        public List<ClinicalDatas> ClinicalDatasSet
        {
            get
            {
                // Lazy creation means lookups in this class never meet a null list.
                if (clinicalDatasSet == null)
                {
                    clinicalDatasSet = new List<ClinicalDatas>();
                }
                return clinicalDatasSet;
            }
            set
            {
                // The setter always notifies and accepts null; the next read then creates a fresh
                // empty list.
                this.clinicalDatasSet = value;
                OnPropertyChanged("ClinicalDatasSet");
            }
        }

        public ClinicalDatas ClinicalDatas
        {
            get { return clinicalDatas; }
            set
            {
                if (clinicalDatas != value)
                {
                    this.clinicalDatas = value;
                    OnPropertyChanged("ClinicalDatas");
                }
            }
        }

        public ClinicalItems CurrentItem
        {
            get { return currentItem; }
            set
            {
                if (currentItem != value)
                {
                    this.currentItem = value;
                    OnPropertyChanged("CurrentItem");
                }
            }
        }

        /// <summary>
        /// Starts at -1 so that the first assignment of 0 counts as a change.
        /// </summary>
        private int selectedItemIndex = -1;
        /// <summary>
        /// 选择的临床治疗计划的项目索引
        /// </summary>
        public int SelectedItemIndex
        {
            get { return selectedItemIndex; }
            set
            {
                if (selectedItemIndex != value)
                {
                    selectedItemIndex = value;

                    // Only the molar-relationship type moves the camera: index 2 gives the top
                    // view and index 3 the left view. Other indexes keep the camera but still
                    // repaint.
                    if (clinicalType == ClinicalTypes.Intraoral_MolarRelationShip)
                    {
                        if (SelectedItemIndex == 2)
                        {
                            viewportLayout.SetView(viewType.Top, true, true);
                        }
                        if (SelectedItemIndex == 3)   // 右
                        {
                            viewportLayout.SetView(viewType.Left, true, true);
                        }
                    }

                    // Needs the viewport set by InitializeViewModel; before that the repaint call
                    // fails with NullReferenceException.
                    viewportLayout.Invalidate();
                    OnPropertyChanged("SelectedItemIndex");
                }
            }
        }

        private DentalShowingMode dentalShowingMode = DentalShowingMode.DentalShowingBoth;

        public DentalShowingMode DentalShowingMode
        {
            get { return dentalShowingMode; }
            set
            {
                // Raises DentalShowingModeChanged with the old and new values instead of
                // PropertyChanged, and only when the value actually changes.
                if (dentalShowingMode != value)
                {
                    var oldMode = dentalShowingMode;
                    dentalShowingMode = value;
                    OnDentalShowingModeChanged(oldMode, value);
                }
            }
        }
        public delegate void DentalShowingModeChangedEventHandler(object sender, DentalShowingModeChangedEventArgs args);
        public event DentalShowingModeChangedEventHandler DentalShowingModeChanged;
        /// <summary>
        /// Handlers run synchronously inside the DentalShowingMode setter, after the new value is
        /// stored.
        /// </summary>
        private void OnDentalShowingModeChanged(DentalShowingMode oldMode, DentalShowingMode newMode)
        {
            if (DentalShowingModeChanged != null)
            {
                DentalShowingModeChanged(this, new DentalShowingModeChangedEventArgs(oldMode, newMode));
            }
        }

        /// <summary>
        /// Carries the previous and the new mode together, so a handler sees both sides of the
        /// switch.
        /// </summary>
        public class DentalShowingModeChangedEventArgs : EventArgs
        {
            public DentalShowingMode OldMode { get; set; }
            public DentalShowingMode NewMode { get; set; }
            public DentalShowingModeChangedEventArgs(DentalShowingMode oldMode, DentalShowingMode newMode)
            {
                this.OldMode = oldMode;
                this.NewMode = newMode;
            }
        }

        #region 静态
        private static ClinicalDiagnosisViewModel clinicalDiagnosisVM;

        /// <summary>
        /// Created on first read and reused afterwards, so all callers share one set of fields and
        /// one subscription to culture changes.
        /// </summary>
        public static ClinicalDiagnosisViewModel Instance
        {
            get
            {
                if (clinicalDiagnosisVM == null)
                {
                    clinicalDiagnosisVM = new ClinicalDiagnosisViewModel();
                }
                return clinicalDiagnosisVM;
            }
        }

        #endregion End
        /// <summary>
        /// Re-raising PropertyChanged for ClinicalType makes bindings re-read a localized title. It
        /// does not run the setter, so the scene is not redrawn. The subscription lasts for the
        /// instance's lifetime.
        /// </summary>
        private ClinicalDiagnosisViewModel()
        {
            //随着语言改变要刷新标题
            LocalizableResourceCulture.CultureChanged += (
                (args, e) => OnPropertyChanged("ClinicalType"));
        }

        /// <summary>
        /// Only the first call has any effect; later calls with another viewport or other material
        /// names are ignored.
        /// </summary>
        public void InitializeViewModel(ViewportLayout viewportLayout, string toothMaterialNameUpper, string toothMaterialNameLower)
        {
            if (_isInitialized)
            {
                return;
            }
            // The viewport must be stored before GenerateToothMaterial, which adds its material
            // through the ViewportLayout property.
            this.ViewportLayout = viewportLayout;
            GenerateToothMaterial();
            // These names are what SetNormalMaterialForDental restores and what the click handler
            // compares against.
            _normalToothMaterialUpper = toothMaterialNameUpper;
            _normalToothMaterialLower = toothMaterialNameLower;
            _isInitialized = true;
        }

        /// <summary>
        /// 重置临床治疗计划
        /// </summary>
        public void Reset()
        {
            // Clear works on the current record object. When that object came from
            // ClinicalDatasSet, the cleared state is also what the list holds until the list is
            // replaced.
            if (ClinicalDatas != null)
            {
                ClinicalDatas.Clear();
            }
            // Setting None runs the undo in OnClinicalTypeChanged only if the type was not already
            // None.
            ClinicalType = ClinicalTypes.None; //排序放在 ClinicalDatas.Clear(); 后面效果一样，但rollback的时候视图更新不及时
            CurrentItem = ClinicalItems.FaceCheck;
            // Unhooked here as well, because when the type is already None the setter skips the
            // undo path that would also remove the handler.
            viewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
        }

        /// <summary>
        /// 重置临床治疗计划,有patientId参数 ,比没有参数的时候多刷新一次数据
        /// 
        /// 因为如果patientId变了,必须是切换病人,所以此时CurrentStepInfo==null,这里的设计是无论如何都刷新CurrentStepInfo
        /// </summary>
        public void Reset(int patientId, string baseUri, int programsNumber = -1, int stepIndex = -1)
        {
            // The plain Reset runs first, so the scene and type are cleared before the new records
            // arrive.
            this.Reset();
            this.patientId = patientId;
            this.baseUri = baseUri;
            // The download is synchronous, so this call blocks until the server answers. Network
            // and JSON errors propagate to the caller.
            this.ClinicalDatasSet = DownloadClinicalDatas(patientId, baseUri, programsNumber, stepIndex);
            // Called directly because the CurrentStepInfo setter is not run here. With a null step
            // or an empty step id nothing is selected, and ClinicalDatas keeps the object cleared
            // above.
            this.OnCurrentStepInfoChanged(this.CurrentStepInfo);
        }

        /// <summary>
        /// Fetches all records for a patient, optionally narrowed to one program and step. It
        /// always returns a list and never returns null, as long as the server reply parses.
        /// </summary>
        private List<ClinicalDatas> DownloadClinicalDatas(int patientId, string baseUri, int programsNumber, int stepIndex)
        {
            //调用API
            WebClient wc = new WebClient();
            wc.Headers.Add("Content-type", "application/x-www-form-urlencoded");
            // baseUri is extended with "&patient_id=", so it must already contain a query string.
            // Example: patientId 7 with programsNumber 2 and stepIndex 3 appends
            // "&patient_id=7&programs_num=2&step_num=3".
            string uri = baseUri + "&patient_id=" + patientId;
            //增加对StepIndxe和StepNum的判断
            if (programsNumber != -1 && stepIndex != -1)
            {
                // The step filters are added only when both values are given; leaving either at -1
                // drops both.
                uri += string.Format("&programs_num={0}&step_num={1}", programsNumber.ToString(), stepIndex.ToString());
            }
            string jsonResult = wc.DownloadString(new Uri(uri));

            ResponseResult result = JsonConvert.DeserializeObject<ResponseResult>(jsonResult);
            ClinicalDatas[] cds = null;

            //展示数据
            var list = new List<ClinicalDatas>();
            // On code 0 the data field is serialized back to text and read as a record array. An
            // empty array gives an empty list, and OnCurrentStepInfoChanged then creates a record
            // once a step is chosen.
            if (result.code == 0)
            {
                cds = JsonConvert.DeserializeObject<Model.ClinicalDatas[]>(result.data.ToString());
            }
            else
            {
                // Any other code yields a single blank record instead of throwing.
                list.Add(new ClinicalDatas());
                cds = list.ToArray();
            }
            return cds.ToList();
        }

        /// <summary>
        /// 根据临床诊疗类型显示对应的诊疗计划
        /// </summary>
        /// <param name="value"></param>
        private void OnClinicalTypeChanged(ClinicalTypes value)
        {
            // The undo comes first so that effects of the previous type never stack with the new
            // one. Example: going from BoltonIndex to ArchForm moves the arches back before
            // turning them the other way.
            RecoveredChangedByClinicalDiagnosis(viewportLayout);

            // None and any type not listed below only get the undo and the repaint.
            switch (value)
            {
                case ClinicalTypes.Intraoral_Wrong:
                    ResolveWrongTooth(viewportLayout);
                    break;
                case ClinicalTypes.Intraoral_MolarRelationShip:
                    ResolveMalorRelationShip(viewportLayout);
                    break;
                case ClinicalTypes.Intraoral_IncisorCenterLine:
                    ResolveIncisorCenterLine(viewportLayout);
                    break;
                case ClinicalTypes.Intraoral_IncisorOverbite:
                    ResolveIncisorOverbite(viewportLayout);
                    break;
                case ClinicalTypes.Intraoral_IncisorCover:
                    ResolveIncisorCover(viewportLayout);
                    break;
                // These four share one layout. Switching among them still undoes the arch move and
                // reapplies it each time, because the undo above runs on every change.
                case ClinicalTypes.Intraoral_ArchSymmetry:
                case ClinicalTypes.Intraoral_ArchProtusion:
                case ClinicalTypes.Intraoral_ArchWidth:
                case ClinicalTypes.Intraoral_ArchForm:
                    ResolveArchSymmetry(viewportLayout);
                    break;
                case ClinicalTypes.Intraoral_ToothSpace:
                    ResolveToothSpaces(viewportLayout);
                    break;
                case ClinicalTypes.BoltonIndex:
                    ResolveBoltonIndex(viewportLayout);
                    break;
                // Only the camera changes for this type.
                case ClinicalTypes.TemporalJointExamination:
                    viewportLayout.SetView(viewType.Front);
                    break;
            }

            viewportLayout.Invalidate();
        }

        /* 
         *  临床诊疗主要分为以下几类，一一对应图片
         *   1、口内-错位人字提醒:     Intraoral_Wrong
         *   2、口内-上下牙中线对位:   Intraoral_IncisorCenterLine
         *   3、口内-上牙弓中线偏移:   Intraoral_IncisorOverbite
         *   4、口内-上下牙咬合深度:   Intraoral_IncisorCover
         *   5、口内-磨牙关系:         Intraoral_MolarRelationShip
         *   6、口内-牙弓对称性:       Intraoral_ArchSymmetry
         *   7、口内-凸度:             Intraoral_ArchProtusion
         *   8、口内-宽度:             Intraoral_ArchWidth
         *   9、口内-牙弓形态:         Intraoral_ArchForm
         *   10、口内-牙齿间隙:        Intraoral_ToothSpace
         *   11、其他-颌面数据:        
         *   12、其他-Bolton指数:      BoltonIndex  
         *   13、其他-颞颌关节检查:    TemporalJointExamination
         */

        /// <summary>
        /// 还原所有指示
        /// </summary>
        public void RecoveredChangedByClinicalDiagnosis(ViewportLayout viewportLayout)
        {
            // Works on the ViewportLayout property. The order is: layers, tooth materials, arch
            // undo, Bolton undo, then removal of the WRONG_* materials and the click handler.
            // Teeth are given their normal materials before those materials leave the table.
            ViewportLayoutClearLayers(ViewportLayout);
            SetNormalMaterialForDental(ViewportLayout);

            // Each undo checks its own flag, so calling this when nothing was changed does no
            // geometry work.
            RecoverDentalForArch(ViewportLayout);
            RecoverDentalForBoltonIndex(ViewportLayout);
            RecoverWrongToothStatus();
        }

        #region 错位人字显示
        /// <summary>
        /// Fixed keys in viewportLayout.Materials, added by ResolveWrongTooth and removed by
        /// RecoverWrongToothStatus. There is one key per misplacement kind that the click handler
        /// records.
        /// </summary>
        const string WRONG_LIPS = "WRONG_LIPS";
        const string WRONG_TONGUE = "WRONG_TONGUE";
        const string WRONG_TWIST = "WRONG_TWIST";
        const string WRONG_CARIES = "WRONG_CARIES";

        /// <summary>
        /// 错位人字、缺牙预警(双击为取消设置）
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveWrongTooth(ViewportLayout viewportLayout)
        {
            // Marks are shown from the front, and clicks are hit-tested in this view.
            viewportLayout.SetView(viewType.Front);

            // All four WRONG_* materials share these two colors and differ only in their second
            // color.
            Color lowerColor = System.Drawing.Color.FromArgb(255, 95, 95, 95);
            Color normalColor = System.Drawing.Color.FromArgb(255, 30, 30, 30);

            //材质定义
            viewportLayout.Materials.Add(WRONG_LIPS, new Material(lowerColor, System.Drawing.Color.Orange, normalColor, 1, 0, null, null));
            // These keys are absent at this point, because OnClinicalTypeChanged has just run
            // RecoverWrongToothStatus.
            viewportLayout.Materials.Add(WRONG_TONGUE, new Material(lowerColor, System.Drawing.Color.Green, normalColor, 1, 0, null, null));
            viewportLayout.Materials.Add(WRONG_TWIST, new Material(lowerColor, System.Drawing.Color.SkyBlue, normalColor, 1, 0, null, null));
            viewportLayout.Materials.Add(WRONG_CARIES, new Material(lowerColor, System.Drawing.Color.Violet, normalColor, 1, 0, null, null));


            // Only top-level tooth block references are collected; gingiva and drawn marker meshes
            // are filtered out.
            var toothList = ViewportLayout.Entities.Where(item => item is ToothBaseBlockReference)
                .Select(item => item as ToothBaseBlockReference).ToList();

            // The stored strings repaint the teeth that are already marked, so marks saved for a
            // step reappear whenever this type is opened again.
            SetToothMaterialForBadToothItem(toothList, ClinicalDatas.mouth_check_tooth_false_lip, WRONG_LIPS);
            SetToothMaterialForBadToothItem(toothList, ClinicalDatas.mouth_check_tooth_false_tongue, WRONG_TONGUE);
            SetToothMaterialForBadToothItem(toothList, ClinicalDatas.mouth_check_tooth_false_reverse, WRONG_TWIST);
            SetToothMaterialForBadToothItem(toothList, ClinicalDatas.mouth_check_tooth_false_bad, WRONG_CARIES);

            // Writes into ClinicalDatas.mouth_check_tooth_false_missing as a side effect; the
            // returned null carries nothing.
            GetMissingTooth(toothList);


            // Detaching before attaching keeps exactly one subscription, even if this runs twice
            // without an undo in between.
            viewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            viewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
        }

        /// <summary>
        /// 还原牙齿数据错位人字
        /// </summary>
        private void RecoverWrongToothStatus()
        {
            //对应的是ResolveWrongTooth(ViewportLayout viewportLayout) 函数
            viewportLayout.Materials.Remove(WRONG_LIPS);
            viewportLayout.Materials.Remove(WRONG_TONGUE);
            viewportLayout.Materials.Remove(WRONG_TWIST);
            viewportLayout.Materials.Remove(WRONG_CARIES);

            // Once unhooked, clicks no longer mark teeth while another type is shown.
            viewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
        }
        #endregion

        #region 磨牙关系

        /// <summary>
        /// 标出磨牙关系
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveMalorRelationShip(ViewportLayout viewportLayout)
        {
            viewportLayout.SetView(viewType.Front);
            //draw malor relationship line
            var molors = viewportLayout.Entities.Where(item => item is ToothBaseBlockReference).
                Select(item => item as ToothBaseBlockReference).ToList().
                Where(item => item.Type == ToothType.Molar).ToList();

            // Each tooth of type Molar, on either jaw, gets a red sphere and a thin cylinder at
            // its MalorMesialCuspPoint and is given the highlight material.
            molors.ForEach(item => { DrawingLineCrossPointForTooth(viewportLayout, item); SetTransparencyForTooth(item); });
            viewportLayout.Invalidate();
        }

        #endregion End

        #region 上下切牙中线指示

        /// <summary>
        /// 上下切牙对中线
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveIncisorCenterLine(ViewportLayout viewportLayout)
        {
            // Only the front camera is set for this type; no marks are drawn and no values are
            // stored.
            viewportLayout.SetView(viewType.Front);
        }
        #endregion

        #region 上中切牙深覆合指示

        /// <summary>
        /// 上下切牙覆合
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveIncisorOverbite(ViewportLayout viewportLayout)
        {
            viewportLayout.SetView(viewType.Front);

            var entities = viewportLayout.Entities.Where(item => item is ToothBaseBlockReference)
                .Select(item => item as ToothBaseBlockReference).ToList();
            // An empty viewport is treated as an error here, while a scene without upper incisors
            // simply returns unchanged.
            if (entities == null || entities.Count == 0)
            {
                throw new Exception("找不到牙齿对象");
            }

            // Num 16 or below selects the upper jaw. Both the CentralIncisor and LiteralIncisor
            // types are highlighted.
            var teeths = entities.Where(item => Convert.ToInt32(item.Num) <= 16 &&
                (item.Type == ToothType.CentralIncisor || item.Type == ToothType.LiteralIncisor)).ToList();
            if (teeths == null || teeths.Count == 0)
            {
                return;
            }
            teeths.ForEach(item => SetTransparencyForTooth(item));
        }

        #endregion End

        #region 覆盖度计算

        /// <summary>
        /// 上中切牙深覆合
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveIncisorCover(ViewportLayout viewportLayout)
        {
            //Drawing Red line for showing
            viewportLayout.SetView(viewType.Left);
            // Returns null when the central incisors do not form two pairs or when no plane
            // crossing exists. In that case the stored cover value keeps whatever it held before.
            var value = DrawingIncisorCoverLines(viewportLayout);
            if (value != null)
            {
                ClinicalDatas.mouth_check_tooth_conver_value = value.Value;
            }
        }
        #endregion End

        #region 牙齿对称性显示
        private void ResolveArchSymmetry(ViewportLayout viewportLayout)
        {
            // The back view shows the arches after AdjustDentalForArch has laid them side by side.
            viewportLayout.SetView(viewType.Back);
            // Guarded by _isArchDentalAdjusted, so the arches are moved at most once between
            // undos.
            AdjustDentalForArch(viewportLayout);
            viewportLayout.Invalidate();
        }
        #endregion

        #region 牙齿排列间隙显示
        private void ResolveToothSpaces(ViewportLayout viewportLayout)
        {
            viewportLayout.SetView(viewType.Front);
            // Both totals restart at zero, so coming back to this type recounts the gaps instead
            // of adding onto the old sums.
            ClinicalDatas.mouth_check_tooth_gap_up_value = 0;
            ClinicalDatas.mouth_check_tooth_gap_down_value = 0;
            foreach (IPRSiteInfo info in IPRSiteInfos)
            {
                // Sites without an IPR value contribute nothing.
                if (info.IPR == null)
                    continue;
                // A site counts as upper only when both of its teeth have Num 16 or below; any
                // other site goes to the lower sum. Example: 0.2 between Num 8 and 9 plus 0.3
                // between Num 24 and 25 gives an upper sum of 0.2 and a lower sum of 0.3.
                if (Convert.ToInt32(info.ToothOne.Num) <= 16 && Convert.ToInt32(info.ToothTwo.Num) <= 16)  //不是下牙
                {
                    ClinicalDatas.mouth_check_tooth_gap_up_value = ClinicalDatas.mouth_check_tooth_gap_up_value + info.IPR.Value;
                }
                else
                {
                    ClinicalDatas.mouth_check_tooth_gap_down_value = ClinicalDatas.mouth_check_tooth_gap_down_value + info.IPR.Value;
                }
            }

            (IPRSiteInfos.Select(item => item)).ToList().ForEach(item => item.Visible = true);
        }

        #endregion

        #region Bolton指数

        /// <summary>
        /// 检测Bolton指数，首先有右视图，用来展示牙弓图片，选中的牙齿，需要调整X轴负方向为向下，y轴负方向为向前，z轴
        /// 向右
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ResolveBoltonIndex(ViewportLayout viewportLayout)
        {
            //上牙弓绕x轴翻转180度，上下牙弓沿y轴分开
            AdjustDentalForBolton(ViewportLayout);

            // The back view is set after the arches are moved by AdjustDentalForBolton.
            viewportLayout.SetView(viewType.Back);
            viewportLayout.Invalidate();

            // Leaves the viewport in pick-selection mode.
            viewportLayout.ActionMode = actionType.SelectVisibleByPick;
            //获取半开牙齿， 分别计算比值
            var toothList = new List<ToothBaseBlockReference>();
            // Teeth are collected from the entities after the move; the widths used below do not
            // depend on position.
            foreach (Entity en in ViewportLayout.Entities)
            {
                if (en is ToothBaseBlockReference)
                {
                    toothList.Add(en as ToothBaseBlockReference);
                }
            }
            // Ranges are inclusive and compare universal Num values; Convert.ToInt32 reads "06" as
            // 6. So tooth68 sums Num 6 to 11 and tooth33 sums Num 22 to 27.
            var tooth68 = GetTotalToothWidthInArea("06", "11", toothList);
            var tooth33 = GetTotalToothWidthInArea("22", "27", toothList);
            // The wider ranges, 3 to 14 and 19 to 30, leave out Num 1, 2, 15 and 16 on the upper
            // jaw and Num 17, 18, 31 and 32 on the lower.
            var tooth3_14 = GetTotalToothWidthInArea("3", "14", toothList);
            var tooth19_30 = GetTotalToothWidthInArea("19", "30", toothList);
            // Each index is the lower sum over the upper sum, rounded to two decimals and then
            // scaled to a percentage. Example: 91.2 / 100.0 = 0.912, rounded to 0.91, stored as
            // 91. A zero upper sum gives infinity, or NaN when both sums are zero, instead of
            // throwing.
            ClinicalDatas.mouth_check_bolton_index_all = Math.Round(tooth19_30 / tooth3_14, 2) * 100;
            ClinicalDatas.mouth_check_bolton_index_front = Math.Round(tooth33 / tooth68, 2) * 100;

            //绑定牙齿宽度
            Dictionary<string, string> upperWidthDic = new Dictionary<string, string>();
            Dictionary<string, string> lowerWidthDic = new Dictionary<string, string>();
            // Walks Num 1 to 32: Num 1 to 16 go into the upper dictionary and Num 17 to 32 into
            // the lower, each keyed by the FDI form of the number. An absent tooth shows "-"; a
            // present one shows its width with two decimals, e.g. 8.456 becomes "8.46". Two teeth
            // with the same Num make SingleOrDefault throw.
            for (int i = 1; i <= 32; i++)
            {
                Dictionary<string, string> dic = i <= 16 ? upperWidthDic : lowerWidthDic;
                var d = toothList.SingleOrDefault(item => Convert.ToInt32(item.Num) == i);
                dic[ToothBaseBlockReference.ConvertNumToFDINum(i.ToString())] = d == null ? "-" : d.ToothWidth.ToString("F2");
            }
            ClinicalDatas.ToothWidthUpperDic = upperWidthDic;
            ClinicalDatas.ToothWidthLowerDic = lowerWidthDic;
        }

        /// <summary>
        /// 获取在区域范围内的总牙齿宽度
        /// </summary>
        /// <param name="firstNum"></param>
        /// <param name="lastNum"></param>
        /// <returns></returns>
        private double GetTotalToothWidthInArea(string firstNum, string lastNum, List<ToothBaseBlockReference> toothList)
        {
            // Sums ToothWidth over teeth whose parsed Num lies inside the inclusive range. An
            // empty list or no tooth in range gives 0.0, and a Num that is not an integer string
            // makes Convert.ToInt32 throw FormatException.
            double width = 0.0;
            int iFirstNum = Convert.ToInt32(firstNum);
            int iLastNum = Convert.ToInt32(lastNum);
            foreach (var t in toothList)
            {
                int iNum = Convert.ToInt32(t.Num);
                if (iNum >= iFirstNum && iNum <= iLastNum)
                {
                    width += t.ToothWidth;
                }
            }
            return width;
        }

        /// <summary>
        /// 将上下牙弓放置在平面上进行处理
        /// </summary>
        /// <param name="viewportLayout"></param>
        private bool _isArchDentalAdjusted = false;
        /// <summary>
        /// Lays both arches flat for the arch views: the upper arch is turned over and shifted to
        /// one side, and the lower arch is shifted to the other. _isArchDentalAdjusted makes a
        /// second call a no-op until RecoverDentalForArch runs.
        /// </summary>
        private void AdjustDentalForArch(ViewportLayout viewportLayout)
        {
            if (_isArchDentalAdjusted)
            {
                return;
            }

            Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList;
            Tuple<GingivaSurface, GingivaSurface> gingivaList;
            // Both jaws are looked up afresh on each call. Exactly one visible gingiva per jaw is
            // required: a missing one comes back null and TransformBy on it throws.
            GetToothGingivals(out toothList, out gingivaList);

            //绕z轴,实现模型的上下交换
            Rotation r = new Rotation(System.Math.PI, Vector3D.AxisZ);
            // The half turn about Z followed by the half turn about Y keeps X and negates Y and Z.
            // Only the upper teeth and the upper gingiva rotate, and they rotate about the origin.
            toothList.Item1.ForEach(item => item.TransformBy(r));
            gingivaList.Item1.TransformBy(r);
            gingivaList.Item1.Recompile(viewportLayout);

            //绕y轴，实现牙齿模型的前后对调
            Rotation r1 = new Rotation(System.Math.PI, Vector3D.AxisY);
            toothList.Item1.ForEach(item => item.TransformBy(r1));
            gingivaList.Item1.TransformBy(r1);
            gingivaList.Item1.Recompile(viewportLayout);

            //旋转完成之后，移动牙齿位置，左右平移
            Translation tUpper = new Translation(new Vector3D(-40, 0, 0));
            // The upper arch then moves 40 toward −X and the lower 40 toward +X, which puts them
            // 80 apart in X relative to where they started.
            Translation tLower = new Translation(new Vector3D(40, 0, 0));
            toothList.Item1.ForEach(item => item.TransformBy(tUpper));
            gingivaList.Item1.TransformBy(tUpper);  //上下移动牙齿牙龈模型，实现上牙弓左移
            toothList.Item2.ForEach(item => item.TransformBy(tLower));
            gingivaList.Item2.TransformBy(tLower);  //实现下牙弓右移

            gingivaList.Item1.Recompile(viewportLayout);
            gingivaList.Item2.Recompile(viewportLayout);

            // The flag is set only after every transform, and RecoverDentalForArch reverses
            // exactly this sequence.
            _isArchDentalAdjusted = true;
        }

        /// <summary>
        /// Set when the Bolton layout is applied. RecoverDentalForBoltonIndex checks it, so the
        /// reverse moves run at most once.
        /// </summary>
        private bool _isBoltonDentalAdjusted = false;
        /// <summary>
        /// Turns the upper arch a half turn about X, which negates Y and Z. The upper arch then
        /// moves by (0, 40, 8) and the lower by (0, −40, −8). A point p of the upper arch therefore
        /// ends at Rx·p + (0, 40, 8).
        /// </summary>
        private void AdjustDentalForBolton(ViewportLayout viewportLayout)
        {
            if (_isBoltonDentalAdjusted)
            {
                return;
            }

            Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList;
            Tuple<GingivaSurface, GingivaSurface> gingivaList;
            GetToothGingivals(out toothList, out gingivaList);

            // 上牙弓需要绕x轴旋转180度
            Rotation rotationX = new Rotation(System.Math.PI, Vector3D.AxisX);
            toothList.Item1.ForEach(item => item.TransformBy(rotationX));
            gingivaList.Item1.TransformBy(rotationX);
            gingivaList.Item1.Recompile(viewportLayout);

            //将上下牙弓，向y轴的正负方向移动
            Translation tUpper = new Translation(0, 40, 8);
            Translation tLower = new Translation(0, -40, -8);
            toothList.Item1.ForEach(item => item.TransformBy(tUpper));
            gingivaList.Item1.TransformBy(tUpper);
            toothList.Item2.ForEach(item => item.TransformBy(tLower));
            gingivaList.Item2.TransformBy(tLower);

            gingivaList.Item1.Recompile(viewportLayout);
            gingivaList.Item2.Recompile(viewportLayout);

            _isBoltonDentalAdjusted = true;
        }

        /// <summary>
        /// 还原牙弓的位置到原来的位置
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void RecoverDentalForArch(ViewportLayout viewportLayout)
        {
            // Undoes AdjustDentalForArch in reverse: first the ±40 shifts in X, then the Y and Z
            // half turns, each of which is its own inverse. Example: an upper point at (10,0,0)
            // went to (−30,0,0); it comes back to (10,0,0) here.
            if (!_isArchDentalAdjusted)
            {
                return;
            }

            Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList;
            Tuple<GingivaSurface, GingivaSurface> gingivaList;
            GetToothGingivals(out toothList, out gingivaList);

            //上下移动牙齿牙龈模型
            Translation tUpper = new Translation(new Vector3D(40, 0, 0));
            Translation tLower = new Translation(new Vector3D(-40, 0, 0));
            toothList.Item1.ForEach(item => item.TransformBy(tUpper));   //左右平移
            gingivaList.Item1.TransformBy(tUpper);  //上下移动牙齿牙龈模型，实现上牙弓左移
            gingivaList.Item1.Recompile(viewportLayout);

            toothList.Item2.ForEach(item => item.TransformBy(tLower)); //左右平移
            gingivaList.Item2.TransformBy(tLower);  //实现下牙弓右移
            gingivaList.Item2.Recompile(viewportLayout);

            //还原牙弓位置：绕y轴旋转180度,会发现牙齿的左右就发生了交换
            Rotation ry = new Rotation(System.Math.PI, Vector3D.AxisY);
            toothList.Item1.ForEach(item => item.TransformBy(ry));
            gingivaList.Item1.TransformBy(ry);
            gingivaList.Item1.Recompile(viewportLayout);

            //绕z轴旋转
            Rotation rz = new Rotation(System.Math.PI, Vector3D.AxisZ);
            toothList.Item1.ForEach(item => item.TransformBy(rz));
            gingivaList.Item1.TransformBy(rz);
            gingivaList.Item1.Recompile(viewportLayout);

            // Clearing the flag lets the next arch type apply the layout again.
            _isArchDentalAdjusted = false;
        }

        private void RecoverDentalForBoltonIndex(ViewportLayout viewportLayout)
        {
            // The translations must run before the X half turn. With t = (0, 40, 8), rotating
            // first would leave the upper arch off by Rx·t − t = (0, −80, −16).
            if (!_isBoltonDentalAdjusted)
            {
                return;
            };
            Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList;
            Tuple<GingivaSurface, GingivaSurface> gingivaList;
            GetToothGingivals(out toothList, out gingivaList);

            //上下移动牙齿牙龈
            Translation tUpper = new Translation(0, -40, -8);
            Translation tLower = new Translation(0, 40, 8);
            toothList.Item1.ForEach(item => item.TransformBy(tUpper));
            gingivaList.Item1.TransformBy(tUpper);
            gingivaList.Item1.Recompile(viewportLayout);

            toothList.Item2.ForEach(item => item.TransformBy(tLower));
            gingivaList.Item2.TransformBy(tLower);
            gingivaList.Item2.Recompile(viewportLayout);

            Rotation rotationX = new Rotation(System.Math.PI, Vector3D.AxisX);
            toothList.Item1.ForEach(item => item.TransformBy(rotationX));
            gingivaList.Item1.TransformBy(rotationX);
            gingivaList.Item1.Recompile(viewportLayout);
            // Cleared last, so a second call before the next AdjustDentalForBolton moves nothing.
            _isBoltonDentalAdjusted = false;
        }

        /// <summary>
        /// 获取上下牙弓的牙齿和牙龈模型
        /// </summary>
        /// <param name="toothList">返回上下牙弓的列表信息</param>
        /// <param name="gingivaList">返回牙龈</param>
        private void GetToothGingivals(out Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList,
            out Tuple<GingivaSurface, GingivaSurface> gingivaList)
        {
            // Num 16 or below goes to the upper list and above 16 to the lower. The lists are
            // rebuilt from the current entities on every call, so they follow teeth added or
            // removed since the last call.
            List<ToothBaseBlockReference> UpperList = viewportLayout.Entities.OfType<ToothBaseBlockReference>().Where(item => Convert.ToInt32(item.Num) <= 16).ToList();
            List<ToothBaseBlockReference> lowerList = viewportLayout.Entities.OfType<ToothBaseBlockReference>().Where(item => Convert.ToInt32(item.Num) > 16).ToList();
            toothList = new Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>>(UpperList, lowerList);
            GingivaSurface upperGingival = GetGingivalByDental(viewportLayout, true);
            GingivaSurface lowerGigival = GetGingivalByDental(viewportLayout, false);
            gingivaList = new Tuple<GingivaSurface, GingivaSurface>(upperGingival, lowerGigival);
        }

        /// <summary>
        /// Same split, but paired with GingivaPart entities; the overload is chosen by the type of
        /// the out tuple.
        /// </summary>
        private void GetToothGingivals(out Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>> toothList,
            out Tuple<GingivaPart, GingivaPart> gingivaList)
        {
            List<ToothBaseBlockReference> UpperList = viewportLayout.Entities.OfType<ToothBaseBlockReference>().Where(item => Convert.ToInt32(item.Num) <= 16).ToList();
            List<ToothBaseBlockReference> lowerList = viewportLayout.Entities.OfType<ToothBaseBlockReference>().Where(item => Convert.ToInt32(item.Num) > 16).ToList();
            toothList = new Tuple<List<ToothBaseBlockReference>, List<ToothBaseBlockReference>>(UpperList, lowerList);
            GingivaPart upperGingival = GetGingivalPartByDental(viewportLayout, true);
            GingivaPart lowerGigival = GetGingivalPartByDental(viewportLayout, false);
            gingivaList = new Tuple<GingivaPart, GingivaPart>(upperGingival, lowerGigival);
        }

        private GingivaSurface GetGingivalByDental(ViewportLayout viewportLayout, bool isUpper)
        {
            // Only a visible gingiva of the requested jaw qualifies. None gives null, and two
            // visible ones make SingleOrDefault throw.
            return viewportLayout.Entities.OfType<GingivaSurface>().SingleOrDefault(item => item.DentalType == (isUpper ? DentalType.Maxillary : DentalType.Mandibulary) && item.Visible);
        }

        private GingivaPart GetGingivalPartByDental(ViewportLayout viewportLayout, bool isUpper)
        {
            // Same rule for GingivaPart: the jaw must match and the part must be visible.
            return viewportLayout.Entities.OfType<GingivaPart>().SingleOrDefault(item => item.DentalType == (isUpper ? DentalType.Maxillary : DentalType.Mandibulary) && item.Visible);
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 指示临床诊疗计划的特定材质
        /// </summary>
        private void GenerateToothMaterial()
        {
            // Called once from InitializeViewModel. It registers the highlight material under the
            // GUID key that SetTransparencyForTooth assigns.
            Color color = Color.FromArgb(124, 94, 135, 74);
            Material mat = new Material(color, color, Color.Black, 0.9f, 0.05f, null, null);
            ViewportLayout.Materials.Add(_specifiedToothMaterial, mat);
        }

        /// <summary>
        /// 清除图层信息
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void ViewportLayoutClearLayers(ViewportLayout viewportLayout)
        {
            // Removes the two layers that the molar markers and the overbite lines are placed on.
            // A missing layer is skipped; two layers with the same name make SingleOrDefault
            // throw.
            Layer layer = viewportLayout.Layers.SingleOrDefault(l => l.Name == LayerManager.MalorRelationshipLayer);
            if (layer != null)
            {
                viewportLayout.Layers.Remove(layer);
            }

            layer = viewportLayout.Layers.SingleOrDefault(l => l.Name == LayerManager.IncisorCoverLayer);
            if (layer != null)
            {
                viewportLayout.Layers.Remove(layer);
            }
        }

        // ================== 牙齿相关的设置 =====================
        /// <summary>
        /// 设置特定牙齿的材质
        /// </summary>
        /// <param name="tooth"></param>
        private void SetTransparencyForTooth(ToothBaseBlockReference tooth)
        {
            // Design puts the highlight on the block reference. Check puts it on EntityRefed and
            // additionally on the beautified surface or the original surface, chosen by
            // IsNewSurface.
            if (this.CurrentProjectType == ProjectType.Design)
            {
                tooth.MaterialName = _specifiedToothMaterial;
            }
            if (this.CurrentProjectType == ProjectType.Check)
            {
                tooth.EntityRefed.MaterialName = _specifiedToothMaterial;


                if (tooth.EntityRefed.IsNewSurface)
                {
                    if (tooth.BeautifySurfaceTooth.Count > 0)
                    {
                        tooth.BeautifySurfaceTooth[0].MaterialName = _specifiedToothMaterial;
                    }
                }
                else if (tooth.SurTooth != null)
                {
                    tooth.SurTooth.MaterialName = _specifiedToothMaterial;
                }
            }
        }

        /// <summary>
        /// 恢复牙齿的材质到默认
        /// </summary>
        /// <param name="viewportLayout"></param>
        private void SetNormalMaterialForDental(ViewportLayout viewportLayout)
        {
            // Each tooth goes back to its jaw's material, chosen by DentalLocation. In Check mode
            // the surface is chosen as elsewhere, and EntityRefed receives the material only when
            // no surface exists.
            viewportLayout.Entities.Where(item => item is ToothBaseBlockReference)
                .Select(item => item as ToothBaseBlockReference).ToList().ForEach(item =>
            {
                if (this.CurrentProjectType == ProjectType.Design)
                {
                    if (item.DentalLocation == DentalUpperLowerKind.Upper)  //取自己
                    {
                        item.MaterialName = _normalToothMaterialUpper;
                    }
                    else
                    {
                        item.MaterialName = _normalToothMaterialLower;
                    }
                }
                if (this.CurrentProjectType == ProjectType.Check)
                {
                    string normalMaterial = item.DentalLocation == DentalUpperLowerKind.Upper ? _normalToothMaterialUpper : _normalToothMaterialLower;

                    Surface sur = null;
                    if (item.EntityRefed.IsNewSurface)
                    {
                        sur = item.BeautifySurfaceTooth.Count > 0 ? item.BeautifySurfaceTooth[0] : null;
                    }
                    else
                    {
                        sur = item.SurTooth != null ? item.SurTooth : null;
                    }
                    if (sur != null)
                    {
                        sur.MaterialName = normalMaterial;
                    }
                    else if (item.EntityRefed != null)
                    {
                        item.EntityRefed.MaterialName = normalMaterial;
                    }
                }
            });
        }
        #endregion

        #region 磨牙关系参考线相关
        /// <summary>
        /// 绘制磨牙关系指示线（参考线）
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="tooth"></param>
        private void DrawingLineCrossPointForTooth(ViewportLayout viewportLayout, ToothBaseBlockReference tooth)
        {
            // Both arguments are required; either one null throws before any layer or mesh is
            // created.
            if (viewportLayout == null || tooth == null)
            {
                throw new ArgumentNullException();
            }

            // The layer is created on first use, and ViewportLayoutClearLayers removes it again on
            // each type change.
            if (viewportLayout.Layers.SingleOrDefault(item => item.Name == LayerManager.MalorRelationshipLayer) == null)
            {
                viewportLayout.Layers.Add(LayerManager.MalorRelationshipLayer);
            }


            // 半径与颜色
            Mesh mesh = Mesh.CreateSphere<DepthZeroMesh>(0.5, 50, 50);
            // A sphere of radius 0.5, colored per entity, moved by the vector from the origin to
            // the tooth's MalorMesialCuspPoint.
            mesh.ColorMethod = colorMethodType.byEntity;
            mesh.Color = System.Drawing.Color.Red;
            mesh.Translate(new Vector3D(Point3D.Origin, tooth.MalorMesialCuspPoint));

            // A cylinder of radius 0.1 and length _lineLength, shifted by −_lineLength/2 in Z (−5
            // for the default 10) and then moved by the same origin-to-cusp vector as the sphere.
            Mesh cylinerMesh = Mesh.CreateCylinder<DepthZeroMesh>(0.1, _lineLength, 55);
            cylinerMesh.Translate(0, 0, -_lineLength / 2);
            cylinerMesh.Translate(new Vector3D(Point3D.Origin, tooth.MalorMesialCuspPoint));

            // Both meshes go on the molar layer, which the next layer clear targets.
            viewportLayout.Entities.Add(mesh, LayerManager.MalorRelationshipLayer);
            viewportLayout.Entities.Add(cylinerMesh, LayerManager.MalorRelationshipLayer);
        }
        #endregion End
        #region 覆盖度的相关功能
        /// <summary>
        /// 计算上下中线之间的偏离值，单位Mm，偏离低于1就要比较大
        /// </summary>
        private double? DrawingIncisorCoverLines(ViewportLayout viewportLayout)
        {
            // The list named bottom holds central incisors with Num 16 or below, and the list
            // named upper holds those above 16. Each list must contain exactly two teeth;
            // otherwise null is returned and nothing is drawn.
            var bottomTeethList = viewportLayout.Entities.Where(item => item is ToothBaseBlockReference && (item as ToothBaseBlockReference).Type == ToothType.CentralIncisor && !(Convert.ToInt32((item as ToothBaseBlockReference).Num) > 16)).Select(item => item as ToothBaseBlockReference).ToList();

            var upperTopTeethList = viewportLayout.Entities.Where(item => item is ToothBaseBlockReference && (item as ToothBaseBlockReference).Type == ToothType.CentralIncisor && Convert.ToInt32((item as ToothBaseBlockReference).Num) > 16).Select(item => item as ToothBaseBlockReference).ToList();

            if (bottomTeethList.Count != 2 || upperTopTeethList.Count != 2)
            {
                return null;
            }

            // P1 is the midpoint of the first pair's two cut-edge centres, raised by 1 in Z.
            // Example: centres at (−4,0,10) and (4,0,10) give (0,0,11).
            Point3D P1 = (bottomTeethList[0].CutEdgeCenterPoint + bottomTeethList[1].CutEdgeCenterPoint) / 2;
            //找到下面两颗切牙的中心点作为覆合线的中心向上抬高一毫米
            P1 = new Point3D(P1.X, P1.Y, P1.Z + 1);

            // V1 averages the extrusion Z axes of the other pair. It is normalized only later,
            // before the bar is placed; its length does not affect the plane normal.
            Vector3D V1 = (upperTopTeethList[0].ExtrusionVectorAxisZ + upperTopTeethList[1].ExtrusionVectorAxisZ) / 2;

            //上面：找到上面两颗切牙的均值方向的垂线平面，该平面与覆合线相交就是上切牙的点，找上边那颗切牙的表面法向量上的点
            Point3D facialAxisPoint1 = upperTopTeethList[0].FacialAxisPoint;
            Point3D facialAxisPoint2 = upperTopTeethList[1].FacialAxisPoint;
            // P2 is where the line from P1 along the plane's AxisZ meets the plane through the two
            // facial axis points. A null result means no crossing, and the method returns before
            // any layer is created.
            Point3D P2 = GetCrossPointWithPointToPlane(P1, V1, facialAxisPoint1, facialAxisPoint2);

            if (P2 == null)
            {
                return null;
            }

            // The layer is created in red on first use, and the three meshes take their color from
            // the layer.
            if (viewportLayout.Layers.SingleOrDefault(item => item.Name == LayerManager.IncisorCoverLayer) == null)
            {
                viewportLayout.Layers.Add(LayerManager.IncisorCoverLayer, Color.Red);
            }

            //覆合值计算
            double value = Point3D.Distance(P2, P1);

            // value, the straight P1–P2 distance in model units, is returned and then stored by
            // ResolveIncisorCover. m1 and m2 are thin cylinders of length _lineLength, shifted by
            // −_lineLength in Z and then moved to P1 and P2.
            Mesh m1 = Mesh.CreateCylinder<DepthZeroMesh>(0.05, _lineLength, 55);
            m1.ColorMethod = colorMethodType.byLayer;
            m1.Translate(0, 0, -_lineLength);
            m1.Translate(new Vector3D(Point3D.Origin, P1));

            Mesh m2 = Mesh.CreateCylinder<DepthZeroMesh>(0.05, _lineLength, 55);
            m2.ColorMethod = colorMethodType.byLayer;
            m2.Translate(0, 0, -_lineLength);
            m2.Translate(new Vector3D(Point3D.Origin, P2));


            // m3 is 0.2 shorter than the P1–P2 distance (e.g. 3.0 gives 2.8), and it is first
            // given a quarter turn about X.
            Mesh m3 = Mesh.CreateCylinder<DepthZeroMesh>(0.05, value - 0.2, 55);
            m3.ColorMethod = colorMethodType.byLayer;
            m3.Rotate(Math.PI / 2, Vector3D.AxisX);

            // t is first set to the rotation taking AxisZ to V1 about P2 and is applied to m2 and
            // m1. t.Rotation is then called again, taking AxisY to the P1→P2 direction about the
            // origin, and the result is applied to m3.
            Transformation t = new Transformation();
            t.Rotation(Vector3D.AxisZ, V1, P2);
            m2.TransformBy(t);
            m1.TransformBy(t);
            t.Rotation(Vector3D.AxisY, new Vector3D(P1, P2), Point3D.Origin);
            m3.TransformBy(t);

            // With V1 normalized, m3 is moved to P2 − 0.9·_lineLength·V1, which is 9 units back
            // along V1 from P2 for the default length of 10.
            V1.Normalize();
            var point = P2 - V1 * _lineLength * 0.9;
            m3.Translate(new Vector3D(Point3D.Origin, point));

            Vector3D vec = new Vector3D(P1, P2);
            vec.Normalize();
            Point3D same = point + vec * value * 0;
            Text t1 = new Text(new Point3D(0, 0, 0), value.ToString(), 1, Text.alignmentType.TopCenter)
            {
                Plane = new Plane(same, P2, P1)
            };

            // The three meshes go onto the cover layer and are shown by the repaint that follows.
            viewportLayout.Entities.Add(m1, LayerManager.IncisorCoverLayer);
            viewportLayout.Entities.Add(m2, LayerManager.IncisorCoverLayer);
            viewportLayout.Entities.Add(m3, LayerManager.IncisorCoverLayer);
            viewportLayout.Invalidate();

            return value;
        }

        /// <summary>
        /// 获取一个点沿着一条线向下垂的垂线到归当前平面的交点
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="vec"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        private Point3D GetCrossPointWithPointToPlane(Point3D startPoint, Vector3D vec, Point3D point1, Point3D point2)
        {
            // The plane passes through the midpoint of point1 and point2, with normal vec ×
            // (point2 − point1), so it contains both the point1–point2 direction and vec. The line
            // from startPoint along the plane's AxisZ is intersected with it. When
            // Utility.LinePlaneIntersection reports no intersection, null is returned.
            Vector3D vec2 = new Vector3D(point1, point2);

            var vec3 = Vector3D.Cross(vec, vec2);
            var equation = new Plane((point1 + point2) / 2, vec3);

            //确定上面那颗切牙理论上与覆合线相交的点
            Point3D intersectPoint = null;
            var handle = Utility.LinePlaneIntersection(startPoint, startPoint + equation.AxisZ, equation.Equation, out intersectPoint);
            return handle ? intersectPoint : null;
        }
        #endregion

        #region 鼠标事件

        /// <summary>
        /// 修改错位人字为默认情况
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tested through SelectToothByClick; clicks on empty space or on entities that are
            // not teeth do nothing.
            var selectedTooth = SelectToothByClick(viewportLayout, e.GetPosition(viewportLayout));
            if (selectedTooth == null)
            {
                return;
            }

            // The FDI number is what gets stored, the same form used by GetMissingTooth and
            // matched by SetToothMaterialForBadToothItem.
            string toothNum = selectedTooth.FDINum;

            var hashCode = this.ClinicalDatas.GetHashCode().ToString();

            // WPF reports a double click as two presses, with ClickCount 1 and then 2. A double
            // click therefore first marks the tooth and then clears it within the same gesture.
            // ToothWrongType decides which material and which list are used.
            if (e.ClickCount == 1)
            {

                // Every case has the same shape: recolor only while the tooth still has its jaw's
                // normal material, then add the FDI number. An early return skips the add too, so
                // a tooth already shown in another color keeps both its color and the stored
                // lists.
                switch (ClinicalDatas.ToothWrongType)
                {
                    case IntraoralWrongTypes.Lip:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            // Design mode compares and sets the block reference's own material.
                            if (selectedTooth.MaterialName != _normalToothMaterialUpper && selectedTooth.MaterialName != _normalToothMaterialLower)
                            {
                                return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                            }
                            selectedTooth.MaterialName = WRONG_LIPS;
                        }
                        else if (this.CurrentProjectType == ProjectType.Check)
                        {
                            // Check mode targets the beautified surface when
                            // EntityRefed.IsNewSurface holds and one exists, otherwise SurTooth.
                            // It falls back to EntityRefed when neither surface exists, and the
                            // normal-material check is made on that same target.
                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                if (sur.MaterialName != _normalToothMaterialUpper && sur.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                sur.MaterialName = WRONG_LIPS;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                if (selectedTooth.EntityRefed.MaterialName != _normalToothMaterialUpper && selectedTooth.EntityRefed.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                selectedTooth.EntityRefed.MaterialName = WRONG_LIPS;
                            }
                        }
                        // AddNumIntoString leaves the string unchanged when the number is already
                        // in it, so repeated clicks add no duplicates.
                        ClinicalDatas.mouth_check_tooth_false_lip = AddNumIntoString(toothNum, ClinicalDatas.mouth_check_tooth_false_lip);
                        break;
                    // Same steps as the lip case, using WRONG_TONGUE and
                    // mouth_check_tooth_false_tongue.
                    case IntraoralWrongTypes.Tongue:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {

                            if (selectedTooth.MaterialName != _normalToothMaterialUpper && selectedTooth.MaterialName != _normalToothMaterialLower)
                            {
                                return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                            }
                            selectedTooth.MaterialName = WRONG_TONGUE;
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                if (sur.MaterialName != _normalToothMaterialUpper && sur.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                sur.MaterialName = WRONG_TONGUE;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                if (selectedTooth.EntityRefed.MaterialName != _normalToothMaterialUpper && selectedTooth.EntityRefed.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                selectedTooth.EntityRefed.MaterialName = WRONG_TONGUE;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_tongue = AddNumIntoString(toothNum, ClinicalDatas.mouth_check_tooth_false_tongue);
                        break;
                    // Same steps, using WRONG_TWIST and mouth_check_tooth_false_reverse.
                    case IntraoralWrongTypes.Twist:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.MaterialName != _normalToothMaterialUpper && selectedTooth.MaterialName != _normalToothMaterialLower)
                            {
                                return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                            }
                            selectedTooth.MaterialName = WRONG_TWIST;
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                if (sur.MaterialName != _normalToothMaterialUpper && sur.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                sur.MaterialName = WRONG_TWIST;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                if (selectedTooth.EntityRefed.MaterialName != _normalToothMaterialUpper && selectedTooth.EntityRefed.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                selectedTooth.EntityRefed.MaterialName = WRONG_TWIST;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_reverse = AddNumIntoString(toothNum, ClinicalDatas.mouth_check_tooth_false_reverse);
                        break;
                    // Same steps, using WRONG_CARIES and mouth_check_tooth_false_bad.
                    case IntraoralWrongTypes.Caries:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.MaterialName != _normalToothMaterialUpper && selectedTooth.MaterialName != _normalToothMaterialLower)
                            {
                                return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                            }
                            selectedTooth.MaterialName = WRONG_CARIES;
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                if (sur.MaterialName != _normalToothMaterialUpper && sur.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                sur.MaterialName = WRONG_CARIES;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                if (selectedTooth.EntityRefed.MaterialName != _normalToothMaterialUpper && selectedTooth.EntityRefed.MaterialName != _normalToothMaterialLower)
                                {
                                    return; /*说明已经改变过了材质，有可能是中线彩色或者其它不可更改的指示颜色*/
                                }
                                selectedTooth.EntityRefed.MaterialName = WRONG_CARIES;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_bad = AddNumIntoString(toothNum, ClinicalDatas.mouth_check_tooth_false_bad);
                        break;
                    // Any other wrong-type value ignores the click.
                    default:
                        break;
                }
            }
            else if (e.ClickCount >= 2)
            {
                // The second press restores the jaw's normal material whatever color the tooth
                // has. It removes the number only from the list of the kind currently chosen, so a
                // tooth marked under another kind keeps that entry.
                switch (ClinicalDatas.ToothWrongType)
                {
                    case IntraoralWrongTypes.Lip:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.DentalLocation == DentalUpperLowerKind.Upper)
                            {
                                selectedTooth.MaterialName = _normalToothMaterialUpper;
                            }
                            else
                            {
                                selectedTooth.MaterialName = _normalToothMaterialLower;
                            }
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            // The target surface is picked exactly as in the single-click branch,
                            // and the material is picked by the tooth's jaw.
                            string normalMaterial = selectedTooth.DentalLocation == DentalUpperLowerKind.Upper ? _normalToothMaterialUpper : _normalToothMaterialLower;

                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                sur.MaterialName = normalMaterial;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                selectedTooth.EntityRefed.MaterialName = normalMaterial;
                            }
                        }
                        // RemoveNumFromString matches whole entries, so removing "21" leaves "12"
                        // in place.
                        ClinicalDatas.mouth_check_tooth_false_lip = RemoveNumFromString(toothNum, ClinicalDatas.mouth_check_tooth_false_lip);
                        break;
                    case IntraoralWrongTypes.Tongue:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.DentalLocation == DentalUpperLowerKind.Upper)
                            {
                                selectedTooth.MaterialName = _normalToothMaterialUpper;
                            }
                            else
                            {
                                selectedTooth.MaterialName = _normalToothMaterialLower;
                            }
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            string normalMaterial = selectedTooth.DentalLocation == DentalUpperLowerKind.Upper ? _normalToothMaterialUpper : _normalToothMaterialLower;

                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                sur.MaterialName = normalMaterial;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                selectedTooth.EntityRefed.MaterialName = normalMaterial;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_tongue = RemoveNumFromString(toothNum, ClinicalDatas.mouth_check_tooth_false_tongue);
                        break;
                    // Same reset, clearing the tooth from mouth_check_tooth_false_reverse.
                    case IntraoralWrongTypes.Twist:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.DentalLocation == DentalUpperLowerKind.Upper)
                            {
                                selectedTooth.MaterialName = _normalToothMaterialUpper;
                            }
                            else
                            {
                                selectedTooth.MaterialName = _normalToothMaterialLower;
                            }
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            string normalMaterial = selectedTooth.DentalLocation == DentalUpperLowerKind.Upper ? _normalToothMaterialUpper : _normalToothMaterialLower;

                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                sur.MaterialName = normalMaterial;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                selectedTooth.EntityRefed.MaterialName = normalMaterial;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_reverse = RemoveNumFromString(toothNum, ClinicalDatas.mouth_check_tooth_false_reverse);
                        break;
                    case IntraoralWrongTypes.Caries:
                        if (this.CurrentProjectType == ProjectType.Design)
                        {
                            if (selectedTooth.DentalLocation == DentalUpperLowerKind.Upper)
                            {
                                selectedTooth.MaterialName = _normalToothMaterialUpper;
                            }
                            else
                            {
                                selectedTooth.MaterialName = _normalToothMaterialLower;
                            }
                        }
                        if (this.CurrentProjectType == ProjectType.Check)
                        {
                            string normalMaterial = selectedTooth.DentalLocation == DentalUpperLowerKind.Upper ? _normalToothMaterialUpper : _normalToothMaterialLower;

                            Surface sur = null;
                            if (selectedTooth.EntityRefed.IsNewSurface)
                            {
                                sur = selectedTooth.BeautifySurfaceTooth.Count > 0 ? selectedTooth.BeautifySurfaceTooth[0] : null;
                            }
                            else
                            {
                                sur = selectedTooth.SurTooth != null ? selectedTooth.SurTooth : null;
                            }
                            if (sur != null)
                            {
                                sur.MaterialName = normalMaterial;
                            }
                            else if (selectedTooth.EntityRefed != null)
                            {
                                selectedTooth.EntityRefed.MaterialName = normalMaterial;
                            }
                        }
                        ClinicalDatas.mouth_check_tooth_false_bad = RemoveNumFromString(toothNum, ClinicalDatas.mouth_check_tooth_false_bad);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 根据点击选择相应的牙齿对象
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="mousePosition"></param>
        /// <returns></returns>
        private ToothBaseBlockReference SelectToothByClick(ViewportLayout viewportLayout, System.Windows.Point mousePosition)
        {
            var toothHandle = ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(mousePosition), true);
            // A negative index means that no entity lies under the cursor.
            if (toothHandle < 0)
            {
                return null;
            }

            // Only a top-level tooth block reference is returned; any other entity, such as a
            // marker mesh, yields null.
            Entity ent = ViewportLayout.Entities[toothHandle];
            if (!(ent is ToothBaseBlockReference))
            {
                return null;
            }
            return ent as ToothBaseBlockReference;
        }
        #endregion End

        #region 获取缺失的牙齿
        /// <summary>
        /// For each Num from 2 to 15 and from 18 to 31 that has no tooth, its FDI form is appended
        /// to mouth_check_tooth_false_missing; Num 1, 16, 17 and 32 are never reported. Numbers are
        /// only added, never removed here, so an entry already stored stays even if the tooth is
        /// present now. Two teeth with the same Num make SingleOrDefault throw.
        /// </summary>
        private string GetMissingTooth(List<ToothBaseBlockReference> toothList)
        {
            //算法：遍历32颗，如果找不到就说明缺失
            for (int i = 1; i <= 32; i++)
            {
                //去掉断开缺齿情况下的智齿
                if (i == 1 || i == 16 || i == 17 || i == 32)
                {
                    continue;
                }
                var toothBase = toothList.SingleOrDefault(t => Convert.ToInt32(t.Num) == i);
                if (toothBase == null)
                {
                    ClinicalDatas.mouth_check_tooth_false_missing =
                      AddNumIntoString(ToothBaseBlockReference.ConvertNumToFDINum(i.ToString()), ClinicalDatas.mouth_check_tooth_false_missing);
                }
            }
            return null;
        }
        #endregion

        #region 设置错位人字的
        /// <summary>
        /// 设置选择了人字或者其它几种错位人字的牙齿
        /// </summary>
        /// <param name="toothList"></param>
        /// <param name="totalToothString"></param>
        /// <param name="materialName"></param>
        private void SetToothMaterialForBadToothItem(List<ToothBaseBlockReference> toothList, string totalToothString, string materialName)
        {
            // A null or empty string means no tooth of that kind is marked. A tooth matches when
            // its FDI number appears anywhere in the stored string, found by a substring test;
            // e.g. "11，21" matches teeth "11" and "21".
            if (string.IsNullOrEmpty(totalToothString))
            {
                return;
            }
            toothList.ForEach(tooth =>
            {
                string toothFDI = tooth.FDINum;
                if (totalToothString.Contains(toothFDI))
                {
                    if (this.CurrentProjectType == ProjectType.Design)
                    {
                        tooth.MaterialName = materialName;
                    }
                    // Check mode uses the same surface choice as the click handler.
                    if (this.CurrentProjectType == ProjectType.Check)
                    {
                        Surface sur = null;
                        if (tooth.EntityRefed.IsNewSurface)
                        {
                            sur = tooth.BeautifySurfaceTooth.Count > 0 ? tooth.BeautifySurfaceTooth[0] : null;
                        }
                        else
                        {
                            sur = tooth.SurTooth != null ? tooth.SurTooth : null;
                        }
                        if (sur != null)
                        {
                            sur.MaterialName = materialName;
                        }
                        else if (tooth.EntityRefed != null)
                        {
                            tooth.EntityRefed.MaterialName = materialName;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 将编号添加到已选择的字符串中
        /// </summary>
        /// <param name="toothNum"></param>
        /// <param name="totalStr"></param>
        /// <returns></returns>
        private string AddNumIntoString(string toothNum, string totalStr)
        {
            // An empty or null list starts with just this number, e.g. "" plus "11" gives "11". A
            // number already contained as a substring leaves the string unchanged.
            if (string.IsNullOrEmpty(totalStr))
            {
                return toothNum;
            }
            else if (totalStr.Contains(toothNum))
            {
                return totalStr;
            }
            else
            {
                // The separator is the full-width comma "，", which RemoveNumFromString splits on;
                // e.g. "11" plus "21" gives "11，21".
                totalStr = totalStr + "，" + toothNum;
                return totalStr;
            }
        }

        /// <summary>
        /// 从已选择的错误字符串中移除牙齿编号
        /// </summary>
        /// <param name="toothNum"></param>
        /// <param name="totalStr"></param>
        /// <returns></returns>
        private string RemoveNumFromString(string toothNum, string totalStr)
        {
            // A null or empty list gives an empty string rather than null.
            if (string.IsNullOrEmpty(totalStr))
            {
                return string.Empty;
            }
            // Splits on "，" and drops empty pieces, so a stray separator disappears when a number
            // is removed.
            List<string> toothList = totalStr.Split('，').Where(item => !string.IsNullOrEmpty(item)).ToList();

            // Uses an exact match. If the same number appears twice, SingleOrDefault throws; if it
            // is absent, the original string is returned unchanged, separators included.
            var removeItem = toothList.SingleOrDefault(str => str == toothNum);

            if (removeItem == null)
            {
                return totalStr;
            }
            else
            {
                toothList.Remove(removeItem);

                string removeStr = string.Empty;
                // Rebuilds the list with "，" between entries: "11，21，31" minus "21" gives "11，31",
                // and removing the only entry gives "".
                for (int i = 0; i < toothList.Count; i++)
                {
                    if (i == 0)
                    {
                        removeStr = toothList[i];
                    }
                    else
                    {
                        removeStr = removeStr + "，" + toothList[i];
                    }
                }
                return removeStr;
            }
        }
        #endregion
    }
}
