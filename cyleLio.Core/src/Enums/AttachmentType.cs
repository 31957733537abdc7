namespace cyleLio.Core.Enums
{
    /// <summary>
    ///     静态附件类型：临床平均形状、优化附件、直线切出；
    ///     临床平均：Clinical average
    ///     优化附件：Optimized
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        ///     临床平均形状（Clinical average Actually is Standard Bulge）
        /// </summary>
        StandardBulge,

        /// <summary>
        ///     优化附件
        /// </summary>
        OptimizationBulge,

        /// <summary>
        ///     直线切出
        /// </summary>
        LinearCutout
    }
}
