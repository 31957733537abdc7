/*
 * Keeps the undo and redo records for attachments in the denture editor, and takes a snapshot of
 * the teeth for IPR edits. Adding or removing an attachment rebuilds it from a stored
 * AttachmentObj or clears it from the active viewport. Each of those steps then writes a log entry
 * through Plan.Record, using the localized name and category that GetAttachmentName returns. Axis
 * and move edits take two calls that share the attachmentUndoRecord field. An Undo_ method
 * captures the state before the edit, and the matching Redo_ method adds the state after it and
 * pushes the record onto the UndoRedoManager singleton. UndoIPROperation stores the local axes of
 * every unselected tooth and pushes them all as one record.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Windows;
using cyleLio.Model.Attachments;
using cyleLio.Windows.Controls;
using cyleLio.Properties;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using cymeTo.Core.Extensions;
using cymeTo.UndoRedoManager;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 修改模式下的ViewModel
    /// </summary>
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region Methods


        #region Attachments

        /// <summary>
        /// Undo相关. 添加一个附件
        /// </summary>
        /// <param name="a"></param>
        private void Redo_AddedAttachment(AttachmentObj a)
        {
            int length;
            string attaName;

            // Builds a new attachment entity from the stored info instead of reusing an old
            // reference. The NewAttachment and CanMoved flags are then copied from the record, so
            // the recreated attachment has the same flag values as the stored one.
            var attachment = CreateAttachmentFromInfo(a.Atta);
            attachment.NewAttachment = a.NewAttachment;
            attachment.CanMoved = a.CanMoved;
            // The second argument is passed as null here, so any caller-specific context that
            // AddAttachment accepts is left out during redo.
            AddAttachment(attachment, null);

            // The out value goes into the variable named length, but what it holds is the category
            // code from GetAttachmentName's switch.
            attaName = GetAttachmentName(attachment.Name, out length);

            // Passing true logs this as an addition. Undo_AddedAttachment writes the matching
            // entry with false.
            Plan.Record.GenerateAttachmentComments(attachment.TargetNum, (int)attachment.CurrentSizeType, attaName, true, length);
        }

        /// <summary>
        /// Undo相关. 删除一个附件
        /// </summary>
        /// <param name="a"></param>
        private void Undo_AddedAttachment(AttachmentObj a)
        {
            int length;
            string attaName;

            // Finds the live entity by the Id stored in the record. SingleOrDefault throws if two
            // attachment references share that Id.
            var list = ActiveViewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList();
            var attaRef = list.Where(p => p.Id == a.Atta.Id).SingleOrDefault();
            // The entity is cleared first and its name and category are read afterwards. Both
            // reads use the reference that is already held, not a new lookup.
            ClearAttachment(attaRef, false, false);
            attaName = GetAttachmentName(attaRef.Name, out length);

            # region _UserLog_

            Plan.Record.GenerateAttachmentComments(attaRef.TargetNum, (int)attaRef.CurrentSizeType, attaName, false, length);

            # endregion _UserLog_
        }

        /// <summary>
        /// 获取附件名称
        /// </summary>
        /// <param name="attaName"></param>
        /// <param name="type">0 , 按盒附件, 1, 换层附件, 2 在线附件</param>
        /// <returns></returns>
        public string GetAttachmentName(string attaName, out int type)
        {
            // Maps a block file name to a localized display string through Rs, using the file name
            // itself as the resource key.
            string ret;

            switch (attaName)
            {
                // The out value is set in every branch. Rectangle.dwg gives 3, the Brace and
                // multi-segment names give 1, the two shorter numeric names give 0, and all Ato1
                // names give 2.
                case "Rectangle.dwg":
                    ret = Rs.GetStringValue("Rectangle.dwg");
                    type = 3;
                    break;
                case "BraceUp-R.dwg":
                    ret = Rs.GetStringValue("BraceUp-R.dwg");
                    type = 1;
                    break;
                case "0.0-4.01-0.0-7.5-3.5-3.5-180-6.dwg":
                    ret = Rs.GetStringValue("0.0-4.01-0.0-7.5-3.5-3.5-180-6.dwg");
                    type = 0;
                    break;
                case "BraceUp-A.dwg":
                    ret = Rs.GetStringValue("BraceUp-A.dwg");
                    type = 1;
                    break;
                case "BraceDn-A.dwg":
                    ret = Rs.GetStringValue("BraceDn-A.dwg");
                    type = 1;
                    break;
                case "1.5-1.5-2.0-2.0-3.0-5.0-6.dwg":
                    ret = Rs.GetStringValue("1.5-1.5-2.0-2.0-3.0-5.0-6.dwg");
                    type = 0;
                    break;
                case "BraceDn-L.dwg":
                    ret = Rs.GetStringValue("BraceDn-L.dwg");
                    type = 1;
                    break;
                case "BraceUp-L.dwg":
                    ret = Rs.GetStringValue("BraceUp-L.dwg");
                    type = 1;
                    break;
                case "0.0-7.50-3.5-3.5-0.0-2.8-4.0-3.5-180-6.dwg":
                    ret = Rs.GetStringValue("0.0-7.50-3.5-3.5-0.0-2.8-4.0-3.5-180-6.dwg");
                    type = 1;
                    break;
                case "0.0-2.8-2.0-3.5-0.0-7.50-3.5-3.5-0-6.dwg":
                    ret = Rs.GetStringValue("0.0-2.8-2.0-3.5-0.0-7.50-3.5-3.5-0-6.dwg");
                    type = 1;
                    break;
                case "0.0-7.50-3.5-3.5-0.0-4.01-0.0-7.5-3.5-3.5-180-6.dwg":
                    ret = Rs.GetStringValue("0.0-7.50-3.5-3.5-0.0-4.01-0.0-7.5-3.5-3.5-180-6.dwg");
                    type = 1;
                    break;
                case "1.5-1.5-2.0-2.0-3.0-5.0-7.5-3.5-3.5-0.0-4.01-0.0-7.5-3.5-3.5-0-6.dwg":
                    ret = Rs.GetStringValue("1.5-1.5-2.0-2.0-3.0-5.0-7.5-3.5-3.5-0.0-4.01-0.0-7.5-3.5-3.5-0-6.dwg");
                    type = 1;
                    break;
                case "Ato1-1-1-1-1.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-1-1.dwg");
                    type = 2;
                    break;
                case "Ato1-1-2-2-3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-2-2-3.dwg");
                    type = 2;
                    break;
                case "Ato1-2-2-3-5.dwg":
                    ret = Rs.GetStringValue("Ato1-2-2-3-5.dwg");
                    type = 2;
                    break;
                case "Ato1-2-3-5-6.dwg":
                    ret = Rs.GetStringValue("Ato1-2-3-5-6.dwg");
                    type = 2;
                    break;
                case "Ato1-3-3-5-6.dwg":
                    ret = Rs.GetStringValue("Ato1-3-3-5-6.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-1-1-n1.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-1-1-n1.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-1-1-n2.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-1-1-n2.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-1-1-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-1-1-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-1-2-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-1-2-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-2-2-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-2-2-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-2-2-2-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-2-2-2-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-2-2-3-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-2-2-3-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-1-2-3-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-1-2-3-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-2-2-3-5-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-2-2-3-5-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-1-2-3-5-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-1-2-3-5-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-2-3-5-6-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-2-3-5-6-n3.dwg");
                    type = 2;
                    break;
                case "Ato1-3-3-5-6-n3.dwg":
                    ret = Rs.GetStringValue("Ato1-3-3-5-6-n3.dwg");
                    type = 2;
                    break;
                // An unknown name returns an empty string with category 1, so the log entries
                // still get a value for both.
                default:
                    ret = string.Empty;
                    type = 1;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// 获取数据库中所有的附件
        /// </summary>
        /// <returns>返回数据库中所有附件的数组</returns>
        public List<AttachmentBaseBlockRef> GetAllAttachments()
        {
            // Filters by type and casts, which is the same as OfType. A new list is built on every
            // call, and it is empty when no attachment is present.
            var list = ActiveViewportLayout.Entities.Where(
                c => c is AttachmentBaseBlockRef).Select(c => (AttachmentBaseBlockRef)c).ToList();
            return list;
        }


        /// <summary>
        /// 附件坐标系的移动, 方向校准, Undo相关函数, 此时有需要移动的附件对象
        /// </summary>
        /// <param name="attachment"></param>
        private void Redo_AxisCanMoved(AttachmentBaseBlockRef attachment)
        {
            // This needs a prior Undo_AxisCanMoved call to capture the pre-edit state into
            // attachmentUndoRecord. Without one there is nothing to pair the new axis with, so nothing is
            // pushed.
            if (attachmentUndoRecord.Atta == null)
            {
                return;
            }

            // The four current axis parts are taken through Clone and packed into a LocalAxis,
            // which becomes the after-edit NewAxis.
            var localOri = attachment.LocalOriginal.Clone() as Point3D;
            var localX = attachment.LocalAxisX.Clone() as Vector3D;
            var localY = attachment.LocalAxisY.Clone() as Vector3D;
            var localZ = attachment.LocalAxisZ.Clone() as Vector3D;

            var axis = new LocalAxis(localOri, localX, localY, localZ);

            // The vectors are cast to Point3D so they can be compared with == against the captured
            // axis. If the origin and all three axes match, for example when a calibration leaves
            // the attachment where it was, no record is pushed.
            if (((Point3D)axis.O == (Point3D)attachmentUndoRecord.Atta.LocalAxis.O) &&
                ((Point3D)axis.xAxis == (Point3D)attachmentUndoRecord.Atta.LocalAxis.xAxis) &&
                ((Point3D)axis.yAxis == (Point3D)attachmentUndoRecord.Atta.LocalAxis.yAxis) &&
                ((Point3D)axis.zAxis == (Point3D)attachmentUndoRecord.Atta.LocalAxis.zAxis))
            {
                return;
            }

            attachmentUndoRecord.NewAxis = axis;

            // ToothAttachmentCancelOperation receives the record, which holds both the captured
            // axis and NewAxis, when undo or redo runs.
            UndoRedoManager.Instance().Push(ToothAttachmentCancelOperation, attachmentUndoRecord, String.Empty);
        }

        /// <summary>
        /// 附件坐标系的移动, 方向校准, Undo相关函数, 此时没有需要移动的附件对象
        /// </summary>
        /// <param name="att"></param>
        private void Undo_AxisCanMoved(AttachmentBaseBlockRef att)
        {
            // Stores the pre-edit snapshot in the shared field that Redo_AxisCanMoved later reads
            // and completes. A second call before the redo overwrites the first snapshot.
            attachmentUndoRecord = GetAttachmentObj(att, 2);
        }

        /// <summary>
        /// 附件移动, Undo相关函数
        /// </summary>
        /// <param name="att">附件引用</param>
        /// <param name="p3D">p3D</param>
        private void Redo_AttachmentMove(AttachmentBaseBlockRef att, Point3D p3D)
        {
            // This completes the state captured by Undo_AttachmentMove. Calling it without that
            // earlier call reuses whatever attachmentUndoRecord last held.
            attachmentUndoRecord.NewMovePoint = p3D;
            // The record now holds both OldMovePoint and NewMovePoint. UndoRedo_AttachmentMove is
            // the handler that gets it back.
            UndoRedoManager.Instance().Push(UndoRedo_AttachmentMove, attachmentUndoRecord, string.Empty);
        }

        /// <summary>
        /// Must run before Redo_AttachmentMove for the same drag. It replaces attachmentUndoRecord
        /// with a fresh snapshot of the attachment and its starting point.
        /// </summary>
        private void Undo_AttachmentMove(AttachmentBaseBlockRef att, Point3D p3D)
        {
            attachmentUndoRecord = GetAttachmentObj(att, 2);
            // This point is the position before the move. The matching redo call adds the end
            // point to the same object.
            attachmentUndoRecord.OldMovePoint = p3D;
        }

        #endregion Attachments

        #region IPR

        protected internal void BeginEditIPR()
        {
        }

        protected internal void EndEditIPR()
        {
        }

        #endregion IPR

        #region Mouse Event

        public void IPRSiteInfo_IPRValueChanged(object sender, IPRValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// 移动牙齿, undo相关
        /// </summary>
        /// <param name="NumLeft"></param>
        /// <param name="NumRight"></param>
        public void UndoIPROperation(string NumLeft, string NumRight, int type, int status)
        {
            // Records the pair of tooth numbers and the type and status values exactly as given.
            // Nothing here checks or interprets them.
            IPRObj undoRecord = new IPRObj();
            undoRecord.ToothNumLeft = NumLeft;
            undoRecord.ToothNumRight = NumRight;

            undoRecord.Type = type;
            undoRecord.Status = status;

            // Only teeth that are not selected are saved. A selected tooth keeps no axis in this
            // record.
            List<ToothBlockReference> tbrList = ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(a => !a.Selected).ToList();
            foreach (var t in tbrList)
            {
                // The dictionary is created on the first tooth. If every tooth is selected or
                // there are none, Axis stays null in the pushed record.
                if (undoRecord.Axis == null)
                {
                    undoRecord.Axis = new Dictionary<string, LocalAxis>();
                }
                ToothBase tb = t.EntityRefed;
                // Position, BuccalVector, DistalVector and ExtrusionVector fill the origin, x, y
                // and z slots of LocalAxis, in the same order used for attachments above. They are
                // taken through DeepClone.
                LocalAxis axis = new LocalAxis(tb.Position.DeepClone(),
                tb.BuccalVector.DeepClone(),
                tb.DistalVector.DeepClone(),
                tb.ExtrusionVector.DeepClone());
                // Keyed by tooth Id, and Dictionary.Add throws if two teeth share an Id.
                undoRecord.Axis.Add(tb.Id, axis);
            }
            // The whole snapshot is pushed as one entry, so a single undo step covers all
            // unselected teeth.
            UndoRedoManager.Instance().Push(ToothIPRCancelOperation, undoRecord, string.Empty);
        }
        #endregion Mouse Event

        #endregion
    }
}
