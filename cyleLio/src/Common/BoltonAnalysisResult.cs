/*
 * Plain data holder for a Bolton analysis result: two excess values and an array of tooth widths,
 * each kept in a private field behind a property whose accessors are marked not to be inlined.
 */
using System.Runtime.CompilerServices;
namespace cyleLio.Common
{
    public class BoltonAnalysisResult
    {
        private double mandibularExcess33;

        public double MandibularExcess33
        {
            // NoInlining stops the JIT from inlining these accessors, so each get and set stays a
            // real method call.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mandibularExcess33;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mandibularExcess33 = value;
            }
        }

        private double mandibularExcess66;
        public double MandibularExcess66
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mandibularExcess66;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mandibularExcess66 = value;
            }
        }

        private double[] toothWidths;
        public double[] ToothWidths
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return toothWidths;
            }
            // The setter stores the array reference as given, with no copy and no length check, so
            // later changes to the caller's array show through ToothWidths.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                toothWidths = value;
            }
        }
    }
}
