namespace cyleLio.Model
{
    /// <summary>
    /// 牙齿附属实体类型
    /// </summary>
    public enum ToothAppendagesType
    {
        /// <summary>
        /// 牙齿序号
        /// </summary>
        NumberMarker,
        /// <summary>
        /// 附件实体
        /// </summary>
        Attachment
    }
}
