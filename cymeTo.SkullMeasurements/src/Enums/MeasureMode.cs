namespace cymeTo.SkullMeasurements.Enums
{
    /// <summary>
    /// 标志点绘制模式
    /// </summary>
    public enum MeasureMode
    {
        /// <summary>
        /// 无模式状态
        /// </summary>
        None,

        /// <summary>
        /// 测距模式
        /// </summary>
        MeasureDistance,

        /// <summary>
        /// 测角模式
        /// </summary>
        MeasureAngle,

        /// <summary>
        /// 结果验证模式
        /// </summary>
        CheckResult
    }
}
