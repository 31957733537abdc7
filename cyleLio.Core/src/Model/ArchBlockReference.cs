/*
 * An Eyeshot block reference that keeps the Arch passed to its constructor alongside the usual
 * transformation and block name.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Algorithm3D.Model;

namespace cyleLio.Core.Model
{
    public class ArchBlockReference : BlockReference,IEntity
    {
        public cymeTo.Algorithm3D.Model.Arch Arch;

        public ArchBlockReference(Transformation t,string blockName,cymeTo.Algorithm3D.Model.Arch curve):base(t,blockName)
        {
            this.Arch = curve;
        }


    }
}
