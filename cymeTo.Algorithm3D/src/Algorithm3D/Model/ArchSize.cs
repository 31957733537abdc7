namespace cymeTo.Algorithm3D.Model
{
    /// <summary>
    /// 牙弓的大小
    /// </summary>
    public enum ArchSize
    {
        /// <summary>
        /// 小牙弓
        /// </summary>
        small,
        /// <summary>
        /// 中等牙弓
        /// </summary>
        medium,
        /// <summary>
        /// 大牙弓
        /// </summary>
        large
    }
}
