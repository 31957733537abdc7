/*
 * Block reference type that marks manipulator geometry for the hit tests in ManipulatorBase; its
 * Visible property simply passes through to the base property.
 */
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Core.Model
{
  public  class ManipulatorBlockReference : BlockReference
    {
        public new bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public ManipulatorBlockReference(Transformation transformation, string blockName) : base(transformation, blockName)
        {
             
        }
    }
}
