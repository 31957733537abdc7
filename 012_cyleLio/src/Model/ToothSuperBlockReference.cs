using System;
using devDept.Eyeshot.Entities;
using cyleLio.Core;
using devDept.Geometry;

namespace cyleLio.Model
{
    /// <summary>
    /// Marked serializable; it only passes its transform and block name to the base.
    /// </summary>
    [Serializable()]
    public class ToothSuperBlockReference : BlockReference
    {
        public ToothSuperBlockReference(Transformation t, string blockName):base(t,blockName)
        {
         
        }
    }
}
