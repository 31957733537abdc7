/*
 * Handles mouse input over the 3D viewport of the denture edit bar. When 3D controls and occlusion
 * are both off, it highlights the tooth under the cursor and makes it the selected tooth;
 * otherwise it lets the user drag an attachment over the surface of its target tooth. A drag is
 * started in ActiveViewportLayout_MouseMove, which saves the navigation mode, turns navigation off
 * and captures the mouse. ActiveViewportLayout_MouseMoveAttachment then re-poses the attachment on
 * each pressed move, and ActiveViewportLayout_MouseUpAttachment restores the saved state and
 * pushes an undo entry. The handlers share _cur_tooth, curAttachmentBlockRef, _curAttach_Obj and
 * _currentNavigationMode.
 */
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Manipulation.Arch;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Optimization;
using cyleLio.Model.Attachments.Traditional.Linear;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helper = cyleLio.Common.Helper;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.View
{
	/// <summary>
	/// DentureEditBar.xaml 的交互逻辑
	/// </summary>
	public partial class DentureEditBar : UserControl
	{
		/// <summary>
		/// In hover mode, the tooth highlighted on the last move is first reset to the normal
		/// material, so at most one tooth keeps the selected material. With attachment animation
		/// on, hovering a movable attachment shows its manipulator, and hovering the target tooth
		/// of curAttachmentBlockRef starts a drag.
		/// </summary>
		private void ActiveViewportLayout_MouseMove(object a, MouseEventArgs b)
		{
			if (!DentureEditorVM.Is3DControlsOn && !DentureEditorVM.IsOcclusOn)
			{
				if (_cur_tooth != null)
				{
					// The reset uses ToothDefault_Upper_Normal for every tooth.
					_cur_tooth.EntityRefed.MaterialName = Helper.ToothDefault_Upper_Normal;
					// New-surface teeth show their material on the first BeautifySurfaceTooth
					// entity; other teeth show it on SurTooth when one exists.
					if (_cur_tooth.EntityRefed.IsNewSurface)
					{
						if (_cur_tooth.BeautifySurfaceTooth.Count() > 0)
						{
							_cur_tooth.BeautifySurfaceTooth[0].MaterialName = Helper.ToothDefault_Upper_Normal;
						}
					}
					else if (_cur_tooth.SurTooth != null)
					{
						_cur_tooth.SurTooth.MaterialName = Helper.ToothDefault_Upper_Normal;
					}
				}

				int hoveredEntityIndex = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
				// With nothing under the cursor the old highlight stays cleared, but _cur_tooth
				// still refers to that tooth, so the next move resets it again.
				if (hoveredEntityIndex <= -1)
				{
					return;
				}
				var toothBlockReference = DentureEditorVM.ActiveViewportLayout.Entities[hoveredEntityIndex] as ToothBlockReference;
				// Entities that are not teeth, unmovable or locked teeth, and teeth carrying
				// EntityData are neither highlighted nor selected.
				if (toothBlockReference == null || toothBlockReference.IsUnmovable || toothBlockReference.IsLocked || toothBlockReference.EntityData != null)
				{
					return;
				}
				ToothBase toothBase = toothBlockReference.EntityRefed;
				DentureEditorVM.SelectedTooth = toothBase;
				string materialName = Helper.ToothDefault_Selected;
				toothBlockReference.EntityRefed.MaterialName = materialName;
				if (toothBlockReference.EntityRefed.IsNewSurface)
				{
					if (toothBlockReference.BeautifySurfaceTooth.Count() > 0)
					{
						toothBlockReference.BeautifySurfaceTooth[0].MaterialName = materialName;
					}
				}
				else if (toothBlockReference.SurTooth != null)
				{
					toothBlockReference.SurTooth.MaterialName = materialName;
				}
				_cur_tooth = toothBlockReference;
				return;
			}

			if (!IsAttachAnimation)
			{
				return;
			}
			int entityIndex = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
			if (entityIndex < 0)
			{
				return;
			}
			try
			{
				var attachmentBaseBlockRef = DentureEditorVM.ActiveViewportLayout.Entities[entityIndex] as AttachmentBaseBlockRef;
				// Linear attachments are excluded from hover manipulation.
				if (attachmentBaseBlockRef is LinearAttachmentBlockRef)
				{
					return;
				}
				if (attachmentBaseBlockRef != null && attachmentBaseBlockRef.CanMoved)
				{
					//如果是附件
					DentureEditorVM.BuryManipulator();
					// Any shown manipulator is buried before one is enabled on the hovered
					// attachment, and clearing NewAxis drops an axis left over from an earlier
					// move.
					DentureEditorVM.EnableManipulator(attachmentBaseBlockRef);
					_curAttach_Obj = DentureEditorVM.GetAttachmentObj(attachmentBaseBlockRef, 2);
					_curAttach_Obj.NewAxis = null;
				}
				// The viewport holds the mouse from the drag's start to its release, so later moves of
				// the same drag do not start it again.
				else if (attachmentBaseBlockRef == null && curAttachmentBlockRef != null && curAttachmentBlockRef.CanMoved && !DentureEditorVM.ActiveViewportLayout.IsMouseCaptured)
				{
					//如果是牙齿
					var toothBlockRef = DentureEditorVM.ActiveViewportLayout.Entities[entityIndex] as ToothBlockReference;
					// The drag only starts when the hovered tooth's Num matches the attachment's
					// TargetNum.
					if (toothBlockRef == null || toothBlockRef.Num != curAttachmentBlockRef.TargetNum)
					{
						return;
					}

					// The mouse-up handler is attached here and detached again in
					// ActiveViewportLayout_MouseUpAttachment, so each drag that reaches this point
					// gets one matching release. The drag handler is attached while the bar is shown.
					DentureEditorVM.ActiveViewportLayout.MouseUp += new MouseButtonEventHandler(ActiveViewportLayout_MouseUpAttachment);
					// The saved mode is restored on mouse-up; with navigation set to None, the
					// drag moves the attachment instead of the camera.
					_currentNavigationMode = DentureEditorVM.NavigationMode;
					DentureEditorVM.SetNavigationMode(NavigationMode.None);
					DentureEditorVM.ActiveViewportLayout.CaptureMouse();
					_curAttach_Obj = DentureEditorVM.GetAttachmentObj(curAttachmentBlockRef, 2);

					//清除 幻影 虚线框
					_curAttach_Obj.NewAxis = null;
				}
			}
			catch (Exception ex)
			{
				// Any failure while starting a drag goes through FixViewMode before the error is
				// reported.
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}
		/// <summary>
		/// Per-move drag step, active only with 3D controls on. It first handles arch control
		/// points, and then moves curAttachmentBlockRef onto the tooth surface under the cursor
		/// while the left button is pressed.
		/// </summary>
		private void ActiveViewportLayout_MouseMoveAttachment(object a, MouseEventArgs b)
		{
			try
			{
				if (!DentureEditorVM.Is3DControlsOn)
				{
					return;
				}
				if (IsArchAnimation)
				{
					int entityIndex = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
					// The test is > 0, so an entity at index 0 is skipped here, unlike in the
					// other handlers.
					if (entityIndex > 0)
					{
						if (b.LeftButton == MouseButtonState.Pressed)
						{
							return;
						}
						//检测是否是牙弓调节盒
						var manipulator = DentureEditorVM.ActiveViewportLayout.Entities[entityIndex] as ManipulatorBlockReference;
						if (manipulator != null && manipulator.EntityData != null)
						{
							if (activateCPM != null)
							{
								// The previously active control point is unregistered whenever a
								// manipulator with EntityData is hovered, even if no control point
								// matches its name.
								activateCPM.UnRegisteredEvent();
								activateCPM = null;
							}
							// SingleOrDefault throws if two control points share a name; the catch
							// below handles that.
							var archControlPoint = _archControlPointManipulatorList?.SingleOrDefault(u => u.Name == manipulator.EntityData as string);
							if (archControlPoint != null)
							{
								//点击到牙弓调节点上
								activateCPM = archControlPoint;
								activateCPM.RegisteredEvent();
								return;
							}
						}
					}
				}

				if (!IsAttachAnimation)
				{
					return;
				}
				if (b.LeftButton != MouseButtonState.Pressed)
				{
					return;
				}
				// The drag only goes on while the attachment is not selectable and the viewport
				// holds the mouse, from the drag's start to its release; the mouse-up handler sets
				// Selectable back to true and releases the mouse.
				if (curAttachmentBlockRef == null || curAttachmentBlockRef.Selectable || !DentureEditorVM.ActiveViewportLayout.IsMouseCaptured)
				{
					return;
				}

				string targetNum = curAttachmentBlockRef.TargetNum;
				if (string.IsNullOrEmpty(targetNum))
				{
					throw new ArgumentException("设置失败:附件目标牙位为空");
				}
				// A missing target tooth resets the view mode before throwing.
				var toothBlockReference = DentureEditorVM.ToothList.SingleOrDefault(u => u.Num == targetNum);
				if (toothBlockReference == null)
				{
					FixViewMode();
					throw new ArgumentException("设置失败:目标牙齿不存在");
				}

				Point3D mousePoint = DentureEditorVM.ActiveViewportLayout.ScreenToWorld(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)));
				// The move is skipped when no world point exists under the cursor.
				if (mousePoint == null)
				{
					return;
				}
				// GetNormal yields a normal and a world point on the tooth near mousePoint; when
				// either is null the pose is left unchanged and the viewport is only redrawn.
				var normal = toothBlockReference.GetNormal(mousePoint, out Point3D worldPoint);
				if (normal != null && worldPoint != null)
				{
					// The frame is orthogonalized and written back before it is cloned, so both
					// the regenerated axis and the transformation start from the same orthonormal
					// frame.
					var orthogonalAxis = cymeTo.MethodAlgorithm.Axis.OrthogonalizeAxis(new cymeTo.MethodAlgorithm.Axis(curAttachmentBlockRef.LocalOriginal, curAttachmentBlockRef.LocalAxisX, curAttachmentBlockRef.LocalAxisY, curAttachmentBlockRef.LocalAxisZ));
					curAttachmentBlockRef.LocalAxisX = orthogonalAxis.AxisX;
					curAttachmentBlockRef.LocalAxisY = orthogonalAxis.AxisY;
					curAttachmentBlockRef.LocalAxisZ = orthogonalAxis.AxisZ;

					//保存归一化后的长方体轴
					var axisClone = cymeTo.MethodAlgorithm.Axis.DeepClone(curAttachmentBlockRef.LocalOriginal, curAttachmentBlockRef.LocalAxisX, curAttachmentBlockRef.LocalAxisY, curAttachmentBlockRef.LocalAxisZ);
					var axis = new cymeTo.MethodAlgorithm.Axis(curAttachmentBlockRef.LocalOriginal, curAttachmentBlockRef.LocalAxisX, curAttachmentBlockRef.LocalAxisY, curAttachmentBlockRef.LocalAxisZ);
					if (IsMesialDistalRotationAttachment(curAttachmentBlockRef))
					{
						// Mesial-distal rotation attachments take their orientation from the
						// tooth's BuccalVectorAxisX rather than from the surface normal.
						normal = toothBlockReference.BuccalVectorAxisX;
					}
					var saveAxis = cymeTo.MethodAlgorithm.Axis.RegenNewAxis(axisClone, worldPoint, normal, 0, true);
					// The block reference is moved by the transform from its current frame to the
					// frame regenerated at worldPoint, instead of being rebuilt on each move.
					Transformation currentTrans = cymeTo.MethodAlgorithm.Axis.AxisTransformation(axis, saveAxis);
					curAttachmentBlockRef.TransformBy(currentTrans);
				}
				DentureEditorVM.ActiveViewportLayout.Invalidate();
			}
			catch (Exception ex)
			{
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}
		/// <summary>
		/// Ends a drag by making the attachment selectable again, restoring navigation and
		/// releasing the mouse.
		/// </summary>
		private void ActiveViewportLayout_MouseUpAttachment(object a, MouseEventArgs b)
		{
			try
			{
				if (!DentureEditorVM.Is3DControlsOn)
				{
					return;
				}
				if (!IsAttachAnimation)
				{
					return;
				}
				// The handler is detached before the null check, so a failed release does not
				// leave it attached for later clicks.
				DentureEditorVM.ActiveViewportLayout.MouseUp -= new MouseButtonEventHandler(ActiveViewportLayout_MouseUpAttachment);
				if (curAttachmentBlockRef == null)
				{
					// In this case navigation and capture are not restored here; only FixViewMode
					// in the catch runs.
					throw new ArgumentNullException("设置失败:附件不存在");
				}
				curAttachmentBlockRef.Selectable = true;
				DentureEditorVM.SetNavigationMode(_currentNavigationMode);
				DentureEditorVM.ActiveViewportLayout.ReleaseMouseCapture();

				// The attachment is looked up again among the viewport entities by Id, and its
				// final local axis is cloned so the undo entry keeps the finished pose rather than
				// live vectors.
				var aa = DentureEditorVM.ActiveViewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList().SingleOrDefault(u => u.Id == curAttachmentBlockRef.Id);
				var surPoint = aa.LocalOriginal.Clone() as Point3D;
				var surAxisX = aa.LocalAxisX.Clone() as Vector3D;
				var surAxisY = aa.LocalAxisY.Clone() as Vector3D;
				var surAxisZ = aa.LocalAxisZ.Clone() as Vector3D;
				_curAttach_Obj.NewAxis = new cymeTo.MethodAlgorithm.LocalAxis(surPoint, surAxisX, surAxisY, surAxisZ);
				// The undo entry pairs ToothAttachmentCancelOperation with _curAttach_Obj, whose
				// NewAxis now holds the pose at release.
				cymeTo.UndoRedoManager.UndoRedoManager.Instance().Push(new UndoRedoOperation<AttachmentObj>(DentureEditorVM.ToothAttachmentCancelOperation), _curAttach_Obj, "");
				// Clearing curAttachmentBlockRef ends the drag; no new drag can start until it is
				// set again.
				curAttachmentBlockRef = null;
			}
			catch (Exception ex)
			{
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}

        /// <summary>
        /// Identifies attachments that take their drag orientation from the tooth's buccal axis.
        /// </summary>
        private bool IsMesialDistalRotationAttachment(AttachmentBaseBlockRef token)
        {
            return token is MesialDistalRotationAttachmentBlockReference;

        }
    }
}
