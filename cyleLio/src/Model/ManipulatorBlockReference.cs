/*
 * A BlockReference subclass that only forwards its transformation and block name to the base
 * constructor.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Model
{
    public class ManipulatorBlockReference : BlockReference
    {
        public ManipulatorBlockReference(Transformation transformation, string blockName)
            : base(transformation, blockName)
        {
        }

    }
}
