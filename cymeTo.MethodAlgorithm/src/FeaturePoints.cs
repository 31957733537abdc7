/*
 * Holds the key strings for tooth landmarks. Function looks a key up in a tooth's featurePoints
 * and uses the value found as an index into that tooth's Vertices; it skips teeth that lack the
 * key.
 */
namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 牙齿地标特征点名称：Tooth.featurePoints 的键，Measurement 与 Function 按这些键读取特征点
    /// </summary>
    public static class FeaturePoints
    {
        public const string FacialAxisPoint = "FAPoint";
        public const string MesialPoint = "mesialPoint";
        public const string DistalPoint = "distalPoint";
        public const string CutEdgeCenterPoint = "cutEdgeCenterPoint";
        public const string RootResistanceCenter = "rootResistanceCenter";
        public const string MalorDistalCuspPoint = "distalCuspPoint";
        public const string MalorMesialCuspPoint = "mesialCuspPoint";
    }
}
