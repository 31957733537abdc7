using cymeTo.ClinicalDiagnosis.Commons;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// None means the item was not recorded, which is distinct from Normal (no pain found); both
    /// carry separate description keys, so keep None first as the default value.
    /// </summary>
    public enum Pain
    {
        /// <summary>
        /// 无
        /// </summary>
        [LocalizableDescription("ClinicalItem_None")]
        None,

        /// <summary>
        /// 正常
        /// </summary>
        [LocalizableDescription("TemporalJoint_Pain_None")]
        Normal,

        /// <summary>
        /// 颞下颌关节
        /// </summary>
        [LocalizableDescription("TemporalJoint_Pain_TMJ")]
        TMJ,

        /// <summary>
        /// 肌 
        /// </summary>
        [LocalizableDescription("TemporalJoint_Pain_Muscle")]
        Muscle
    }
}
