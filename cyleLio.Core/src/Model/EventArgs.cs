/*
 * Defines event argument types that each carry one affected object. Three cover an attachment that
 * was modified, added or removed, and three cover a cutting in the same three cases. Each stores
 * its object in a settable property that the constructor assigns.
 */
using System;

namespace cyleLio.Core.Model
{
    public class AttachmentModifiedEventArgs : EventArgs
    {
        public AttachmentBase Attachment { get; set; }
        public AttachmentModifiedEventArgs(AttachmentBase attachment)
        {
            this.Attachment = attachment;
        }
    }

    public class AttachmentAddedEventArgs : EventArgs
    {
        public AttachmentBase Attachment { get; set; }
        /// <summary>
        /// The constructor parameter named tooth is the attachment that gets stored in Attachment.
        /// </summary>
        public AttachmentAddedEventArgs(AttachmentBase tooth)
        {
            this.Attachment = tooth;
        }
    }

    public class AttachmentRemovedEventArgs : EventArgs
    {
        public AttachmentBase Attachment { get; set; }
        public AttachmentRemovedEventArgs(AttachmentBase attachment)
        {
            this.Attachment = attachment;
        }
    }

    public class CuttingModifiedEventArgs : EventArgs
    {
        public CuttingBase Cutting { get; set; }
        public CuttingModifiedEventArgs(CuttingBase cutting)
        {
            this.Cutting = cutting;
        }
    }

    public class CuttingAddedEventArgs : EventArgs
    {
        public CuttingBase Cutting { get; set; }
        public CuttingAddedEventArgs(CuttingBase cutting)
        {
            this.Cutting = cutting;
        }
    }

    public class CuttingRemovedEventArgs : EventArgs
    {
        public CuttingBase Cutting { get; set; }
        public CuttingRemovedEventArgs(CuttingBase cutting)
        {
            this.Cutting = cutting;
        }
    }
}
