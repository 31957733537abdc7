/*
 * Overbite attachment for mandibular lateral incisors and canines, offered in one size, three
 * millimetres. Placement runs through GetAutoFittingTransformation, which calls
 * FitOptimizedDeepOverbiteAccessory, which calls the base UnformAttachmentMethod. Eligibility is
 * checked in two stages: IsAttachableChecker tests tooth type and existing attachments, and the
 * list overload of AttachedConditionsJudgment tests the teeth's extrusion. The single-tooth
 * overload always throws.
 */
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Model.Attachments.Traditional.Standard;
using cymeTo.Core.Extensions;
using cymeTo.MeshAlgorithm;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace cyleLio.Model.Attachments.Optimization
{
	public class OverbiteAttachmentBlockReference : OptimizedAttachmentBlockRef
	{
		/// <summary>
		/// Placed with the given transformation under the block name, on the tooth with the tooth's number as TargetNum.
		/// </summary>
		public OverbiteAttachmentBlockReference(Transformation t, string blockName, ToothBlockReference tooth) : base(t, blockName, tooth.Num)
		{
		}

		public override AttachmentSizeType CurrentSizeType
		{
			get
			{
				return this._SizeType;
			}
			set
			{
				// SizeMode holds only ThreeMillimeter, so assigning any other size throws.
				// Assigning the current size raises no notification.
				if (!this.SizeMode.Contains(value))
				{
					throw new Exception("没有对应的尺寸矫治器！");
				}
				if (this._SizeType != value)
				{
					this._SizeType = value;
					base.OnPropertyChanged("CurrentSizeType");
				}
			}
		}

		public override List<AttachmentSizeType> SizeMode
		{
			get
			{
				return this._SizeModeList;
			}
		}

		public override ToothType TargetToothTypes
		{
			get
			{
				return this._TargetToothTypes;
			}
		}

		/// <summary>
		/// 请使用重载方法 AttachedConditionsJudgment(List<ToothBlockReference> toothList, string targetToothFDINum)
		/// </summary>
		[Obsolete("该方法已废弃，使用其重载版本代替(ToothBlockReference, double)")]
		public override bool AttachedConditionsJudgment(ToothBlockReference tooth)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Needs at least four teeth after sorting, or the indexing throws. The sum of the first
		/// three ExtrusionDelta values must be at most -0.5. For example, three teeth at -0.2 each
		/// sum to -0.6 and pass, while three at -0.1 each sum to -0.3 and fail.
		/// </summary>
		public bool AttachedConditionsJudgment(List<ToothBlockReference> toothList, string targetToothFDINum)
		{
			ToothBlockReference[] sortedTeeth = (from item in toothList
				orderby item.FDINum
				select item).ToArray<ToothBlockReference>();
			double d = sortedTeeth[0].ExtrusionDelta;
			d += sortedTeeth[1].ExtrusionDelta;
			d += sortedTeeth[2].ExtrusionDelta;
			if (d >= 0.0 || Math.Abs(d) < 0.5)
			{
				return false;
			}
			// The check takes the last dot-separated segment of the number, so "3.5" yields 5.
			// SingleOrDefault throws if the fourth tooth carries more than one overbite
			// attachment.
			if (targetToothFDINum.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Last<string>().ToInt32() == 5 && sortedTeeth[3].AttachmentSet.SingleOrDefault((AttachmentBaseBlockRef item) => item is OverbiteAttachmentBlockReference) != null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 判断某颗牙齿能否矫治器附件类，预留
		/// </summary>
		/// <param name="tooth">牙齿</param>
		/// <returns>如果目标牙可以附件矫治器安装，返回true，反之，返回false</returns>
		public override bool IsAttachableChecker(ToothBlockReference tooth)
		{
			if (tooth == null)
			{
				throw new ArgumentNullException();
			}
			// The flags must overlap, meaning the tooth type must share at least one bit with
			// TargetToothTypes.
			if ((this.TargetToothTypes & tooth.Type) == ToothType.NULL)
			{
				return false;
			}
			if (tooth.AttachmentSet.Count > 0)
			{
				// Any standard, optimized (including overbite) or cutout attachment already on the
				// tooth blocks it. Other attachment kinds do not.
				if (tooth.AttachmentSet.Where((AttachmentBaseBlockRef item) => item is StandardAttachmentBlockRef || item is OptimizedAttachmentBlockRef || item is CutoutBlockReference).Count<AttachmentBaseBlockRef>() > 0)
				{
					return false;
				}
			}
			return true;
		}

		public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth, Point3D attachmentOriginalPoint, Vector3D attachmentAxisX, Vector3D attachmentAxisY, Vector3D attachmentAxisZ)
		{
			Axis accessoryAxis = new Axis(attachmentOriginalPoint, attachmentAxisX, attachmentAxisY, attachmentAxisZ);
			return OverbiteAttachmentBlockReference.FitOptimizedDeepOverbiteAccessory(tooth, accessoryAxis);
		}

		public static Transformation GetAutoFittingTransformation(ToothBlockReference tooth)
		{
			// Uses the world origin and axes as the attachment frame, so the result places a
			// model-space attachment onto the tooth.
			return OverbiteAttachmentBlockReference.GetAutoFittingTransformation(tooth, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
		}

		public static Transformation FitOptimizedDeepOverbiteAccessory(ToothBlockReference tooth, Axis accessoryAxis)
		{
			return OptimizedAttachmentBlockRef.UnformAttachmentMethod(tooth, accessoryAxis);
		}

		private List<AttachmentSizeType> _SizeModeList = new List<AttachmentSizeType>
		{
			AttachmentSizeType.ThreeMillimeter
		};

		/// <summary>
		/// Backs CurrentSizeType. The setter only stores values listed in _SizeModeList.
		/// </summary>
		private AttachmentSizeType _SizeType;

		private ToothType _TargetToothTypes = ToothType.MandibularIncisor_lateral | ToothType.MandibularCanine;
	}
}
