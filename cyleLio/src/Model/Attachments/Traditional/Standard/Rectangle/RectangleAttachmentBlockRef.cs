/*
 * Rectangle-shaped base for the horizontal and vertical variants; it only passes its constructor
 * arguments through to the standard attachment.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;

namespace cyleLio.Model.Attachments.Traditional.Standard.Rectangle
{
    public class RectangleAttachmentBlockRef : StandardAttachmentBlockRef
    {
        public RectangleAttachmentBlockRef(Entity entityRefed, AttachmentSizeType size, Transformation t, string blockName) : base(entityRefed, size, t, blockName)
        {
        }
    }
}
