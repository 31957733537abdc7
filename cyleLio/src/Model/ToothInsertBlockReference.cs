/*
 * Adds no behavior to BlockReference; the constructor only passes the transformation and block
 * name through.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;

namespace cyleLio.Model
{
    public class ToothInsertBlockReference : devDept.Eyeshot.Entities.BlockReference
    {
        public ToothInsertBlockReference(Transformation t, string blockName):base(t,blockName)
        {

        }
    }
}
