namespace cymeTo.SkullMeasurements.Enums
{
    /// <summary>
    /// 骨骼特征点类型
    /// </summary>
    public enum StandardMeasurePointType
    {
        /// <summary>
        /// 鼻根点
        /// </summary>
        SaddlePoint,

        /// <summary>
        /// 前鼻棘点
        /// </summary>
        NasalPoint,

        /// <summary>
        /// 蝶耳点
        /// </summary>
        EarPoint,

        /// <summary>
        /// 上齿槽凹点
        /// </summary>
        UpperSlotPoint,

        /// <summary>
        /// 上中切牙切缘点
        /// </summary>
        UpperIncisorPoint,

        /// <summary>
        /// 上中切牙根点
        /// </summary>
        UpperRootPoint,

        /// <summary>
        /// 上中切牙牙尖点
        /// </summary>
        UpperCuspPoint,

        /// <summary>
        /// 眶点
        /// </summary>
        OrbitalPoint,

        /// <summary>
        /// 下齿槽凹点
        /// </summary>
        LowerSlotPoint,

        /// <summary>
        /// 下中切牙切缘点
        /// </summary>
        LowerIncisorPoint,

        /// <summary>
        /// 下中切牙根点
        /// </summary>
        LowerRootPoint,

        /// <summary>
        /// 颏前点
        /// </summary>
        ChinPoint,

        /// <summary>
        /// 下颌角点
        /// </summary>
        LowerAnglePoint
    }
}
