using cymeTo.SkullMeasurements.Common;

namespace cymeTo.SkullMeasurements.Enums
{
    /// <summary>
    /// 测量项目类型枚举值
    /// </summary>
    public enum MeasureItemTypes
    {
        /// <summary>
        /// SNA（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_SNA_DG")]
        SNA_dg,

        /// <summary>
        /// SNB（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_SNB_DG")]
        SNB_dg,

        /// <summary>
        /// ANB（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_ANB_DG")]
        ANB_dg,

        /// <summary>
        /// U1-NA（mm）
        /// </summary>
        [LocalizableDescription("MeasureItems_U1NA_MM")]
        U1_NA_mm,

        /// <summary>
        /// U1-NA（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_U1NA_DG")]
        U1_NA_dg,

        /// <summary>
        /// L1-NB（mm）
        /// </summary>
        [LocalizableDescription("MeasureItems_L1NB_MM")]
        L1_NB_mm,

        /// <summary>
        /// L1-NB（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_L1NB_DG")]
        L1_NB_dg,

        /// <summary>
        /// U1-L1（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_U1L1_DG")]
        U1_L1_dg,

        /// <summary>
        /// U1-SN（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_U1SN_DG")]
        U1_SN_dg,

        /// <summary>
        /// Go-GN-SN（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_GOGNSN_DG")]
        GoGn_Sn_dg,

        /// <summary>
        /// 纵轴与S-N直线的夹角 AxisY-SN
        /// </summary>
        [LocalizableDescription("MeasureItems_AXISY_DG")]
        AxisY_dg,

        /// <summary>
        /// FMA（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_FMA_DG")]
        FMA_dg,

        /// <summary>
        /// IMPA（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_IMPA_DG")]
        IMPA_dg,

        /// <summary>
        /// FMIA（度）
        /// </summary>
        [LocalizableDescription("MeasureItems_FMIA_DG")]
        FMIA_dg,

        /// <summary>
        /// 未定义
        /// </summary>
        None
    }
}
