/*
 * Wraps tooth geometry into a named block and returns a hidden, unselectable reference to it that
 * records whether the tooth is in the upper or lower jaw. Both builders make the geometry take its
 * colour from the reference, register the block under SUPER_ plus the given number, and place the
 * reference with the identity transformation. The jaw comes from a tooth number: above 16 is
 * Lower, 16 or below is Upper.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    public class SuperToothBlockReference : BlockReference, IEntity
    {
        /// <summary>
        /// 牙齿实体所在坐标的Z轴为Half.传来个实体的Z坐标，保存在SuperBlockReference中，判断是上牙还是下牙
        /// </summary>
        private DentalUpperLowerKind dentalLocation;
        public DentalUpperLowerKind DentalLocation { get { return dentalLocation; } }

        public SuperToothBlockReference(devDept.Geometry.Transformation t, string blockName, DentalUpperLowerKind dentalLocation)
            : base(t, blockName)
        {
            this.dentalLocation = dentalLocation;
        }

        public SuperToothBlockReference(BlockReference another, DentalLeftRightKind dentalLocation)
            : base(another) { }

        private const float depthRange=0.001f;
        /// <summary>
        /// The first entity must be a ToothBase, since its Num decides the jaw; for example Num 17
        /// gives Lower and 16 gives Upper. The number argument only names the block.
        /// </summary>
        public static  SuperToothBlockReference BuildSuperToothBlockReference(string number,BlockDictionary blockDictionary, IList<Entity> entities)
        {
            foreach (Entity ent in entities)
            {
                // byParent makes each tooth use the reference's colour, which itself follows its
                // layer.
                ent.ColorMethod =devDept.Eyeshot.Entities.colorMethodType.byParent;
            }

            //然后将这个颜色的牙齿记录填入字典中
            Block neiBlk = new Block();
            neiBlk.Entities.AddRange(entities);
            // The key, for example SUPER_12, is the name by which the reference finds its block.
            string key = "SUPER_" + number;
            blockDictionary.Add(key, neiBlk);

            var firstEntity = entities.First() as ToothBase;
            DentalUpperLowerKind dulk;

            dulk = cymeTo.Core.Extensions.StringExtensions.ToInt32(firstEntity.Num) > 16 ? DentalUpperLowerKind.Lower : DentalUpperLowerKind.Upper;

            devDept.Geometry.Transformation tranNei = new devDept.Geometry.Identity();
            BlockReference brNei = new SuperToothBlockReference(tranNei, key, dulk)
            {
                ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer,
                Selectable = false,
                Visible = false,
            };

            return (SuperToothBlockReference)brNei;
        }

        /// <summary>
        /// Same as the list overload, but for a single surface, and the jaw comes from the number
        /// argument instead of a tooth's Num.
        /// </summary>
        public static SuperToothBlockReference BuildSuperToothBlockReference(string number, BlockDictionary blockDictionary, Surface ent)
        {
            ent.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byParent;

            //然后将这个颜色的牙齿记录填入字典中
            Block neiBlk = new Block();
            neiBlk.Entities.Add(ent);
            string key = "SUPER_" + number;
            blockDictionary.Add(key, neiBlk);

            var dulk = cymeTo.Core.Extensions.StringExtensions.ToInt32(number) > 16 ? DentalUpperLowerKind.Lower : DentalUpperLowerKind.Upper;

            devDept.Geometry.Transformation tranNei = new devDept.Geometry.Identity();
            BlockReference brNei = new SuperToothBlockReference(tranNei, key, dulk)
            {
                ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer,
                Selectable = false,
                Visible = false,
            };

            return (SuperToothBlockReference)brNei;
        }
    }
}
