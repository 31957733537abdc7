/*
 * Small shared pieces for the view models: property-change names, tooth number conversion, two
 * logging wrappers over Helper.Log, and fixed attachment and folder names. ToothHelper holds the
 * only conversion logic; the logging classes forward a single call to Helper.Log, and the rest are
 * constants.
 */
using System;
using cyleLio.Common;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 工具栏等视图模型发出的属性变更名（与绑定的属性名一致）
    /// </summary>
    public static class StringNodes
    {
        public const string Property_IsHistoryEnabled = "IsHistoryEnabled";
        public const string Property_ApproveOcclusVisibility = "ApproveOcclusVisible";
        public const string Property_ApproveLastStepVisibility = "ApproveLastStepVisible";
        public const string Property_ApproveCheckPlanVisibity = "ApprovePlanVisible";
        public const string Property_ApprovePatientPlanVisibity = "PatientApprovePlanVisible";
    }

    /// <summary>
    /// 牙号换算
    /// </summary>
    public class ToothHelper
    {
        /// <summary>
        /// The class has no state, so this single instance can be shared.
        /// </summary>
        public static readonly ToothHelper Instance = new ToothHelper();

        /// <summary>
        /// 牙号（"01".."32"）或 FDI 牙号（"1.8".."4.8"）换成 1..32 的序号
        /// </summary>
        public int NumAndFDINumConverter(string num)
        {
            // An empty string also throws ArgumentNullException, not just null.
            if (string.IsNullOrEmpty(num))
                throw new ArgumentNullException("num");
            // A three-character string with a dot in the middle, such as "1.8", is treated as an
            // FDI number and converted first. Anything else goes straight to Convert.ToInt32, so
            // "01" gives 1 and non-numeric text throws FormatException.
            if (num.Length == 3 && num[1] == '.')
                num = cyleLio.Core.Model.ToothBaseBlockReference.ConvertFDINumToNum(num);
            return Convert.ToInt32(num);
        }
    }

    /// <summary>
    /// 严重错误的日志标记
    /// </summary>
    public static class LogHeplper
    {
        public static void WriteCritical()
        {
            // The entry's message is the local time at the moment of logging, to the second.
            Helper.Log("Critical", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    /// <summary>
    /// 出错流程：记下流程名与编号
    /// </summary>
    public static class SusFlowHelper
    {
        public static void StartFlow(string flowName, int code)
        {
            // The code is logged as its decimal text under the flow name.
            Helper.Log(flowName, code.ToString());
        }
    }

    /// <summary>
    /// 优化附件的种类编号（块名 "牙号-编号..." 的第二段）
    /// </summary>
    public static class AttachmentLibrary
    {
        public const string O_ID = "O";
        public const string MD_ID = "MD";
        public const string ANGUL_ID = "ANGUL";
        public const string BOK_ID = "BOK";
        public const string TYPE_A_ID = "A";
        public const string TYPE_B_ID = "B";
        public const string TYPE_BT_ID = "BT";
    }

    /// <summary>
    /// 附件名；标准附件名为 "类型-种类"（BuildStandardAttachment 按 '-' 拆开，种类见 Helper.Attachment_*）
    /// </summary>
    public static class AttachmentNames
    {
        public const string M3Attachment = "M3-CutedgeH";
        public const string F1Attachment = "F1-TriangleR";
        public const string J1Attachment = "J1-VerticalEllipse";
        public const string R1Attachment = "R1-TriangleV";
        public const string Plus1Attachment = "Plus1-LingualU";
        public const string Increase1ooFlatSurAttName = "Increase1ooFlatSur-TriangleU";
        public const string Cutout = "Cutout";
        public const string XA_Curve_152 = "XA_Curve_152";
        public const string XBLimitStop_150 = "XBLimitStop_150";
    }

    /// <summary>
    /// 病例目录下的固定名称
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 分段牙龈（每步上下颌 STL）所在的子目录
        /// </summary>
        public const string PatientPartGingivaFolderName = "GingivaPart";
    }
}
