using cymeTo.ClinicalDiagnosis.Commons;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// 口腔卫生
    /// </summary>
    public enum OralHygiene
    {
        /// <summary>
        /// 无
        /// </summary>
        [LocalizableDescription("ClinicalItem_None")]
        None,

        /// <summary>
        /// 较好
        /// </summary>
        [LocalizableDescription("Periodontal_OralHygiene_Better")]
        Better,

        /// <summary>
        /// 一般
        /// </summary>
        [LocalizableDescription("Periodontal_OralHygiene_General")]
        General,

        /// <summary>
        /// 差
        /// </summary>
        [LocalizableDescription("Periodontal_OralHygiene_Poor")]
        Poor
    }
}
