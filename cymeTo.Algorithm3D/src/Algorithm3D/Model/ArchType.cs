namespace cymeTo.Algorithm3D.Model
{
    public enum ArchType
    {
        ArchDraw,//画平台上牙齿分布的线
        /// <summary>
        /// Used to remove adjustment 2 from a plan.
        /// </summary>
        ArchSimulate,//模拟牙弓，用于除去方案调整2
        ArchBata,
        /// <summary>
        /// StandardArch builds its reference arches from the sampled point outlines.
        /// </summary>
        power,
    }
}
