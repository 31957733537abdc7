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

namespace cyleLio.View
{
	/// <summary>
	/// DentureEditBar.xaml 的交互逻辑
	/// </summary>
	public partial class DentureEditBar : UserControl
	{
		private void ActiveViewportLayout_MouseMove(object a, MouseEventArgs b)
		{
			if (!DentureEditorVM.Is3DControlsOn && !DentureEditorVM.IsOcclusOn)
			{
				if (lGHZh4FKFm != null)
				{
					lGHZh4FKFm.EntityRefed.MaterialName = Helper.ToothDefault_Upper_Normal;
					if (lGHZh4FKFm.EntityRefed.IsNewSurface)
					{
						if (lGHZh4FKFm.BeautifySurfaceTooth.Count() > 0)
						{
							lGHZh4FKFm.BeautifySurfaceTooth[0].MaterialName = Helper.ToothDefault_Upper_Normal;
						}
					}
					else if (lGHZh4FKFm.SurTooth != null)
					{
						lGHZh4FKFm.SurTooth.MaterialName = Helper.ToothDefault_Upper_Normal;
					}
				}

				int num = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
				if (num <= -1)
				{
					return;
				}
				var toothBlockReference = DentureEditorVM.ActiveViewportLayout.Entities[num] as ToothBlockReference;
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
				lGHZh4FKFm = toothBlockReference;
				return;
			}

			if (!IsAttachAnimation)
			{
				return;
			}
			int num2 = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
			// Unlike the hover branch, which only bails out on -1, any negative hit index stops
			// the attachment branch here.
			if (num2 < 0)
			{
				return;
			}
			try
			{
				var attachmentBaseBlockRef = DentureEditorVM.ActiveViewportLayout.Entities[num2] as AttachmentBaseBlockRef;
				if (attachmentBaseBlockRef is LinearAttachmentBlockRef)
				{
					return;
				}
				if (attachmentBaseBlockRef != null && attachmentBaseBlockRef.CanMoved)
				{
					//如果是附件
					DentureEditorVM.BuryManipulator();
					DentureEditorVM.EnableManipulator(attachmentBaseBlockRef);
					xWbZ5pH4Kl = DentureEditorVM.GetAttachmentObj(attachmentBaseBlockRef, 2);
					xWbZ5pH4Kl.NewAxis = null;
				}
				else if (attachmentBaseBlockRef == null && BojZC8YsVP != null && BojZC8YsVP.CanMoved)
				{
					//如果是牙齿
					var toothBlockRef = DentureEditorVM.ActiveViewportLayout.Entities[num2] as ToothBlockReference;
					if (toothBlockRef == null || toothBlockRef.Num != BojZC8YsVP.TargetNum)
					{
						return;
					}

					// The mouse-up handler is attached here and detached again in
					// ActiveViewportLayout_MouseUpAttachment, so each drag that reaches this point
					// gets one matching release.
					DentureEditorVM.ActiveViewportLayout.MouseUp += new MouseButtonEventHandler(ActiveViewportLayout_MouseUpAttachment);
					// The current navigation mode is saved so the mouse-up handler can restore it
					// after the drag has turned navigation off.
					Ey1ZiukgtY = DentureEditorVM.NavigationMode;
					DentureEditorVM.SetNavigationMode(NavigationMode.None);
					DentureEditorVM.ActiveViewportLayout.CaptureMouse();
					xWbZ5pH4Kl = DentureEditorVM.GetAttachmentObj(BojZC8YsVP, 2);

					//清除 幻影 虚线框
					xWbZ5pH4Kl.NewAxis = null;
				}
			}
			catch (Exception ex)
			{
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}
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
					int num2 = DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)), true);
					// A hit at index 0 is skipped here, while the other handlers accept 0.
					if (num2 > 0)
					{
						// While the left button is held, the active arch control point is left as
						// it is.
						if (b.LeftButton == MouseButtonState.Pressed)
						{
							return;
						}
						//检测是否是牙弓调节盒
						var manipulator = DentureEditorVM.ActiveViewportLayout.Entities[num2] as ManipulatorBlockReference;
						if (manipulator != null && manipulator.EntityData != null)
						{
							// Only one arch control point holds its events at a time, so the
							// previous one is unregistered before another is looked up.
							if (belZnVoWYd != null)
							{
								belZnVoWYd.UnRegisteredEvent();
								belZnVoWYd = null;
							}
							// SingleOrDefault throws if two control points share the manipulator's
							// number, and the catch below then resets the view mode.
							var archControlPoint = F5UZUbMJVr.Where(u => u.NoWrap == manipulator?.Num).SingleOrDefault();
							if (archControlPoint != null)
							{
								//点击到牙弓调节点上
								belZnVoWYd = archControlPoint;
								belZnVoWYd.RegisteredEvent();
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
				// The drag only goes on while the attachment is not selectable; the mouse-up
				// handler sets Selectable back to true.
				if (BojZC8YsVP == null || BojZC8YsVP.Selectable)
				{
					return;
				}

				string targetNum = BojZC8YsVP.TargetNum;
				if (string.IsNullOrEmpty(targetNum))
				{
					throw new ArgumentException("设置失败:附件目标牙位为空");
				}
				var toothBlockReference = DentureEditorVM.ToothList.SingleOrDefault(u => u.Num == targetNum);
				if (toothBlockReference == null)
				{
					FixViewMode();
					throw new ArgumentException("设置失败:目标牙齿不存在");
				}

				Point3D mousePoint = DentureEditorVM.ActiveViewportLayout.ScreenToWorld(RenderContextUtility.ConvertPoint(b.GetPosition(DentureEditorVM.ActiveViewportLayout)));
				if (mousePoint == null)
				{
					return;
				}
				var normal = toothBlockReference.GetNormal(mousePoint, out Point3D worldPoint);
				if (normal != null && worldPoint != null)
				{
					// The stored axes are orthogonalized and written back before they are cloned,
					// so the axis that is rebuilt and the axis used for the transform both start
					// from the same orthonormal frame.
					var orthogonalAxis = cymeTo.MethodAlgorithm.Axis.OrthogonalizeAxis(new cymeTo.MethodAlgorithm.Axis(BojZC8YsVP.LocalOriginal, BojZC8YsVP.LocalAxisX, BojZC8YsVP.LocalAxisY, BojZC8YsVP.LocalAxisZ));
					BojZC8YsVP.LocalAxisX = orthogonalAxis.AxisX;
					BojZC8YsVP.LocalAxisY = orthogonalAxis.AxisY;
					BojZC8YsVP.LocalAxisZ = orthogonalAxis.AxisZ;

					//保存归一化后的长方体轴
					var axisClone = cymeTo.MethodAlgorithm.Axis.DeepClone(BojZC8YsVP.LocalOriginal, BojZC8YsVP.LocalAxisX, BojZC8YsVP.LocalAxisY, BojZC8YsVP.LocalAxisZ);
					var axis = new cymeTo.MethodAlgorithm.Axis(BojZC8YsVP.LocalOriginal, BojZC8YsVP.LocalAxisX, BojZC8YsVP.LocalAxisY, BojZC8YsVP.LocalAxisZ);
					// Mesial-distal rotation attachments take the tooth's BuccalVectorAxisX as
					// their orientation instead of the surface normal under the cursor.
					if (IsMesialDistalRotationAttachment(BojZC8YsVP))
					{
						normal = toothBlockReference.BuccalVectorAxisX;
					}
					var saveAxis = cymeTo.MethodAlgorithm.Axis.RegenNewAxis(axisClone, worldPoint, normal, 0, true);
					// The transform maps the attachment's current axis onto the axis rebuilt at
					// the surface point, so each mouse move applies only the step from the last
					// pose.
					Transformation currentTrans = cymeTo.MethodAlgorithm.Axis.AxisTransformation(axis, saveAxis);
					BojZC8YsVP.TransformBy(currentTrans);
				}
				DentureEditorVM.ActiveViewportLayout.Invalidate();
			}
			catch (Exception ex)
			{
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}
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
				// The handler is detached before the null check, so even a failed release does not
				// leave it attached for the next mouse-up.
				DentureEditorVM.ActiveViewportLayout.MouseUp -= new MouseButtonEventHandler(ActiveViewportLayout_MouseUpAttachment);
				if (BojZC8YsVP == null)
				{
					throw new ArgumentNullException("设置失败:附件不存在");
				}
				BojZC8YsVP.Selectable = true;
				DentureEditorVM.SetNavigationMode(Ey1ZiukgtY);
				DentureEditorVM.ActiveViewportLayout.ReleaseMouseCapture();

				// The attachment is looked up again among the viewport entities by Num, and its
				// final local axis is cloned so the undo entry keeps the finished pose rather than
				// live vectors.
				var aa = DentureEditorVM.ActiveViewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList().SingleOrDefault(u => u.Num == BojZC8YsVP.Num);
				var surPoint = aa.LocalOriginal.Clone() as Point3D;
				var surAxisX = aa.LocalAxisX.Clone() as Vector3D;
				var surAxisY = aa.LocalAxisY.Clone() as Vector3D;
				var surAxisZ = aa.LocalAxisZ.Clone() as Vector3D;
				xWbZ5pH4Kl.NewAxis = new cymeTo.MethodAlgorithm.LocalAxis(surPoint, surAxisX, surAxisY, surAxisZ);
				// One undo entry is pushed per finished move, not per mouse-move step.
				cymeTo.UndoRedoManager.UndoRedoManager.Instance().Push(new UndoRedoOperation<AttachmentObj>(ReBuildAttachment), xWbZ5pH4Kl, "");
				// The attachment reference is cleared so that later mouse moves without a new
				// mouse-down do not drag it.
				BojZC8YsVP = null;
			}
			catch (Exception ex)
			{
				FixViewMode();
				Helper.ExceptionHandle(ex);
			}
		}

        private bool IsMesialDistalRotationAttachment(AttachmentBaseBlockRef token)
        {
            return token is MesialDistalRotationAttachmentBlockReference;

        }
    }
}
