/*
 * Vertical rectangular attachment with a distal, normal or mesial subtype. Sizing, tooth targeting
 * and automatic fitting are inherited unchanged from the standard attachment.
 */
using cyleLio.Extensions;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments.Traditional.Linear;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Model.Attachments.Traditional.Standard.Rectangle
{
    public class VerticalRectAttachmentBlockRef : RectangleAttachmentBlockRef
    {
        /// <summary>
        /// DistalVRect is the zero value, so it is the subtype of every newly built instance.
        /// </summary>
        public enum VRectType
        {
            DistalVRect = 0,
            NormalVRect,
            MesialVRect
        }


        VRectType cType;
        public VRectType CurrentType
        {
            get { return cType; }
            set
            {
                // Equal values are ignored, so listeners only hear actual changes.
                if (cType != value)
                {
                    cType = value;
                    this.OnPropertyChanged(nameof(CurrentType));
                }
            }
        }


        public VerticalRectAttachmentBlockRef(Entity entityRefed, AttachmentSizeType size, Transformation t, string blockName)
            : base(entityRefed, size, t, blockName)
        {

        }
    }
}
