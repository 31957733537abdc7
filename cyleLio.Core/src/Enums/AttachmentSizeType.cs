namespace cyleLio.Core.Enums
{
    /// <summary>
    /// Values are not in size order: ThreeMillimeter is 0, FourMillimeter 1, FiveMillimeter 2,
    /// TwoMillimeter 3.
    /// </summary>
    public enum AttachmentSizeType
    {
        /// <summary>
        /// 直径3毫米
        /// </summary>
        ThreeMillimeter,

        /// <summary>
        /// 直径4毫米
        /// </summary>
        FourMillimeter,

        /// <summary>
        /// 直径5毫米
        /// </summary>
        FiveMillimeter,

        /// <summary>
        /// 直径2毫米
        /// </summary>
        TwoMillimeter
    }
}
