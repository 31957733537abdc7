/*
 * Holds a nested list of doubles and a list of ints together.
 */
using System.Collections.Generic;

namespace cymeTo.MethodAlgorithm.Method
{
    internal class LUDecomp
    {
        public List<List<double>> LU;
        public List<int> P;
        public LUDecomp(List<List<double>> lu, List<int> p)
        {
            // Keeps the caller's list references, so no copy is made.
            LU = lu;
            P = p;
        }
    }
}
