/*
 * A serializable block reference that can create its own block: the second constructor runs
 * AddBlock before the base constructor, so the block is registered under blockName by the time it
 * is referenced with the identity transformation.
 */
using System;
using devDept.Eyeshot.Entities;
using cyleLio.Core;
using devDept.Geometry;

namespace cyleLio.Model
{
    [Serializable()]
    public class ToothSuperBlockReference : BlockReference
    {
        public ToothSuperBlockReference(Transformation t, string blockName):base(t,blockName)
        {
         
        }

        /// <summary>
        /// Registers the entities as the block blockName (replacing one of that name) and refers to it
        /// untransformed.
        /// </summary>
        public ToothSuperBlockReference(string blockName, devDept.Eyeshot.BlockDictionary blocks, System.Collections.Generic.List<Entity> entities)
            : this(new Identity(), AddBlock(blockName, blocks, entities))
        {
        }

        private static string AddBlock(string blockName, devDept.Eyeshot.BlockDictionary blocks, System.Collections.Generic.List<Entity> entities)
        {
            devDept.Eyeshot.Block block = new devDept.Eyeshot.Block();
            block.Entities.AddRange(entities);
            // Removing first means an existing block of that name is replaced instead of being
            // added twice; the returned name feeds the base constructor.
            if (blocks.ContainsKey(blockName))
                blocks.Remove(blockName);
            blocks.Add(blockName, block);
            return blockName;
        }
    }
}
