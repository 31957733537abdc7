using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Algorithm3D.Model;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Block reference that also keeps the arch curve it was built for.
    /// </summary>
    public class ArchBlockReference : BlockReference,IEntity
    {
        public Arch Arch;

        public ArchBlockReference(Transformation t,string blockName,Arch curve):base(t,blockName)
        {
            this.Arch = curve;
        }


    }
}
