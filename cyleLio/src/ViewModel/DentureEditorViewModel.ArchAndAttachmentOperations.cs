/*
 * Applies arch-size changes to the tooth blocks and drives the attachment manipulators and
 * attachment undo/redo for the denture editor. AxisTransform sets the four arch sizes and moves
 * each tooth block whose stored target axis differs from its current one. It returns a snapshot of
 * the sizes and axes it replaced. The apply and cancel operations for arches, and those for
 * attachments, each push the other onto the undo/redo stack, so every undo can be redone.
 * EnableManipulator builds four manipulators around a selected attachment and links their
 * transformation events so they move together, and BuryManipulator disposes them and clears the
 * selection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using devDept.Eyeshot.Entities;
using devDept.Geometry;

using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.View.DialogViews;
using cyleLio.Windows.Controls;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using cymeTo.Core.Extensions;
using devDept.Eyeshot;
using TransformationChangedEventArgs = cyleLio.Manipulation.TransformationChangedEventArgs;
using RotationTraverseManipulator = cyleLio.Manipulation.RotationTraverseManipulator;

#endregion

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        /// <summary>
        /// Writes the sizes from archObj onto the view model, then moves each tooth block whose id
        /// is a key in archObj.Axis onto that axis. It returns the replaced sizes, plus the current
        /// axis of every tooth block whether or not it moved. archObj.Axis must be non-null once
        /// any tooth block exists. If there are no tooth blocks, the returned Axis stays null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Common.ArchObj AxisTransform(Common.ArchObj archObj)
        {
            // The snapshot keeps the arch sizes from before this change, so the pushed reverse
            // puts them back too.
            Common.ArchObj oldArchObj = new Common.ArchObj() { UpperArchWidth = UpperArchWidth, UpperArchHeight = UpperArchHeight, LowerArchWidth = LowerArchWidth, LowerArchHeight = LowerArchHeight };

            UpperArchWidth = archObj.UpperArchWidth;
            UpperArchHeight = archObj.UpperArchHeight;
            LowerArchWidth = archObj.LowerArchWidth;
            LowerArchHeight = archObj.LowerArchHeight;

            // Only block references whose referenced entity is a ToothBase take part.
            foreach (ToothBlockReference BlockReference in ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(g => g.EntityRefed is ToothBase).ToList())
            {
                if (oldArchObj.Axis == null)
                {
                    oldArchObj.Axis = new Dictionary<string, LocalAxis>();
                }

                ToothBase tooth = BlockReference.EntityRefed as ToothBase;
                // The tooth's current position and its buccal, distal and extrusion vectors form
                // the axis recorded for the reverse step.
                LocalAxis axisForward = new LocalAxis(tooth.Position.DeepClone(), tooth.BuccalVector.DeepClone(), tooth.DistalVector.DeepClone(),
                   tooth.ExtrusionVector.DeepClone());
                // Dictionary.Add throws if two tooth blocks share an Id.
                oldArchObj.Axis.Add(tooth.Id, axisForward);

                if (archObj.Axis.Keys.Contains(tooth.Id))
                {
                    LocalAxis axis = archObj.Axis[tooth.Id];
                    if (axis.zAxis != axisForward.zAxis || axis.zAxis != axisForward.zAxis || axis.xAxis != axisForward.xAxis || axis.yAxis != axisForward.yAxis || axisForward.O != axis.O)
                    {
                        // The transformation maps the current frame onto the target frame, so
                        // applying it to the block puts the tooth onto the stored axis.
                        Transformation transformation = LocalAxis.AxisTransformation(axisForward, axis);
                        BlockReference.TransformBy(transformation); //更新牙位局部坐标系

                        // With IPR on, the per-tooth buffer is updated right after each tooth
                        // moves.
                        if (IsIPROn)
                        {
                            cyleLio.Model.DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(BlockReference);
                        }
                    }
                }
            }

            // The IPR space is recomputed once, after every tooth has moved.
            if (IsIPROn)
            {
                RefreshIPRSpaceWithCurrentToothState();
            }
            ActiveViewportLayout.Invalidate();
            return oldArchObj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToothArchApplyOperation(Common.ArchObj archObj)
        {
            // The snapshot is pushed with the cancel operation, so undo restores it. Cancel in
            // turn pushes apply with the state it replaced, which lets the pair alternate.
            Common.ArchObj oldArchObj = AxisTransform(archObj);

            // Runs after AxisTransform so the comments use the new sizes.
            Plan.Record.GenerateToothArcComments(UpperArchWidth, UpperArchHeight, LowerArchWidth, LowerArchHeight);
            UndoRedoManager.Instance().Push(ToothArchCancelOperation, oldArchObj, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToothArchCancelOperation(Common.ArchObj archObj)
        {
            Common.ArchObj oldArchObj = AxisTransform(archObj);

            Plan.Record.GenerateToothArcComments(UpperArchWidth, UpperArchHeight, LowerArchWidth, LowerArchHeight);
            UndoRedoManager.Instance().Push(ToothArchApplyOperation, oldArchObj, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ArchWidthTable()
        {
            // ShowDialog is modal and returns only when the window closes.
            var view = new ArchWidthView();
            view.ShowDialog();
        }

        /// <summary>
        /// Created lazily, so the getter never returns null. Setting null makes the next get start
        /// a fresh empty list.
        /// </summary>
        public List<AttachmentManipulatorBase> AttachmentManipulators
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_attachmentManipulators == null)
                {
                    _attachmentManipulators = new List<AttachmentManipulatorBase>();
                }
                return _attachmentManipulators;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _attachmentManipulators = value;
            }
        }

        /// <summary>
        /// Each call appends four new manipulators to AttachmentManipulators without removing
        /// earlier ones. A mouse-down on any of them calls Undo_AxisCanMoved and a mouse-up calls
        /// Redo_AxisCanMoved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableManipulator(AttachmentBaseBlockRef attachmentBase)
        {
            attachmentBase.Selected = true;

            RotationTraverseManipulator rotationManipulator = new RotationTraverseManipulator(ActiveViewportLayout);
            ExtrualManipulator extrualManipulator = new ExtrualManipulator(ActiveViewportLayout);
            OverturnManipulator overturnManipulator = new OverturnManipulator(ActiveViewportLayout);
            TwistManipulator twistManipulator = new TwistManipulator(ActiveViewportLayout);

            rotationManipulator.TransformationChanged += AttachmentManipulator_TransformationChanged;
            extrualManipulator.TransformationChanged += AttachmentManipulator_TransformationChanged;
            overturnManipulator.TransformationChanged += AttachmentManipulator_TransformationChanged;
            twistManipulator.TransformationChanged += AttachmentManipulator_TransformationChanged;

            rotationManipulator.OnAttachmentManipulatorMouseDown += Undo_AxisCanMoved;
            rotationManipulator.OnAttachmentManipulatorMouseUp += Redo_AxisCanMoved;
            extrualManipulator.OnAttachmentManipulatorMouseDown += Undo_AxisCanMoved;
            extrualManipulator.OnAttachmentManipulatorMouseUp += Redo_AxisCanMoved;
            overturnManipulator.OnAttachmentManipulatorMouseDown += Undo_AxisCanMoved;
            overturnManipulator.OnAttachmentManipulatorMouseUp += Redo_AxisCanMoved;
            twistManipulator.OnAttachmentManipulatorMouseDown += Undo_AxisCanMoved;
            twistManipulator.OnAttachmentManipulatorMouseUp += Redo_AxisCanMoved;

            rotationManipulator.Enable();
            extrualManipulator.Enable();
            overturnManipulator.Enable();
            twistManipulator.Enable();

            AttachmentManipulators.Add(rotationManipulator);
            AttachmentManipulators.Add(extrualManipulator);
            AttachmentManipulators.Add(overturnManipulator);
            AttachmentManipulators.Add(twistManipulator);

            EndManipulatingTooth();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachmentManipulator_TransformationChanged(object sender, TransformationChangedEventArgs args)
        {
            // PositionChanged is detached while the target moves, so
            // AttachmentBase_PositionChanged does not run for a move the manipulator itself
            // caused. It is re-attached afterwards.
            AttachmentManipulatorBase rotationTraverseManipulator = sender as AttachmentManipulatorBase;
            rotationTraverseManipulator.Target.PositionChanged -= AttachmentBase_PositionChanged;
            rotationTraverseManipulator.Target.TransformBy(args.RelativeTransformation);
            rotationTraverseManipulator.Target.PositionChanged += AttachmentBase_PositionChanged;

            // The other manipulators get the same relative transformation so they stay with the
            // attachment. The sender is skipped.
            AttachmentManipulators.ForEach(g =>
            {
                if (g != rotationTraverseManipulator)
                {
                    g.TransformBy(args.RelativeTransformation);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BuryManipulator()
        {
            // With nothing to dispose the method returns early, and attachment selection is left
            // as it is.
            if (AttachmentManipulators == null || !AttachmentManipulators.Any())
            {
                return;
            }

            AttachmentManipulators.ForEach(g => g.Dispose());
            AttachmentManipulators.Clear();

            // Deselects every attachment in the viewport, not just the one that was being
            // manipulated.
            GetExistedAttachments(ActiveViewportLayout).ToList().ForEach(g => g.Selected = false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<AttachmentBaseBlockRef> GetExistedAttachments(ViewportLayout viewportLayout)
        {
            if (viewportLayout == null)
            {
                throw new ArgumentNullException(nameof(viewportLayout));
            }

            // The query is deferred and reads the entity list when enumerated.
            return viewportLayout.Entities.Where(g => g is AttachmentBaseBlockRef).Select(g => g as AttachmentBaseBlockRef);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToothAttachmentApplyOperation(Common.AttachmentObj attaObj)
        {
            // The status code picks the change: 0 reverses an addition, 1 repeats it, 2 moves the
            // attachment from Atta.LocalAxis to NewAxis, and 10 swaps the size. Other codes change
            // no geometry but are still pushed.
            BuryManipulator();

            if (attaObj.Status == 0)
            {
                Undo_AddedAttachment(attaObj);
            }
            else if (attaObj.Status == 1)
            {
                Redo_AddedAttachment(attaObj);
            }
            else if (attaObj.Status == 2)
            {
                // SingleOrDefault throws if more than one attachment has this Id.
                AttachmentBaseBlockRef attachment = ActiveViewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList().SingleOrDefault(p => p.Id == attaObj.Atta.Id);
                Transformation transformation = LocalAxis.AxisTransformation(attaObj.Atta.LocalAxis, attaObj.NewAxis);
                attachment.TransformBy(transformation);
            }
            else if (attaObj.Status == 10)
            {
                // The swap exchanges the stored size with the current one. With OldAttachmentSize
                // 2 and AttachmentSize 3, the attachment becomes 2 and the stored value 3.
                // Removing and re-adding the attachment then rebuilds it at the new size.
                int oldAttachmentSize = attaObj.OldAttachmentSize;
                attaObj.OldAttachmentSize = attaObj.Atta.AttachmentSize;
                attaObj.Atta.AttachmentSize = oldAttachmentSize;
                Undo_AddedAttachment(attaObj);
                Redo_AddedAttachment(attaObj);
            }
            ActiveViewportLayout.Invalidate();

            // The same attaObj is pushed, so undo and redo share the object that the size swap
            // changes in place.
            UndoRedoManager.Instance().Push(ToothAttachmentCancelOperation, attaObj, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToothAttachmentCancelOperation(Common.AttachmentObj attaObj)
        {
            // Mirrors the apply operation: 0 re-adds, 1 removes, and 2 maps NewAxis back to
            // Atta.LocalAxis.
            BuryManipulator();

            if (attaObj.Status == 0)
            {
                Redo_AddedAttachment(attaObj);
            }
            else if (attaObj.Status == 1)
            {
                Undo_AddedAttachment(attaObj);
            }
            else if (attaObj.Status == 2)
            {
                AttachmentBaseBlockRef attachment = ActiveViewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList().SingleOrDefault(p => p.Id == attaObj.Atta.Id);
                Transformation transformation = LocalAxis.AxisTransformation(attaObj.NewAxis, attaObj.Atta.LocalAxis);
                attachment.TransformBy(transformation);
            }
            else if (attaObj.Status == 10)
            {
                // The size swap is its own inverse, so cancel repeats the same steps as apply. Two
                // swaps in a row return to the starting size.
                int oldAttachmentSize = attaObj.OldAttachmentSize;
                attaObj.OldAttachmentSize = attaObj.Atta.AttachmentSize;
                attaObj.Atta.AttachmentSize = oldAttachmentSize;
                Undo_AddedAttachment(attaObj);
                Redo_AddedAttachment(attaObj);
            }
            ActiveViewportLayout.Invalidate();

            // Pushing apply lets redo repeat the change this cancel just reversed.
            UndoRedoManager.Instance().Push(ToothAttachmentApplyOperation, attaObj, "");
        }
    }
}
