namespace cymeTo.SkullMeasurements.Model
{
    /// <summary>
    /// The numbers are fixed explicitly, so a new entry must take an unused value rather than shift
    /// the existing ones. None is 0 and means no landmark.
    /// </summary>
    public enum MeasureType
    {
        None = 0,

        /// <summary>
        /// 鼻根点
        /// </summary>
        Saddle = 1,

        /// <summary>
        /// 前鼻棘点
        /// </summary>
        Nasal = 2,

        /// <summary>
        /// 蝶耳点
        /// </summary>
        Ear = 3,

        /// <summary>
        /// 上齿槽凹点
        /// </summary>
        UpperSlot = 4,

        /// <summary>
        /// 上中切牙切缘点
        /// </summary>
        UpperIncisor = 5,

        /// <summary>
        /// 上中切牙根点
        /// </summary>
        UpperRoot = 6,

        /// <summary>
        /// 上中切牙牙尖点
        /// </summary>
        UpperCusp = 7,

        /// <summary>
        /// 眶点
        /// </summary>
        Orbital = 8,

        /// <summary>
        /// 下齿槽凹点
        /// </summary>
        LowerSlot = 9,

        /// <summary>
        /// 下中切牙切缘点
        /// </summary>
        LowerIncisor = 10,

        /// <summary>
        /// 下中切牙根点
        /// </summary>
        LowerRoot = 11,

        /// <summary>
        /// 颏前点
        /// </summary>
        Chin = 12,

        /// <summary>
        /// 下颌角点
        /// </summary>
        LowerAngle = 13,

        /// <summary>
        /// 上中切牙牙槽骨点
        /// </summary>
        AlveolarBone = 14
    }
}
