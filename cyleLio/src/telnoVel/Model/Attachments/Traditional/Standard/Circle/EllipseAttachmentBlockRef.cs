/*
 * Attachment block reference that also records an ellipse shape, horizontal, circular or vertical,
 * and raises a change notification when that shape changes.
 */
using cyleLio.Common;

namespace telnoVel.Model.Attachments.Traditional.Standard.Circle
{
    public class EllipseAttachmentBlockRef : cyleLio.Model.Attachments.Traditional.Standard.StandardAttachmentBlockRef
    {
        private EllipseType currentEllipseType;


        public EllipseType CurrentEllipseType
        {
            get => currentEllipseType;
            set
            {
                // Comparing first means that assigning the current value again raises no
                // notification.
                if (currentEllipseType != value)
                {
                    currentEllipseType = value;
                    OnPropertyChanged(nameof(CurrentEllipseType));
                }
            }
        }

        public EllipseAttachmentBlockRef(devDept.Eyeshot.Entities.Entity entityRefed, AttachmentSizeType size, devDept.Geometry.Transformation t, string blockName) : base(entityRefed, size, t, blockName)
        {
        }
        public enum EllipseType
        {
            HEllipse,
            Circle,
            VEllipse
        }


    }
}
