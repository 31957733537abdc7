namespace cymeTo.Core.ExtException
{
    /// <summary>
    /// Known failures of the gingiva generation, reported to the user by kind.
    /// </summary>
    public enum KnownExceptionType
    {
        // 牙齿网格为空或无数据
        DataError,
        // 牙齿边界无法排成闭环
        BoundSortError,
        // 牙齿边界无法分割
        BoundSplitError,
        // 牙龈边界无效
        GingivalBoundry,
    }
}
