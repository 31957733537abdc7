namespace cymeTo.Core.Model
{
    /// <summary>
    /// 国家
    /// </summary>
    public enum Country
    {
        //无
        None,
        //中国
        China,
        //智利
        Chile,
    }
}
