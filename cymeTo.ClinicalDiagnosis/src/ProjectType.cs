/*
 * Distinguishes design projects from check projects; Design is the default value zero.
 */
namespace cymeTo.ClinicalDiagnosis
{
    public enum ProjectType
    {
        Design,
        Check
    }
}
