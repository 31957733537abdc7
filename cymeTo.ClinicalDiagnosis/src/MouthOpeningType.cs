using cymeTo.ClinicalDiagnosis.Commons;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// 张口类型
    /// </summary>
    public enum MouthOpeningType
    {
        /// <summary>
        /// 无
        /// </summary>
        [LocalizableDescription("ClinicalItem_None")]
        None,

        /// <summary>
        /// 正常
        /// </summary>
        [LocalizableDescription("FunctionCheck_MouseOpeningType_Normal")]
        Normal,

        /// <summary>
        /// 偏斜 - 左
        /// </summary>
        [LocalizableDescription("FunctionCheck_MouseOpeningType_Left")]
        Left,

        /// <summary>
        /// 偏斜 - 右
        /// </summary>
        [LocalizableDescription("FunctionCheck_MouseOpeningType_Right")]
        Right
    }
}
