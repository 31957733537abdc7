/*
 * Rebuilds dental attachment objects for the editor's viewport and turns them into step records.
 * BuildStandardAttachment splits a dash-separated base name to find a mesh file, loads it into a
 * new viewport block, and wraps it in a rectangle or ellipse block reference.
 * CreateAttachmentFromInfo turns a stored attachment record into a live block reference. It finds
 * the target tooth by number, then sends the record to the template, standard or linear builder
 * according to its type. LoadingAttachmentsFromOutside runs AddAttachmentFromOutside over a whole
 * list of records. GenerateStepAttachment goes the other way, copying a live attachment into a
 * step record tied to the plan's newest step.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Model.Attachments.Traditional.Standard.Rectangle;
using telnoVel.Model.Attachments.Traditional.Standard.Circle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Core.Model.StepAttachment GenerateStepAttachment(AttachmentBaseBlockRef attachment)
        {
            // Size and type enums are stored as their integer values. AddedStepId is read from the
            // last entry of Plan.Steps, so the plan must hold at least one step or the index
            // throws.
            return new Core.Model.StepAttachment()
            {
                Id = attachment.Id,
                Name = attachment.Name,
                BlockName = attachment.BlockName,
                AttachmentSize = (int)attachment.CurrentSizeType,
                AttachmentType = (int)attachment.Type,
                TargetNum = attachment.TargetNum,
                Transformation = attachment.Transformation,
                AddedStepId = this.Plan.Steps[this.Plan.Steps.Count - 1].Id,
                NewAttachment = attachment.NewAttachment,
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StandardAttachmentBlockRef BuildStandardAttachment(string attBaseName, string attBlockName, ToothBlockReference tbr, AttachmentSizeType size, Transformation trans)
        {
            // The base name must contain at least two non-empty dash-separated parts, or indexing
            // split[1] throws. For "A-B-C", typeName is "A", attType is "B", and the side folder
            // comes from tooth number plus "B".
            string[] split = attBaseName.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            string typeName = split[0], attType = split[1], side = GetAttachementName(tbr.Num, split[1]), sizeName = string.Empty;

            switch (size)
            {
                case AttachmentSizeType.TwoMillimeter:
                    sizeName = cyleLio.Common.Helper.Attachment_TwoMillimeter;
                    break;
                case AttachmentSizeType.ThreeMillimeter:
                    sizeName = cyleLio.Common.Helper.Attachment_ThreeMillimeter;
                    break;
                case AttachmentSizeType.FourMillimeter:
                    sizeName = cyleLio.Common.Helper.Attachment_FourMillimeter;
                    break;
                case AttachmentSizeType.FiveMillimeter:
                    sizeName = cyleLio.Common.Helper.Attachment_FiveMillimeter;
                    break;
            }

            // Path layout is <model root>\<type>\<base name>[\<side>]\<size>.dae; the side folder
            // is left out when GetAttachementName returns null or empty. A size outside the four
            // handled cases leaves sizeName empty, so the file name becomes "\.dae".
            string fileName = $@"{ATTA_MODEL_PATH}\{typeName}\{attBaseName}" + (string.IsNullOrEmpty(side) ? string.Empty : $@"\{side}") + $@"\{sizeName}.dae";
            // When no block name is given, one is built from the prefix, base name, size name,
            // tooth number and a fresh GUID. The GUID keeps each generated name distinct. A stored
            // name is reused so a reloaded attachment keeps its earlier block name.
            string name = string.IsNullOrEmpty(attBlockName)
                ? string.Concat(cyleLio.Utilities.BlockNameManager.AttachBlockPreName, attBaseName, sizeName, tbr.Num, Guid.NewGuid().ToString())
                : attBlockName;

            Mesh entity = GetAttachmentMesh(fileName);
            // byParent makes the mesh take its colour from the block reference that shows it, so
            // the material set at the end of this method decides how it looks.
            entity.ColorMethod = colorMethodType.byParent;
            Block newBlock = new Block();
            newBlock.Entities.Add(entity);
            // The block is registered under the name before the reference is built, so the
            // reference created below with the same name points to this mesh.
            ActiveViewportLayout.Blocks.Add(name, newBlock);

            // The chain below picks the reference class and its subtype from attType alone.
            // Several attType values lead to the same class and subtype, for example three of them
            // to a normal horizontal rectangle.
            StandardAttachmentBlockRef attachment = null;
            if (attType == cyleLio.Common.Helper.Attachment_CutedgeH)
            {
                attachment = new HorizontalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = HorizontalRectAttachmentBlockRef.HRectType.NormalHRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_LingualU)
            {
                attachment = new HorizontalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = HorizontalRectAttachmentBlockRef.HRectType.CutedgeHRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_TriangleU)
            {
                attachment = new HorizontalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = HorizontalRectAttachmentBlockRef.HRectType.GingivaHRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_TriangleR)
            {
                attachment = new VerticalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = VerticalRectAttachmentBlockRef.VRectType.NormalVRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_VerticalDistal)
            {
                attachment = new VerticalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = VerticalRectAttachmentBlockRef.VRectType.DistalVRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_LingualH)
            {
                attachment = new VerticalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = VerticalRectAttachmentBlockRef.VRectType.MesialVRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_VerticalEllipse)
            {
                attachment = new EllipseAttachmentBlockRef(entity, size, trans, name) { CurrentEllipseType = EllipseAttachmentBlockRef.EllipseType.VEllipse, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_TriangleV)
            {
                attachment = new EllipseAttachmentBlockRef(entity, size, trans, name) { CurrentEllipseType = EllipseAttachmentBlockRef.EllipseType.HEllipse, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_MesialV)
            {
                attachment = new HorizontalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = HorizontalRectAttachmentBlockRef.HRectType.NormalHRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_LingualOcclusal)
            {
                attachment = new HorizontalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = HorizontalRectAttachmentBlockRef.HRectType.NormalHRect, TargetNum = tbr.Num };
            }
            else if (attType == cyleLio.Common.Helper.Attachment_DistalV)
            {
                attachment = new VerticalRectAttachmentBlockRef(entity, size, trans, name) { CurrentType = VerticalRectAttachmentBlockRef.VRectType.DistalVRect, TargetNum = tbr.Num };
            }

            // Name is set to the dash-separated base name, while the block name passed to the
            // constructor keeps the unique name. CreateAttachmentFromInfo later reads that base
            // name back and passes it in as attBaseName.
            attachment.MaterialName = cyleLio.Common.Helper.Attachment_Normal;
            attachment.Name = attBaseName;
            return attachment;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadingAttachmentsFromOutside(List<cyleLio.Core.Model.Attachment> attachmentInfos)
        {
            // Records are handled one at a time in list order by AddAttachmentFromOutside.
            attachmentInfos.ForEach(AddAttachmentFromOutside);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AttachmentBaseBlockRef CreateAttachmentFromInfo(cyleLio.Core.Model.Attachment stepAttachment)
        {
            AttachmentBaseBlockRef attachmentBaseBlockRef = null;
            try
            {
                string name = stepAttachment.Name;
                string blockName = stepAttachment.BlockName;
                Transformation strans = stepAttachment.Transformation;
                // Entities that are not tooth references give a null number and never match.
                // SingleOrDefault throws if two teeth share the number, and the catch below turns
                // that into a null result.
                Entity ttr = ActiveViewportLayout.Entities.SingleOrDefault(e => (e as ToothBlockReference)?.Num == stepAttachment.TargetNum);
                if (ttr == null)
                {
                    // A missing tooth returns null straight away without going through the
                    // exception handler.
                    return null;
                }

                ToothBlockReference tooth = ttr as ToothBlockReference;
                AttachmentType atype = (AttachmentType)stepAttachment.AttachmentType;
                switch (atype)
                {
                    case AttachmentType.OptimizationBulge:
                        // Optimization bulges come from a key template lookup, while standard
                        // bulges are rebuilt from the stored base name and block name. Both use
                        // the stored size and transformation.
                        attachmentBaseBlockRef = FindKeyAttachmentTemplateAndSetProperty(blockName, name, (AttachmentSizeType)stepAttachment.AttachmentSize, strans, tooth);
                        break;
                    case AttachmentType.StandardBulge:
                        attachmentBaseBlockRef = BuildStandardAttachment(name, blockName, tooth, (AttachmentSizeType)stepAttachment.AttachmentSize, strans);
                        break;
                    case AttachmentType.LinearCutout:
                        LinearAttachmentBlockRef linearAttachment = null;
                        // The linear builder returns its result through the out parameter, using
                        // the stored cutout geometry (center, offset, width, height, labial flag
                        // and start and end points).
                        LinearAttachmentDropped(tooth, name, out linearAttachment, stepAttachment.CutoutCenter, stepAttachment.Offet, stepAttachment.Width, stepAttachment.Height, stepAttachment.IsLabial, stepAttachment.Start, stepAttachment.End);
                        if (linearAttachment == null)
                        {
                            // A null linear result is turned into an exception, so it goes through
                            // the same handler and null return as any other failure.
                            throw new System.Exception("There is not target tooth");
                        }

                        attachmentBaseBlockRef = linearAttachment;
                        break;
                }

                // The stored Id is copied back so the rebuilt attachment keeps its identity.
                // Reloaded attachments are locked against moving. They are shown only when their
                // tooth is visible and the global attachment toggle is on.
                attachmentBaseBlockRef.Id = stepAttachment.Id;
                attachmentBaseBlockRef.CanMoved = false;
                attachmentBaseBlockRef.Visible = tooth.Visible && IsAttachmentOn;
                return attachmentBaseBlockRef;
            }
            catch (Exception exce)
            {
                // Any failure is passed to the shared handler and the method returns null, so
                // callers must expect null both here and when the tooth is missing.
                cyleLio.Common.Helper.ExceptionHandle(exce);
            }

            return null;
        }
    }
}
