/*
 * Shows a read-only summary of one patient's case in a WPF user control: many string dependency
 * properties hold the text the XAML binds to, and ReloadData fills them. ReloadData checks the
 * local connection, copies two fields from the main window's title-bar view model, then posts a
 * request to the server's action endpoint for the current patient and spreads the returned JSON
 * array across the properties. Most sections go through ResolveDictionaryArray, which joins
 * dictionary values into lines; some first pass their checker value through FormatCheckedItems,
 * which uses GetGroupKey to split items into groups. The patient id comes from the shared
 * Common.Helper.PatientInfo, and the close button clears a flag on the main window's viewer model.
 */
using cymeTo.Core.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio.View
{
    /// <summary>
    /// InfomationSummary.xaml 的交互逻辑
    /// </summary>
    public partial class InfomationSummary : UserControl
    {
        /// <summary>
        /// Backing value for PatientId; it holds whatever the getter last read from the shared
        /// patient info, or the last value the setter stored.
        /// </summary>
        private int patientId;

        /// <summary>
        /// Reading always refreshes from Common.Helper.PatientInfo, so the shared patient info
        /// takes precedence over a value assigned here; the request in ReloadData reads this
        /// getter, so it sends that shared id.
        /// </summary>
        public int PatientId
        {
            get
            {
                // Dereferences Common.Helper.PatientInfo directly, so it must be set before this
                // getter runs; InitSummaryInfo checks that before it starts a reload.
                patientId = Common.Helper.PatientInfo.id;
                return patientId;
            }
            set
            {
                // Comparing with the stored field skips a reload when the id is unchanged, so
                // assigning 42 twice in a row triggers one request, not two.
                if (patientId != value)
                {
                    patientId = value;
                    // ReloadData is async void and returns at its first await, so the setter does
                    // not wait for the data; the properties fill in later when the reply arrives.
                    ReloadData();
                }
            }
        }

        #region  DependencyProperty

        /// <summary>
        /// DependencyProperty
        /// 临床分类
        /// </summary>
        public static readonly DependencyProperty ClinicalClassificationProperty = DependencyProperty
            .Register("ClinicalClassification", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 临床分类
        /// </summary>
        public string ClinicalClassification
        {
            // The CLR wrappers here only forward to GetValue and SetValue; WPF bindings and styles
            // set values through the dependency property system directly, so logic added to one of
            // these setters would not run for them.
            get { return (string)GetValue(ClinicalClassificationProperty); }
            set { SetValue(ClinicalClassificationProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 医院地址
        /// </summary>
        public static readonly DependencyProperty ClinicAddressProperty = DependencyProperty
            .Register("ClinicAddress", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 医院地址
        /// </summary>
        public string ClinicAddress
        {
            get { return (string)GetValue(ClinicAddressProperty); }
            set { SetValue(ClinicAddressProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 账单地址
        /// </summary>
        public static readonly DependencyProperty BillingAddressProperty = DependencyProperty
            .Register("BillingAddress", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 账单地址
        /// </summary>
        public string BillingAddress
        {
            get { return (string)GetValue(BillingAddressProperty); }
            set { SetValue(BillingAddressProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 送货地址
        /// </summary>
        public static readonly DependencyProperty DeliveryAddressProperty = DependencyProperty
            .Register("DeliveryAddress", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 送货地址
        /// </summary>
        public string DeliveryAddress
        {
            get { return (string)GetValue(DeliveryAddressProperty); }
            set { SetValue(DeliveryAddressProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 主诉
        /// </summary>
        public static readonly DependencyProperty ChiefComplaintProperty = DependencyProperty
            .Register("ChiefComplaint", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 主诉
        /// </summary>
        public string ChiefComplaint
        {
            get { return (string)GetValue(ChiefComplaintProperty); }
            set { SetValue(ChiefComplaintProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 治疗目标
        /// </summary>
        public static readonly DependencyProperty TreatmentObjectiveProperty = DependencyProperty
            .Register("TreatmentObjective", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 治疗目标
        /// </summary>
        public string TreatmentObjective
        {
            get { return (string)GetValue(TreatmentObjectiveProperty); }
            set { SetValue(TreatmentObjectiveProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 治疗选项
        /// </summary>
        public static readonly DependencyProperty TreatmentOptionsProperty = DependencyProperty
            .Register("TreatmentOptions", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 治疗选项
        /// </summary>
        public string TreatmentOptions
        {
            get { return (string)GetValue(TreatmentOptionsProperty); }
            set { SetValue(TreatmentOptionsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 治疗弓
        /// </summary>
        public static readonly DependencyProperty TreatmentArchProperty = DependencyProperty
            .Register("TreatmentArch", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 治疗弓
        /// </summary>
        public string TreatmentArch
        {
            get { return (string)GetValue(TreatmentArchProperty); }
            set { SetValue(TreatmentArchProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 牙移动限制
        /// </summary>
        public static readonly DependencyProperty ToothMoveResctrictionsProperty = DependencyProperty
            .Register("ToothMoveResctrictions", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 牙移动限制
        /// </summary>
        public string ToothMoveResctrictions
        {
            get { return (string)GetValue(ToothMoveResctrictionsProperty); }
            set { SetValue(ToothMoveResctrictionsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 附件信息
        /// </summary>
        public static readonly DependencyProperty AttachmentInfoProperty = DependencyProperty
            .Register("AttachmentInfo", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 附件信息
        /// </summary>
        public string AttachmentInfo
        {
            get { return (string)GetValue(AttachmentInfoProperty); }
            set { SetValue(AttachmentInfoProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 矢状关系
        /// </summary>
        public static readonly DependencyProperty SagittalRelationshipProperty = DependencyProperty
            .Register("SagittalRelationship", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 矢状关系
        /// </summary>
        public string SagittalRelationship
        {
            get { return (string)GetValue(SagittalRelationshipProperty); }
            set { SetValue(SagittalRelationshipProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 左侧
        /// </summary>
        public static readonly DependencyProperty SagittalRelationShipLeftProperty = DependencyProperty
            .Register("SagittalRelationShipLeft", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 左侧
        /// </summary>
        public string SagittalRelationShipLeft
        {
            get { return (string)GetValue(SagittalRelationShipLeftProperty); }
            set { SetValue(SagittalRelationShipLeftProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 右侧
        /// </summary>
        public static readonly DependencyProperty SagittalRelationShipRightProperty = DependencyProperty
            .Register("SagittalRelationShipRight", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 右侧
        /// </summary>
        public string SagittalRelationShipRight
        {

            get { return (string)GetValue(SagittalRelationShipRightProperty); }
            set { SetValue(SagittalRelationShipRightProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 其他
        /// </summary>
        public static readonly DependencyProperty SagittalRelationShipOtherProperty = DependencyProperty
            .Register("SagittalRelationShipOther", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 其他
        /// </summary>
        public string SagittalRelationShipOther
        {
            get { return (string)GetValue(SagittalRelationShipOtherProperty); }
            set { SetValue(SagittalRelationShipOtherProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 深覆牙
        /// </summary>
        public static readonly DependencyProperty DeepOverbiteProperty = DependencyProperty
            .Register("DeepOverbite", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 深覆牙
        /// </summary>
        public string DeepOverbite
        {
            get { return (string)GetValue(DeepOverbiteProperty); }
            set { SetValue(DeepOverbiteProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 覆盖
        /// </summary>
        public static readonly DependencyProperty ToothCoverProperty = DependencyProperty
            .Register("ToothCover", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 覆盖
        /// </summary>
        public string ToothCover
        {
            get { return (string)GetValue(ToothCoverProperty); }
            set { SetValue(ToothCoverProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 中线
        /// </summary>
        public static readonly DependencyProperty MiddleLineProperty = DependencyProperty
            .Register("MiddleLine", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 中线
        /// </summary>
        public string MiddleLine
        {
            get { return (string)GetValue(MiddleLineProperty); }
            set { SetValue(MiddleLineProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 牙锁住
        /// </summary>
        public static readonly DependencyProperty ToothDentalLockProperty = DependencyProperty
            .Register("ToothDentalLock", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 牙锁住
        /// </summary>
        public string ToothDentalLock
        {
            get { return (string)GetValue(ToothDentalLockProperty); }
            set { SetValue(ToothDentalLockProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 间隙
        /// </summary>
        public static readonly DependencyProperty ToothSpaceProperty = DependencyProperty
            .Register("ToothSpace", typeof(string), typeof(InfomationSummary),
            new PropertyMetadata(null));
        /// <summary>
        /// 间隙
        /// </summary>
        public string ToothSpace
        {
            get { return (string)GetValue(ToothSpaceProperty); }
            set { SetValue(ToothSpaceProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 拥挤
        /// </summary>
        public static readonly DependencyProperty CrowdedProperty = DependencyProperty
            .Register("Crowded", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 拥挤
        /// </summary>
        public string Crowded
        {
            // This property and the ones after it are registered without metadata; for a string
            // dependency property the default is then null, the same as the explicit
            // PropertyMetadata(null) used above.
            get { return (string)GetValue(CrowdedProperty); }
            set { SetValue(CrowdedProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 上牙弓扩展
        /// </summary>
        public static readonly DependencyProperty CrowdedExpandArchUpperProperty = DependencyProperty
            .Register("CrowdedExpandArchUpper", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 上牙弓扩展
        /// </summary>
        public string CrowdedExpandArchUpper
        {
            get { return (string)GetValue(CrowdedExpandArchUpperProperty); }
            set { SetValue(CrowdedExpandArchUpperProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 上颊侧
        /// </summary>
        public static readonly DependencyProperty CrowdedBuccalSideUpperProperty = DependencyProperty
            .Register("CrowdedBuccalSideUpper", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 上颊侧
        /// </summary>
        public string CrowdedBuccalSideUpper
        {
            get { return (string)GetValue(CrowdedBuccalSideUpperProperty); }
            set { SetValue(CrowdedBuccalSideUpperProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 上邻面去釉前
        /// </summary>
        public static readonly DependencyProperty CrowdedIPRFrontUppwerProperty = DependencyProperty
            .Register("CrowdedIPRFrontUppwer", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 上邻面去釉前
        /// </summary>
        public string CrowdedIPRFrontUppwer
        {
            get { return (string)GetValue(CrowdedIPRFrontUppwerProperty); }
            set { SetValue(CrowdedIPRFrontUppwerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 上邻面去釉右后
        /// </summary>
        public static readonly DependencyProperty CrowdedRightBackUppwerProperty = DependencyProperty
            .Register("CrowdedRightBackUppwer", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 上邻面去釉右后
        /// </summary>
        public string CrowdedRightBackUppwer
        {
            get { return (string)GetValue(CrowdedRightBackUppwerProperty); }
            set { SetValue(CrowdedRightBackUppwerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 上邻面去釉左后
        /// </summary>
        public static readonly DependencyProperty CrowdedLeftBackUppwerProperty = DependencyProperty
            .Register("CrowdedLeftBackUppwer", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 上邻面去釉左后
        /// </summary>
        public string CrowdedLeftBackUppwer
        {
            get { return (string)GetValue(CrowdedLeftBackUppwerProperty); }
            set { SetValue(CrowdedLeftBackUppwerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 下牙弓扩展
        /// </summary>
        public static readonly DependencyProperty CrowdedExpandArchLowerProperty = DependencyProperty
            .Register("CrowdedExpandArchLower", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 下牙弓扩展
        /// </summary>
        public string CrowdedExpandArchLower
        {
            get { return (string)GetValue(CrowdedExpandArchLowerProperty); }
            set { SetValue(CrowdedExpandArchLowerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 下颊侧
        /// </summary>
        public static readonly DependencyProperty CrowdedBuccalSideLowerProperty = DependencyProperty
            .Register("CrowdedBuccalSideLower", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 下颊侧
        /// </summary>
        public string CrowdedBuccalSideLower
        {
            get { return (string)GetValue(CrowdedBuccalSideLowerProperty); }
            set { SetValue(CrowdedBuccalSideLowerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 下邻面去釉前
        /// </summary>
        public static readonly DependencyProperty CrowdedIPRFontLowerProperty = DependencyProperty
            .Register("CrowdedIPRFontLower", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 下邻面去釉前
        /// </summary>
        public string CrowdedIPRFontLower
        {
            get { return (string)GetValue(CrowdedIPRFontLowerProperty); }
            set { SetValue(CrowdedIPRFontLowerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 下邻面去釉右后
        /// </summary>
        public static readonly DependencyProperty CrowdedIPRRightBackLowerProperty = DependencyProperty
            .Register("CrowdedIPRRightBackLower", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 下邻面去釉右后
        /// </summary>
        public string CrowdedIPRRightBackLower
        {
            get { return (string)GetValue(CrowdedIPRRightBackLowerProperty); }
            set { SetValue(CrowdedIPRRightBackLowerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 下邻面去釉左后
        /// </summary>
        public static readonly DependencyProperty CrowdedIPRLeftBackLowerProperty = DependencyProperty
            .Register("CrowdedIPRLeftBackLower", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 下邻面去釉左后
        /// </summary>
        public string CrowdedIPRLeftBackLower
        {
            get { return (string)GetValue(CrowdedIPRLeftBackLowerProperty); }
            set { SetValue(CrowdedIPRLeftBackLowerProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 拔牙
        /// </summary>
        public static readonly DependencyProperty PullToothOutProperty = DependencyProperty
            .Register("PullToothOut", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 拔牙
        /// </summary>
        public string PullToothOut
        {
            get { return (string)GetValue(PullToothOutProperty); }
            set { SetValue(PullToothOutProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// 备注
        /// </summary>
        public static readonly DependencyProperty RemarksProperty = DependencyProperty
            .Register("Remarks", typeof(string), typeof(InfomationSummary));
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks
        {
            get { return (string)GetValue(RemarksProperty); }
            set { SetValue(RemarksProperty, value); }
        }

        #endregion 

        /// <summary>
        /// Builds the XAML tree; any exception from it is caught and passed to Common.Helper, so it
        /// does not propagate out of the constructor.
        /// </summary>
        public InfomationSummary()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (System.Net.WebException web)
            {
                // Stops in the debugger only when one is attached; in normal runs the exception
                // goes straight to the web-specific handler, and the general handler below takes
                // everything else.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Common.Helper.WebExceptionHandle(web);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Common.Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// 初始化总结信息
        /// </summary>
        public void InitSummaryInfo()
        {
            // No patient loaded yet: the summary is left as it is and no request is made.
            if (Common.Helper.PatientInfo == null)
                return;
            // Only positive ids are loaded; an id of 0 or below leaves every property unchanged.
            if (Common.Helper.PatientInfo.id > 0)
            {
                ReloadData();
            }
        }

        /// <summary>
        /// ReloadData
        /// </summary>
        public async void ReloadData()
        {
            // Returns before any network work when the local connection check fails; the user sees
            // the message looked up by key Msg_1032 and all properties keep their previous values.
            if (!Common.DAL.LocalConnectionStatus())
            {
                Common.Helper.MessageBox(Properties.Rs.GetStringValue("Msg_1032"));
                return;
            }

            // These two fields come from the main window's title-bar patient information, not from
            // the server reply, so they are updated even when the request below fails.
            var mainWindow = Common.Helper.GetMainWindow();
            ClinicAddress = mainWindow.VM.TitleBarVM.PatientInformatiom.work_hospital;
            ClinicalClassification = mainWindow.VM.TitleBarVM.PatientInformatiom.clinical_setting;

            Result res;
            try
            {
                var postClient = new System.Net.WebClient();

                // The request is identified to the server by a model header with the value
                // LoadPatientData.
                postClient.Headers.Add("model", "LoadPatientData");
                // The doubled braces and escaped quotes produce an outer JSON object whose data
                // member is a string that itself holds JSON; for patient 42 and language value L
                // the innermost text is id,42$language,L, with key and value joined by a comma and
                // the pairs joined by $.
                string requestBody = string.Format("{{\"data\":\"{{\\\"data\\\":\\\"id,{0}$language,{1}\\\"}}\"}}", this.PatientId, Common.DAL.GetLanguageType());
                // Posts the UTF-8 body to the configured URL plus /action without blocking the UI;
                // when called on the UI thread the await resumes there, which the dependency
                // property setters below require.
                var responseBytes = await postClient.UploadDataTaskAsync(new Uri(string.Format("{0}/action", Common.DAL.URL)), Encoding.UTF8.GetBytes(requestBody));
                string responseStr = Encoding.UTF8.GetString(responseBytes);
                // The reply is a Result envelope; only code 0 is treated as success, and any other
                // code goes to the error branch at the end.
                res = JsonConvert.DeserializeObject<Result>(responseStr);

                if (res.code == 0)
                {
                    // data holds a JSON array of sections; each element is turned back into text
                    // and parsed again as an array of string dictionaries, and each section is
                    // addressed by its fixed position in this array.
                    var arr = JsonConvert.DeserializeObject<object[]>(res.data.ToString());
                    // Billing and delivery addresses are the selected value of the first
                    // dictionary in sections 0 and 1.
                    this.BillingAddress = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[0].ToString()).First()["selected"];
                    this.DeliveryAddress = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[1].ToString()).First()["selected"];
                    // This local shadows the ChiefComplaint property; it holds the setting from
                    // section 16, while this.ChiefComplaint on the next line is the property.
                    var ChiefComplaint = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[16].ToString()).First()["setting"];
                    // Setting and the free input from section 17 are joined with a dash only when
                    // the setting is non-blank: setting A with input B gives A-B, a blank setting
                    // gives just B.
                    this.ChiefComplaint = string.Format("{0}{1}{2}", ChiefComplaint, (string.IsNullOrWhiteSpace(ChiefComplaint) ? "" : "-"), JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[17].ToString()).First()["input"]);
                    this.TreatmentObjective = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[18].ToString()).First()["selected"];
                    // From here on each section is checked for null or empty before use, so a
                    // section with no dictionaries leaves its property at its previous value
                    // rather than clearing it.
                    Dictionary<string, string>[] dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[2].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        // Treatment options take only the selected value of the first dictionary,
                        // unlike the joined sections that follow.
                        this.TreatmentOptions = dicArray.First()["selected"];
                    }
                    // Section 3 is joined in full, so every non-empty value across its
                    // dictionaries appears in TreatmentArch.
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[3].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.TreatmentArch = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[4].ToString());
                    // Sections 4, 5, 11 and 13 carry a comma list under checker in their first
                    // dictionary; it is regrouped into lines by FormatCheckedItems before the
                    // dictionaries are joined, so the joined text contains those line breaks.
                    if (dicArray != null && dicArray.Length > 0 && dicArray[0] != null && dicArray[0].Keys.Contains("checker"))
                    {
                        // The regrouped text replaces the original entry in place; a null or empty
                        // checker becomes null, which ResolveDictionaryArray then skips.
                        dicArray[0]["checker"] = FormatCheckedItems(dicArray[0]["checker"]);
                    }
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.ToothMoveResctrictions = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[5].ToString());
                    if (dicArray != null && dicArray.Length > 0 && dicArray[0] != null && dicArray[0].Keys.Contains("checker"))
                    {
                        dicArray[0]["checker"] = FormatCheckedItems(dicArray[0]["checker"]);
                    }
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.AttachmentInfo = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[6].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        // Section 6 is read by key rather than joined; the indexer throws
                        // KeyNotFoundException for any of right, left, select, type, gap,
                        // gapNumber, occlusal or routineNumber that is absent, and the general
                        // catch below then handles it.
                        var model = dicArray[0];
                        this.SagittalRelationShipRight = model["right"];
                        this.SagittalRelationShipLeft = model["left"];
                        // Each part is added only when its leading key is non-empty: select S,
                        // empty type, gap G with gapNumber 2 and empty occlusal give S - G:2.
                        var other = string.Format("{0}{1}{2}{3}",
                            string.IsNullOrEmpty(model["select"]) ? string.Empty : model["select"],
                            string.IsNullOrEmpty(model["type"]) ? string.Empty : string.Format(" - {0}", model["type"]),
                            string.IsNullOrEmpty(model["gap"]) ? string.Empty : string.Format(" - {0}:{1}", model["gap"], model["gapNumber"]),
                            string.IsNullOrEmpty(model["occlusal"]) ? string.Empty : string.Format(" - {0}:{1}", model["occlusal"], model["routineNumber"]));
                        // When every part is empty the result is stored as null rather than as an
                        // empty string.
                        this.SagittalRelationShipOther = string.IsNullOrEmpty(other) ? null : other;
                    }
                    // Section 8 feeds DeepOverbite and section 7 feeds ToothCover; the sections
                    // are read out of position order here, so this pairing of index and property
                    // has to be kept when editing.
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[8].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.DeepOverbite = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[7].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.ToothCover = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    // Sections 9 and 10 are joined as they are, without checker regrouping.
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[9].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.MiddleLine = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[10].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.ToothDentalLock = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[11].ToString());
                    if (dicArray != null && dicArray.Length > 0 && dicArray[0] != null && dicArray[0].Keys.Contains("checker"))
                    {
                        dicArray[0]["checker"] = FormatCheckedItems(dicArray[0]["checker"]);
                    }
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.ToothSpace = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    // Section 12 is copied key by key into the ten crowding properties, upper arch
                    // first, then lower; as with section 6, each of these keys must be present.
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[12].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        var model = dicArray[0];
                        this.CrowdedExpandArchUpper = model["upper_ExpandArch"];
                        this.CrowdedBuccalSideUpper = model["upper_BuccalSide"];
                        this.CrowdedIPRFrontUppwer = model["upper_IPRFront"];
                        this.CrowdedRightBackUppwer = model["upper_RightBack"];
                        this.CrowdedLeftBackUppwer = model["upper_LeftBack"];
                        this.CrowdedExpandArchLower = model["lower_ExpandArch"];
                        this.CrowdedBuccalSideLower = model["lower_BuccalSide"];
                        this.CrowdedIPRFontLower = model["lower_IPRFront"];
                        this.CrowdedIPRRightBackLower = model["lower_RightBack"];
                        this.CrowdedIPRLeftBackLower = model["lower_LeftBack"];
                    }
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[13].ToString());
                    if (dicArray != null && dicArray.Length > 0 && dicArray[0] != null && dicArray[0].Keys.Contains("checker"))
                    {
                        dicArray[0]["checker"] = FormatCheckedItems(dicArray[0]["checker"]);
                    }
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.PullToothOut = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                    // Section 14 becomes Remarks; section 15 and anything past 18 are not read by
                    // this method.
                    dicArray = JsonConvert.DeserializeObject<Dictionary<string, string>[]>(arr[14].ToString());
                    if (dicArray != null && dicArray.Length > 0)
                    {
                        this.Remarks = ResolveDictionaryArray(dicArray, string.Empty);
                    }
                }
                else
                {
                    // A non-zero code shows the message for key Msg_1036 and logs it together with
                    // the server's msg text; no summary property besides the two title-bar fields
                    // is changed.
                    Common.Helper.MessageBox(Properties.Rs.GetStringValue("Msg_1036"));
                    Common.Helper.Log(Properties.Rs.GetStringValue("Msg_1036"), res.msg);
                }
            }
            catch (System.Net.WebException web)
            {
                // Network failures are logged with their stack trace and then passed to the
                // web-specific handler; because the method is async void, no caller can observe an
                // exception, so it has to be handled here.
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Common.Helper.Log(web.StackTrace, web.Message);
                Common.Helper.WebExceptionHandle(web);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // Any other failure, including a bad index into the section array or a missing
                // dictionary key while parsing, is logged and handed to the general handler;
                // properties set before the failure keep their new values.
                Common.Helper.Log(ex.StackTrace, ex.Message);
                Common.Helper.ExceptionHandle(ex);
            }
        }
        /// <summary>
        /// 转换字符串
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string FormatCheckedItems(string text)
        {
            // Rebuilds a comma list so that items sharing the part before the first dot stay on
            // one line: 1.a,1.b,2.c becomes a carriage return, 1.a 1.b, another carriage return,
            // then 2.c, each item trimmed and followed by a space.
            var result = string.Empty;
            // Null or empty input returns null rather than an empty string, so the caller's
            // checker entry becomes null.
            if (string.IsNullOrEmpty(text))
                return null;
            // Empty pieces from doubled or trailing commas are dropped before grouping.
            var items = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var last = items.First();
            // The first item always starts a new line, so a non-empty result always begins with a
            // carriage return.
            result += "\r" + last.Trim() + " ";
            for (var i = 1; i < items.Length; i++)
            {
                // Each item is compared only with the one before it, so a new line starts wherever
                // the key changes: 1.a,2.b,1.c gives three lines, not two.
                if (GetGroupKey(last) != GetGroupKey(items[i]))
                {
                    result += "\r";
                }
                result += items[i].Trim() + " ";
                last = items[i];
            }
            return result;
        }
        /// <summary>
        /// 取分组前缀
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetGroupKey(string value)
        {
            // Returns the text before the first dot after trimming: 3.2 gives 3, and a value with
            // no dot is its own key.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            value = value.Trim();
            // RemoveEmptyEntries drops an empty leading part, so .5 gives 5 rather than an empty
            // key.
            return value.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).First();
        }
        /// <summary>
        /// 转换字典数组为字符串
        /// </summary>
        /// <param name="dicArray"></param>
        /// <returns></returns>
        public string ResolveDictionaryArray(Dictionary<string, string>[] dicArray, string message)
        {
            // The result is built up from an empty string, and the values from every dictionary in
            // the array are accumulated into it.
            message = string.Empty;
            for (int i = 0; i < dicArray.Length; i++)
            {
                var dic = dicArray[i];
                // Null dictionaries are skipped without adding a separator.
                if (dic == null)
                    continue;
                // A carriage return separates one dictionary's text from the next, but only once
                // something has been written, so leading null or all-empty dictionaries add no
                // blank line.
                if (string.IsNullOrEmpty(message))
                {
                    message = string.Empty;
                }
                else
                {
                    message += "\r";
                }
                // count numbers only the non-empty values of the current dictionary: values X, Y,
                // Z give X / Y, a carriage return, then Z, so values are paired two per line.
                var count = 0;
                foreach (var item in dic)
                {
                    if (string.IsNullOrEmpty(item.Value))
                        continue;
                    message += item.Value;
                    // Every second non-empty value ends a line instead of getting a slash
                    // separator.
                    if (++count % 2 == 0)
                    {
                        message += "\r";
                        continue;
                    }
                    //查看是否为最后一条数据
                    var lastKV = dic.Last();
                    // The slash is left out only after the dictionary's last entry; when that last
                    // entry's value is empty, the value before it still ends with the slash.
                    if (lastKV.Key != item.Key)
                    {
                        message += " / ";
                    }
                }
            }
            // An array whose dictionaries are all null or hold only empty values returns an empty
            // string, not null.
            return message;
        }

        #region Eventm Handler

        /// <summary>
        /// 关闭【病例页面】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing only clears IsSummaryOn on the main window's viewer model; no property of
            // this control is reset here.
            Common.Helper.GetMainWindow().VM.DentureViewerVM.IsSummaryOn = false;
        }

        #endregion
    }
}
