/*
 * Pairs two Tooth objects with a cut quantity, ordering them so tooth1 never has the higher index.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cymeTo.MethodAlgorithm
{
    public class SliceCut
    {
        public double cutQuantity;
        public Tooth tooth1;
        public Tooth tooth2;
        public SliceCut(Tooth tooth1, Tooth tooth2, double cutQuantity)
        {
            // With equal indices the else branch runs, so the second argument becomes tooth1.
            if (tooth1.index < tooth2.index)
            {
                this.tooth1 = tooth1;
                this.tooth2 = tooth2;
            }
            else
            {
                this.tooth1 = tooth2;
                this.tooth2 = tooth1;
            }
            this.cutQuantity = cutQuantity;
        }
    }
}
