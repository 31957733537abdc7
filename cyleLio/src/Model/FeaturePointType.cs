namespace cyleLio.Model
{
    /// <summary>
    /// 特征点类型
    /// </summary>
    public enum FeaturePointType
    {
        /// <summary>
        /// Default member is spelled Defualt; it is zero and means no specific feature point.
        /// </summary>
        Defualt,

        /// <summary>
        /// 牙尖点
        /// </summary>
        FacialAxisPoint,

        /// <summary>
        /// 近中点
        /// </summary>
        MesialPoint,

        /// <summary>
        /// 远中点
        /// </summary>
        DistalPoint,

        /// <summary>
        /// 切端中心点
        /// </summary>
        CutEdgeCenterPoint,

        /// <summary>
        /// 龈缘中心点
        /// </summary>
        GingivaEdgeCenterPoint,

        /// <summary>
        /// 牙根中心点
        /// </summary>
        RootResistanceCenterPoint,

        /// <summary>
        /// 磨牙近中点
        /// </summary>
        MolarMesialCuspPoint,

        /// <summary>
        /// 磨牙远中点
        /// </summary>
        MolarDistalCuspPoint,
        /// <summary>
        /// 弓形拟合点
        /// </summary>
        ArchFitPoint,
        /// <summary>
        /// 牙尖点（弓线计算用）
        /// </summary>
        ArchCenterPoint
    }
}
