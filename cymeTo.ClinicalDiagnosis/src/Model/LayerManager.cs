/*
 * Two static string fields holding layer names; each value equals its field name.
 */
namespace cymeTo.ClinicalDiagnosis.Model
{
    public static class LayerManager
    {
        public static string MalorRelationshipLayer = "MalorRelationshipLayer";
        public static string IncisorCoverLayer = "IncisorCoverLayer";
    }
}
