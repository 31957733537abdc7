/*
 * Removes attachments from the editor viewport and builds new attachment block references from OBJ
 * model templates on disk. GetAttachmentObj takes a snapshot of an attachment's identity, size,
 * type and local frame. ClearAttachment first detaches the attachment from its tooth, the first
 * treatment step, the entity list, the block table and the manipulator list, and only then can use
 * that snapshot to push an undo record. FindKeyAttachmentTemplateAndSetProperty reads the tooth
 * number and kind id from a block definition name and picks the block reference class and model
 * file for that kind. GetAttachmentMesh loads each model file under attachmentModelLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Optimization;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Windows;
using cyleLio.Windows.Controls;
using cymeTo.Core;
using cymeTo.Core.Extensions;
using cymeTo.UndoRedoManager;

using Point3D = devDept.Geometry.Point3D;
using Transformation = devDept.Geometry.Transformation;
using Vector3D = devDept.Geometry.Vector3D;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        /// <summary>
        /// Builds the record used for undo: it copies the flags, ids, names, the size and type
        /// enums as ints, and the local origin, axes and transformation through DeepClone and
        /// Clone. The caller supplies the status, and ClearAttachment passes 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AttachmentObj GetAttachmentObj(AttachmentBaseBlockRef attachmentBase, int status)
        {
            var result = new AttachmentObj();

            var ret = new AttachmentObj
            {
                CanMoved = attachmentBase.CanMoved,
                Status = status,
                NewAttachment = attachmentBase.NewAttachment,
                Atta = new Attachment
                {
                    Id = attachmentBase.Id,
                    BlockName = attachmentBase.BlockName,
                    TargetNum = attachmentBase.TargetNum,
                    Name = attachmentBase.Name,
                    AttachmentSize = (int)attachmentBase.CurrentSizeType,
                    AttachmentType = (int)attachmentBase.Type,

                    Position = attachmentBase.LocalOriginal.DeepClone(),
                    LocalAxisX = attachmentBase.LocalAxisX.DeepClone(),
                    LocalAxisY = attachmentBase.LocalAxisY.DeepClone(),
                    LocalAxisZ = attachmentBase.LocalAxisZ.DeepClone(),
                    Transformation = attachmentBase.Transformation.Clone() as Transformation
                },
            };

            // Only cutout references have a center point, so CutoutCenter is filled just for them
            // and left as Attachment initializes it for every other kind.
            if (attachmentBase is CutoutBlockReference)
            {
                ret.Atta.CutoutCenter = (attachmentBase as CutoutBlockReference).CenterPoint.DeepClone(); //切片中心
            }
            result = ret;
            return result;
        }

        /// <summary>
        /// Fully detaches one attachment and can record the removal for undo. SingleOrDefault
        /// throws if more than one tooth in the viewport holds the attachment, and the null check
        /// throws if none does, so nothing is removed in either case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAttachment(AttachmentBaseBlockRef attachmentBase, bool push = false, bool apply = false)
        {
            var linkedDentition = ActiveViewportLayout.Entities.SingleOrDefault(a => a is ToothBlockReference && ((ToothBlockReference)a).AttachmentSet.Contains(attachmentBase)) as ToothBlockReference;
            if (linkedDentition == null)
                throw new Exception("The Attachment's Step is not exists");

            // Unhooked first so the removed attachment no longer calls back into this view model.
            attachmentBase.PositionChanged -= AttachmentBase_PositionChanged;

            if (linkedDentition.AttachmentSet.Count > 0)
            {
                linkedDentition.AttachmentSet.Remove(attachmentBase);
                // Only the first plan step is searched. The record with the same Id moves to
                // DelAttachmentList, and the loop stops right after removing it, so the enumerator
                // never advances over the changed collection.
                var step = Plan.Steps.First() as DentalTreatmentStep;
                foreach (var e in step.Attachments)
                {
                    if (e.Id.Equals(attachmentBase.Id))
                    {
                        DelAttachmentList.Add(e);
                        step.Attachments.Remove(e);
                        break;
                    }
                }
            }

            // A cutout's own manipulator is buried before its entity leaves the viewport.
            if (attachmentBase is CutoutBlockReference)
                (attachmentBase as CutoutBlockReference).BuryManipulator();

            ActiveViewportLayout.Entities.Remove(attachmentBase);
            BuryManipulator();

            // The block definition is removed by the attachment's BlockName, guarded so a missing
            // name is not an error.
            if (ActiveViewportLayout.Blocks.ContainsKey(attachmentBase.BlockName))
                ActiveViewportLayout.Blocks.Remove(attachmentBase.BlockName);

            // Every manipulator whose target has the same TargetNum is buried and removed. The
            // index-- recheck covers the element that shifts into the freed slot: if entries 0 and
            // 1 both match, removing 0 sets index to -1, the loop brings it back to 0, and the
            // former entry 1 is checked there.
            for (int index = 0; index < AttachmentManipulators.Count; index++)
            {
                if (attachmentBase.TargetNum == AttachmentManipulators[index].Target.TargetNum)
                {
                    AttachmentManipulators[index].Bury();
                    AttachmentManipulators.RemoveAt(index);
                    index--;
                }
            }

            ActiveViewportLayout.Invalidate();

            // Without push no undo record is made and the removal is final.
            if (push == false)
                return;
            // The snapshot is taken after removal with status 0 and is pushed with
            // ToothAttachmentCancelOperation as its handler and an empty description.
            var ret = GetAttachmentObj(attachmentBase, 0);
            if (apply == false)
            {
                UndoRedoManager.Instance().Push<AttachmentObj>(ToothAttachmentCancelOperation, ret, "");
                return;
            }
            UndoRedoManager.Instance().Push<AttachmentObj>(ToothAttachmentCancelOperation, ret, "");
        }

        /// <summary>
        /// Returns "[H" plus a group number for ids starting with "LB" or "FA", and an empty string
        /// for any other id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAttachementName(string toothNumber, string id)
        {
            var ret = id;

            // Ids shorter than two characters give an empty name.
            if (ret.Length < 2)
                return string.Empty;

            // Only the two-character prefix is compared, so "LB12" is checked as "LB".
            if (ret.Length > 2)
                ret = ret.Substring(0, 2);

            if (ret.Equals("LB") || ret.Equals("FA"))
            {
                // Teeth are grouped in eights: tooth "17" gives (17 - 1) / 8 + 1 = 3, so the name
                // is "[H3", and tooth "8" gives 7 / 8 + 1 = 1.
                var n = (toothNumber.ToInt32() - 1) / 8 + 1;
                return "[H" + n;
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates an optimized attachment reference whose kind comes from the block definition
        /// name. Splitting on '-' drops empty parts, so "21--X" still yields tooth "21" and id "X".
        /// A name with fewer than two parts throws when sz[1] is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OptimizedAttachmentBlockRef FindKeyAttachmentTemplateAndSetProperty(string blockdefinitionname, 
            string modelname, 
            AttachmentSizeType type, Transformation transformation, ToothBlockReference param)
        {
            if (blockdefinitionname == null)
                throw new ArgumentNullException(nameof(blockdefinitionname));

            var sz = blockdefinitionname.Split(new char[1] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            var toothNumber = sz[0];
            var id = sz[1];
            var local = string.Empty;

            OptimizedAttachmentBlockRef attac;
            string path;
            Mesh metal;
            // Most kinds load the model file "<toothNumber>_<id>/<modelname>_<size>.obj" under
            // ATTA_MODEL_PATH.
            switch (id)
            {
                case AttachmentLibrary.O_ID:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.O_ID + "/" + modelname + "_" +
                            GetAttType(type) + ".obj";
                    var mesh_O = GetAttachmentMesh(local);
                    attac = new OverbiteAttachmentBlockReference(new Identity(), blockdefinitionname, param);
                    attac.AssociatedWithOriginalMesh(mesh_O, ActiveViewportLayout);
                    break;


                //mesial distal distance  default
                case AttachmentLibrary.MD_ID:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.MD_ID + "/" + modelname + "_" +
                            GetAttType(type) + ".obj";
                    var mesh_MD = GetAttachmentMesh(local);
                    attac = new MesialDistalRotationAttachmentBlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(mesh_MD, ActiveViewportLayout);
                    break;

                case AttachmentLibrary.ANGUL_ID:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.ANGUL_ID + "/" + modelname + "_" +
                            GetAttType(type) + ".obj";
                    var mesh_ANG = GetAttachmentMesh(local);
                    // Unlike the other kinds, this constructor receives only the tooth's Num, not
                    // the tooth reference.
                    attac = new AngulationRootControlAttachmentBlockReference(new Identity(), blockdefinitionname,
                        param.Num);
                    attac.AssociatedWithOriginalMesh(mesh_ANG, ActiveViewportLayout);
                    break;

                case AttachmentLibrary.BOK_ID:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.BOK_ID + "/" + modelname + "_" +
                            GetAttType(type) + ".obj";
                    var mesh_BOK = GetAttachmentMesh(local);
                    attac = new OverturnRootControlAttachmentBlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(mesh_BOK, ActiveViewportLayout);
                    break;

                // This kind always loads the default (3 mm) size file, whatever size was requested.
                case AttachmentLibrary.TYPE_A_ID:
                    path = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.TYPE_A_ID + "/"
                           + modelname + "_" + GetAttType(AttachmentSizeType.ThreeMillimeter) +
                           ".obj";
                    metal = GetAttachmentMesh(path);

                    attac = new ExtrusionAttachmentTypeABlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(metal, ActiveViewportLayout);
                    break;

                // TYPE_B names are told apart by their last character, the proximal or distal
                // code. Both branches build the same class from the same path, and a name ending
                // in neither code is not handled by these two cases.
                case AttachmentLibrary.TYPE_B_ID when blockdefinitionname.Last<char>() == Attachment.BASE_PROXIMAL_CODE:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.TYPE_B_ID + "/" + modelname +
                            "_" +
                            GetAttType(type) + ".obj";
                    var mesh_MA = GetAttachmentMesh(local);
                    attac = new ExtrusionAttachmentTypeBBlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(mesh_MA, ActiveViewportLayout);
                    break;

                case AttachmentLibrary.TYPE_B_ID when blockdefinitionname.Last<char>() == Attachment.BASE_DISTAL_CODE:
                    local = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.TYPE_B_ID + "/" + modelname +
                            "_" +
                            GetAttType(type) + ".obj";
                    var mesh_MB = GetAttachmentMesh(local);
                    attac = new ExtrusionAttachmentTypeBBlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(mesh_MB, ActiveViewportLayout);
                    break;

                case "AT":
                    throw new Exception("未实现该附件!!!");
                // Like TYPE_A, this kind always loads the default (3 mm) model.
                case AttachmentLibrary.TYPE_BT_ID:
                    path = ATTA_MODEL_PATH + "/" + toothNumber + "_" + AttachmentLibrary.TYPE_BT_ID + "/" + modelname + "_" +
                           GetAttType(AttachmentSizeType.ThreeMillimeter) + ".obj";
                    metal = GetAttachmentMesh(path);
                    attac = new ExtrusionAttachmentTypeBBlockReference(new Identity(), blockdefinitionname,
                        param);
                    attac.AssociatedWithOriginalMesh(metal, ActiveViewportLayout);

                    break;
                // Any other id throws, so callers get an exception rather than a null reference.
                default:
                    throw new Exception("附件类型出错!!!");
            }
            // A null transformation keeps the one set from new Identity() in the constructor.
            if (transformation != null)
                attac.Transformation = transformation;

            // The entity name is the whole block definition name, suffix included.
            attac.Name = blockdefinitionname;
            return attac;
        }

        /// <summary>
        /// Loads one OBJ file and returns its first entity as a Mesh. The `as` cast gives null if
        /// that entity is not a Mesh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mesh GetAttachmentMesh(string path)
        {
            Entity entity;
            // The lock lets only one thread read a model through the shared viewport at a time.
            lock (attachmentModelLock)
            {
                var readOBJ = new ReadOBJ(File.OpenRead(path), Mesh.edgeStyleType.Sharp);
                // DoWork runs the reader on the viewport, and Entities is read only after it
                // returns.
                ActiveViewportLayout.DoWork(readOBJ);
                entity = readOBJ.Entities[0];
                if (entity == null)
                    throw new Exception("读取附件文件出错!!!");
            }

            return entity as Mesh;
        }

    }
}
