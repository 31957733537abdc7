/*
 * Lists four clinical tooth states, each tagged with a Description string equal to its numeric
 * value.
 */
using System.ComponentModel;

namespace cymeTo.MethodAlgorithm
{
    public enum ClinicalType
    {
        [Description("0")]
        Normal = 0,
        [Description("1")]
        Prosthesis = 1,
        [Description("2")]
        Absence = 2,
        [Description("3")]
        Eruption = 3
    }
}
