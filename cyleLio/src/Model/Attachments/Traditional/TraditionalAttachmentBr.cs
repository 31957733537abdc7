/*
 * Abstract base shared by the traditional attachment types. It adds no members and forwards the
 * referenced entity, transformation and block name to the attachment base.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Extensions;
using cyleLio.Common;
using cyleLio.Core;
using cymeTo.Core;
using cymeTo.MeshAlgorithm;
using System.Windows;

namespace cyleLio.Model.Attachments.Traditional
{
    /// <summary>
    ///  传统附件的基类
    /// </summary>
    public abstract class TraditionalAttachmentBr : AttachmentBaseBlockRef
    {
        public TraditionalAttachmentBr(Entity entityRef, Transformation t, string blockName) : base(entityRef, t, blockName)
        {
        }
    }
}
