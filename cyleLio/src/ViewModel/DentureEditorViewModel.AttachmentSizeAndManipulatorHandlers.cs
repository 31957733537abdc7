/*
 * Swaps a standard attachment on a tooth for one of another size, restores the first plan step's
 * attachment list from recorded add and delete lists, and handles manipulator events that move or
 * turn the selected tooth. The size swap builds a replacement block that keeps the old name, id,
 * origin and orthogonalized axes, removes the old block, adds the new one and pushes an undo
 * record holding the old size. Each manipulator handler passes the drag's relative transformation
 * to TransTooth, then copies the value stored in the last plan step's treatment info for the
 * target tooth into both SelectedTooth and TreatInfos, so the displayed value follows the plan.
 * The predicates compare entities with the fields soughtIdOrBlockName, hoveredTooth and
 * SelectedTooth, which must be set before the predicates run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Windows.Controls;
using cymeTo.Algorithm3D;
using cymeTo.ClinicalDiagnosis;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using cyleLio.Windows;
using TransformationChangedEventArgs = cyleLio.Manipulation.TransformationChangedEventArgs;

namespace cyleLio.ViewModel
{
	public partial class DentureEditorViewModel : DentureViewerViewModel
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangedStandardAttachmentSize(AttachmentBaseBlockRef needChangedAttachment, AttachmentSizeType newSize)
		{
			//[1]根据UI传入参数定位对应标准附着所在的牙
			var entity = ActiveViewportLayout.Entities.SingleOrDefault(_ => _ is ToothBlockReference
				&& ((ToothBlockReference)_).AttachmentSet.Contains(needChangedAttachment));
			// SingleOrDefault throws if more than one tooth holds the attachment, so null here
			// means that no tooth holds it.
			if (entity == null)
			{
				throw new Exception("ChangedStandardAttachmentSize->未找到对应标准附着模块.");
			}

			//[2]重新建立新标准附着块
			var newMaxAxis = Axis.OrthogonalizeAxis(new Axis(needChangedAttachment.LocalOriginal, needChangedAttachment.LocalAxisX, needChangedAttachment.LocalAxisY, needChangedAttachment.LocalAxisZ));
			// The replacement reuses the old block's name and transformation, so it takes the same
			// place on the same tooth and only its size changes.
			var ba = BuildStandardAttachment(needChangedAttachment.Name, string.Empty, entity as ToothBlockReference, newSize, needChangedAttachment.Transformation);
			ba.LocalOriginal = needChangedAttachment.LocalOriginal;
			// The axes come from the orthogonalized frame and not straight from the old block, so
			// the new block always gets mutually perpendicular axes.
			ba.LocalAxisX = newMaxAxis.AxisX;
			ba.LocalAxisY = newMaxAxis.AxisY;
			ba.LocalAxisZ = newMaxAxis.AxisZ;
			// The id is carried over so that lookups by id, such as RestoreAttachment, still find
			// this attachment after the swap.
			ba.Id = needChangedAttachment.Id;
			ba.NewAttachment = true;

			//删除旧标准附着
			ClearAttachment(needChangedAttachment, false, false);
			// The old attachment is cleared before the new one is added, so the two blocks are
			// never on the tooth at the same time.
			AddAttachment(ba, null);
			var newOldAO = GetAttachmentObj(ba, 10);
			// The previous size is stored as an int on the undo object, so undo can restore the
			// size the attachment had before the swap.
			newOldAO.OldAttachmentSize = (int)needChangedAttachment.CurrentSizeType;
			UndoRedoManager.Instance().Push(ToothAttachmentCancelOperation, newOldAO, "");
		}

		private string GetDentalQuad(ToothBlockReference t)
		{
			if (t == null)
			{
				// A null tooth throws, and the message text is passed in as the parameter name.
				throw new ArgumentNullException($"TreatInfoViewModel.GetDentalQuad(ToothBlockReference t)");
			}
			else
			{
				int quad = t.Quad;
				// Builds the code from the quadrant number, for example Quad 2 gives "s2".
				return $"s{quad.ToString()}";
			}
		}

		/// <summary>
		/// Maps each of the four sizes to a two-character code, for example ThreeMillimeter gives
		/// "30"; any other enum value returns the empty string.
		/// </summary>
		private string GetAttType(AttachmentSizeType type)
		{
			string value = string.Empty;

			switch (type)
			{
				case AttachmentSizeType.TwoMillimeter:
					{
						value = "20";
					}
					break;
				case AttachmentSizeType.ThreeMillimeter:
					{
						value = "30";
					}
					break;
				case AttachmentSizeType.FourMillimeter:
					{
						value = "40";
					}
					break;
				case AttachmentSizeType.FiveMillimeter:
					{
						value = "50";
					}
					break;
			}
			return value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearListForAddOrDel()
		{
			// Fresh lists are assigned instead of clearing the old ones, so any list already
			// handed out keeps its entries.
			AddAttachmentList = new List<string>();
			DelAttachmentList = new List<Attachment>();
		}

		/// <summary>
		/// Undoes the recorded changes by using the lists held on the view model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RestoreAttachment()
		{
			RestoreAttachment(AddAttachmentList, DelAttachmentList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RestoreAttachment(List<string> add,List<Attachment>  del)
		{

			// Only the first plan step's attachments are restored; the method throws if Plan has
			// no steps.
			var attachments = (Plan.Steps.First() as DentalTreatmentStep).Attachments;
			// Deleted attachments are added back first and added ids are removed after that, so an
			// attachment whose id is in both lists ends up removed.
			foreach (var item in del)
			{
				attachments.Add(item);
			}

			foreach (var item in add)
			{
				for (int i = 0; i < attachments.Count; i++)
				{
					if (attachments[i].Id == item)
					{
						attachments.Remove(attachments[i]);
						// Steps back one place after a removal, so the element that moved into
						// slot i is also checked; for example, matches at index 2 and 3 are both
						// removed.
						i--;
					}
				}
			}

			// The viewport is redrawn only after both lists have been applied.
			this.RefreshAttachment(this.ActiveViewportLayout);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsToothOfId(Entity _)
		{
			// Kept as a named method, with the sought value in a field, so it can be passed as a
			// predicate.
			return _ is ToothBase && ((ToothBase)_).Id == soughtIdOrBlockName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsUnboundToothBlockOfName(Entity _)
		{
			// Matches only block references that have no EntityData attached, even if another
			// reference has the same block name.
			return _ is ToothBlockReference && ((ToothBlockReference)_).BlockName == soughtIdOrBlockName && _.EntityData == null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsReferenceOfCurrentTooth(ToothBlockReference _)
		{
			// Matches a reference by the id of the entity it refers to, not by the reference
			// itself.
			return _.EntityRefed.Id == hoveredTooth.Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsReferenceOfCurrentToothAlt(ToothBlockReference _)
		{
			return _.EntityRefed.Id == hoveredTooth.Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnIntrusionExtrusionChanged(object _, TransformationChangedEventArgs __)
		{
			// Intrusion and extrusion use the drag delta unchanged; TransTooth gets the old and
			// the new value.
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.IntrusionExtrusion, SelectedTooth.IntrusionExtrusion + manipulate.Delta);
			//单位毫米
			SelectedTooth.IntrusionExtrusion = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).TranslationExtrusionDelta;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].TranslationExtrusionDelta = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).TranslationExtrusionDelta;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTranslationBuccalLingualChanged(object _, TransformationChangedEventArgs __)
		{
			double delta = 0.0;
			// Upper-left and lower-right teeth keep the delta and upper-right and lower-left teeth
			// negate it, for example 0.5 on a lower-left tooth becomes -0.5; any other location
			// leaves the delta at 0.
			if (SelectedTooth.Location == DentalUpperLowerKind.Upper)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? manipulate.Delta : (0.0 - manipulate.Delta));
			}
			else if (SelectedTooth.Location == DentalUpperLowerKind.Lower)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? (0.0 - manipulate.Delta) : manipulate.Delta);
			}

			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.TranslationBuccalLingual, SelectedTooth.TranslationBuccalLingual + delta);
			//单位毫米
			int toothBlockReferenceIndexOfToothArray = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var lastTreatInfo = Plan.Steps.Last().TreatInfos[toothBlockReferenceIndexOfToothArray];

			SelectedTooth.TranslationBuccalLingual = ((ToothTreatInfo)lastTreatInfo).TranslationBuccalDelta;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].TranslationBuccalDelta = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).TranslationBuccalDelta;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTranslationMesialDistalChanged(object _, TransformationChangedEventArgs __)
		{
			// Mesial-distal translation has no sign change for side or arch.
			double delta = manipulate.Delta;
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.TranslationMesialDistal, SelectedTooth.TranslationMesialDistal + delta);
			//单位毫米
			int index = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var tooth = Plan.Steps.Last().TreatInfos[index] as ToothTreatInfo;
			SelectedTooth.TranslationMesialDistal = tooth.TranslationMesialDelta;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].TranslationMesialDelta = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).TranslationMesialDelta;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsReferenceOfSelectedTooth(ToothBlockReference _)
		{
			return _.EntityRefed.Id == SelectedTooth.Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRotationMesialDistalChanged(object _, TransformationChangedEventArgs __)
		{
			double delta = manipulate.Delta;
			// Uses the same sign scheme as the buccal-lingual handler, but delta starts at the raw
			// value, so any other location keeps the drag delta instead of 0.
			if (SelectedTooth.Location == DentalUpperLowerKind.Upper)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? manipulate.Delta : (0.0 - manipulate.Delta));
			}
			else if (SelectedTooth.Location == DentalUpperLowerKind.Lower)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? (0.0 - manipulate.Delta) : manipulate.Delta);
			}
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.RotationMesialDistal, SelectedTooth.RotationMesialDistal + delta);

			int toothIndex = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var tooth = Plan.Steps.Last().TreatInfos[toothIndex] as ToothTreatInfo;

			//单位度
			SelectedTooth.RotationMesialDistal = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).RotationTraverseAngle;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].RotationTraverseAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).RotationTraverseAngle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAngulationMesialDistalChanged(object _, TransformationChangedEventArgs __)
		{
			double delta = 0.0;
			// Angulation is always negated, for example a drag delta of 2 becomes -2, and the
			// result is read back from RotationCrownAxisAngle.
			delta = -manipulate.Delta;
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.AngulationMesialDistal, SelectedTooth.AngulationMesialDistal + delta);

			int toothIndex = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var tooth = Plan.Steps.Last().TreatInfos[toothIndex] as ToothTreatInfo;

			//单位度
			SelectedTooth.AngulationMesialDistal = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).RotationCrownAxisAngle;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].RotationCrownAxisAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).RotationCrownAxisAngle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOverturnRootTorqueAngleChanged(object _, TransformationChangedEventArgs __)
		{
			double delta = manipulate.Delta;
			// The signs are the reverse of the rotation handler: upper-left and lower-right teeth
			// negate the delta and upper-right and lower-left teeth keep it.
			if (SelectedTooth.Location == DentalUpperLowerKind.Upper)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? (0.0 - manipulate.Delta) : manipulate.Delta);
			}
			else if (SelectedTooth.Location == DentalUpperLowerKind.Lower)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? manipulate.Delta : (0.0 - manipulate.Delta));
			}
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.OverturnRootTorqueAngle, SelectedTooth.OverturnRootTorqueAngle + delta);

			int toothIndex = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var tooth = Plan.Steps.Last().TreatInfos[toothIndex] as ToothTreatInfo;

			//单位度
			SelectedTooth.OverturnRootTorqueAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).OverturnRootTorqueAngle;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].OverturnRootTorqueAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).OverturnRootTorqueAngle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOverturnRootTorqueAngleReversedChanged(object _, TransformationChangedEventArgs __)
		{
			double delta = 0.0;
			// Both branches negate the delta, so an upper or lower tooth gets -Delta whatever its
			// side, and any other location gets 0; the result goes to the same torque field as the
			// handler above.
			if (SelectedTooth.Location == DentalUpperLowerKind.Upper)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? (0.0 - manipulate.Delta) : (0.0 - manipulate.Delta));
			}
			else if (SelectedTooth.Location == DentalUpperLowerKind.Lower)
			{
				delta = ((SelectedTooth.Side == DentalLeftRightKind.Left) ? (0.0 - manipulate.Delta) : (0.0 - manipulate.Delta));
			}
			TransTooth(manipulate, __.RelativeTransformation, SelectedTooth.OverturnRootTorqueAngle, SelectedTooth.OverturnRootTorqueAngle + delta);

			int toothIndex = GetToothBlockReferenceIndexOfToothArray(manipulate.Target);
			var tooth = Plan.Steps.Last().TreatInfos[toothIndex] as ToothTreatInfo;

			//单位度
			SelectedTooth.OverturnRootTorqueAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).OverturnRootTorqueAngle;
			TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)].OverturnRootTorqueAngle = ((ToothTreatInfo)Plan.Steps.Last().TreatInfos[GetToothBlockReferenceIndexOfToothArray(manipulate.Target)]).OverturnRootTorqueAngle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelToothTransFirst(TransObj __)
		{
			// The three cancel handlers below forward to TransRedo, while RestoreToothTrans
			// forwards to TransUndo.
			TransRedo(__);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelToothTransSecond(TransObj __)
		{
			TransRedo(__);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelToothTransThird(TransObj __)
		{
			TransRedo(__);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RestoreToothTrans(TransObj _)
		{
			TransUndo(_);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelToothArchFirst(ArchObj _)
		{
			// Both arch cancel handlers pass the arch object to ToothArchCancelOperation.
			ToothArchCancelOperation(_);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelToothArchSecond(ArchObj _)
		{
			ToothArchCancelOperation(_);
		}
	}
}
