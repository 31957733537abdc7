/*
 * Derived BlockReference that carries an Arch model alongside its geometry.
 */
using devDept.Eyeshot.Entities;

namespace cyleLio.Manipulation.Arch
{
    public class ArchBlockReference : BlockReference, IEntity
    {
        public cymeTo.Algorithm3D.Model.Arch Arch;
    }
}
