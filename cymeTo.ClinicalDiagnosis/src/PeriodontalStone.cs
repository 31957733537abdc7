using cymeTo.ClinicalDiagnosis.Commons;

namespace cymeTo.ClinicalDiagnosis
{
    /// <summary>
    /// 牙结石
    /// </summary>
    public enum PeriodontalStone
    {
        /// <summary>
        /// 无
        /// </summary>
        [LocalizableDescription("ClinicalItem_None")]
        None,

        /// <summary>
        /// 无
        /// </summary>
        [LocalizableDescription("Periodontal_PeriodontalStone_None")]
        Normal,

        /// <summary>
        /// 所有牙齿为齿垢1-3度
        /// </summary>
        [LocalizableDescription("Periodontal_PeriodontalStone_AnteriorTeeth")]
        AnteriorTeeth,

        /// <summary>
        /// 除前牙外的牙齿1度齿垢
        /// </summary>
        [LocalizableDescription("Periodontal_PeriodontalStone_PosteriorTeethOne")]
        PosteriorTeethOne,

        /// <summary>
        /// 除前牙外的2度及以上齿垢
        /// </summary>
        [LocalizableDescription("Periodontal_PeriodontalStone_PosteriorTwo")]
        PosteriorTeethTwo,

        /// <summary>
        /// 除前牙外的3度及以上齿垢
        /// </summary>
        [LocalizableDescription("Periodontal_PeriodontalStone_PosteriorThree")]
        PosteriorTeethThree
    }
}
