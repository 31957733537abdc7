/*
 * Horizontal rectangular attachment that adds a three-way subtype to the rectangle base.
 * Construction and the attachability check both defer entirely to the standard attachment logic.
 */
using cyleLio.Extensions;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments.Traditional.Linear;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Model.Attachments.Traditional.Standard.Rectangle
{
    public class HorizontalRectAttachmentBlockRef : RectangleAttachmentBlockRef
    {

        /// <summary>
        /// CutedgeHRect is the zero value, so every new instance starts with it until CurrentType
        /// is set.
        /// </summary>
        public enum HRectType
        {
            CutedgeHRect = 0,
            NormalHRect,
            GingivaHRect
        }


        HRectType cType;
        public HRectType CurrentType
        {
            get { return cType; }
            set
            {
                // The notification fires only on a real change, so assigning the same value again
                // raises nothing.
                if (cType != value)
                {
                    cType = value;
                    this.OnPropertyChanged(nameof(CurrentType));
                }
            }
        }

        public HorizontalRectAttachmentBlockRef(Entity entityRefed, AttachmentSizeType size, Transformation t, string blockName)
            : base(entityRefed, size, t, blockName)
        {

        }

        public override bool IsAttachableChecker(ToothBlockReference tbr)
        {
            return base.IsAttachableChecker(tbr);
        }
    }
}
