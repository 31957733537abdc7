/*
 * Moves teeth along X to lengthen or shorten the dental arch in a 3D view, with undo support.
 * ArchExpandOrContract packs delta, the view and a per-block transformation log into an
 * ArchExpandOrContractInfo, then runs the upper shift and the lower shift according to the mode
 * flags. Each shift walks the view's ToothBlockReference entities and gives each chosen tooth an X
 * offset proportional to delta and its number. It composes that offset into TransformationEnhance,
 * appends it to the log under the block name, then redraws and pushes its undo counterpart. The
 * "2" variants do the same shift with no redraw or undo, and ArchExpandOrContract_backup instead
 * rotates the end teeth of a Dent model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Core.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Common;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using cymeTo.Core.Helpers;
using cymeTo.UndoRedoManager;
using Dent = cyleLio.Core.Model.Dent;
using cyleLio.Core;

namespace cyleLio.Algorithms
{
	public static partial class algorithm3d
	{
		/// <summary>
		/// Rotates the first and last tooth of each chosen jaw about Z by delta degrees in opposite
		/// directions; e.g. delta 5 turns the first tooth by -5π/180 ≈ -0.087 rad and the last by
		/// +0.087 rad. Both flags may be set, and a null jaw is skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static void ArchExpandOrContract_backup(this Dent dent, double delta, ArchExpandConstractMode mode)
		{
			if (dent == null) throw new System.ArgumentNullException(ExceptionInfoHelper.GetExceptionInfoWithParameter("参数dent不能为空", "cad"));
			if ((mode & ArchExpandConstractMode.Upper) != 0)
			{
				if (dent.UpperMandible != null)
				{
					var count = dent.UpperMandible.Teeth.Count;
					dent.UpperMandible.Teeth[0].TransformBy(new Rotation(-delta * Math.PI / 180, Vector3D.AxisZ));
					dent.UpperMandible.Teeth[count - 1].TransformBy(new Rotation(delta * Math.PI / 180, Vector3D.AxisZ));
				}
			}

			if ((mode & ArchExpandConstractMode.Lower) != 0)
			{
				if (dent.LowerMandible != null)
				{
					var count = dent.LowerMandible.Teeth.Count;
					dent.LowerMandible.Teeth[0].TransformBy(new Rotation(-delta * Math.PI / 180, Vector3D.AxisZ));
					dent.LowerMandible.Teeth[count - 1].TransformBy(new Rotation(delta * Math.PI / 180, Vector3D.AxisZ));
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public static void ArchExpandOrContract(this double delta, ArchExpandConstractMode mode, DentureControl viewportLayout, Dictionary<string, List<Transformation>> transformation)
		{
			try
			{
				 // A struct copy of this info goes into each undo entry: delta is copied, while
				 // the view and the transformation dictionary stay shared with the caller.
				 ArchExpandOrContractInfo arch = new ArchExpandOrContractInfo();
                        arch.delta = delta;
                        arch.viewportLayout = viewportLayout;
                        arch.transDic = transformation;

                        // With both flags set, the upper shift runs first and each shift pushes
                        // its own undo entry, so two entries are pushed.
                        if ((mode & ArchExpandConstractMode.Upper) != 0)
                        {
                            UpwardArchShortening(arch);
                        }

                        if ((mode & ArchExpandConstractMode.Lower) != 0)
                        {
                            DownwardArchLengthening(arch);
					}
			}
			catch (Exception ex)
			{
				// Breaks into an attached debugger, then logs the stack trace and message and
				// rethrows, so callers still see the failure.
				if (System.Diagnostics.Debugger.IsAttached)
					if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
				Helper.Log(ex.StackTrace, ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Carries everything a shift or its undo needs; transDic maps each block name to the
		/// translations applied to that block, in the order they were applied.
		/// </summary>
		public struct ArchExpandOrContractInfo
		{
			public double delta;
			public cyleLio.Windows.Controls.DentureControl viewportLayout;
			public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<devDept.Geometry.Transformation>> transDic;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void UpwardArchShortening(ArchExpandOrContractInfo arch)
		{
			for (int i = 0; i < arch.viewportLayout.Entities.Count; i++)
			{
				var toothblock = arch.viewportLayout.Entities[i] as ToothBlockReference;
				if (toothblock == null)
					continue;
				var tooth = toothblock.EntityRefed;
				// Only upper-jaw Tooth blocks without EntityData are moved, and only when Num
				// parses as an integer; all other entities are skipped without error.
				if (tooth is Tooth && toothblock.EntityData == null && tooth.Location == DentalUpperLowerKind.Upper)
				{
					int toothIndex = 0;
					int value = 0;
					if (int.TryParse(tooth.Num, out toothIndex))
					{
						if (tooth.Side == DentalLeftRightKind.Left)
						{
							// Left teeth are offset from 8 and right teeth from 9; e.g. left Num
							// "3" gives 3-8 = -5, and delta 2 then moves the tooth by 2*-5*0.01 ≈
							// -0.1 in X.
							value = toothIndex - 8;
						}
						else//右侧
						{
							value = toothIndex - 9;
						}
						var movement = new Translation(arch.delta * value * DeltaToModelScale, 0, 0);
						// Composing into TransformationEnhance adds to earlier shifts rather than
						// replacing them, and the undo composes the inverse the same way.
						toothblock.TransformationEnhance *= movement;
						// Creates the block's log the first time the block is seen; each call then
						// appends one translation for each tooth it moves.
						if (!arch.transDic.Keys.Contains(toothblock.BlockName))
						{
							arch.transDic[toothblock.BlockName] = new List<Transformation>();
						}

						arch.transDic[toothblock.BlockName].Add(movement);
					}
				}
			}

			arch.viewportLayout.Invalidate();
			// The undo recomputes its offsets from this copy's delta rather than reading them back
			// from transDic.
			UndoRedoManager.Instance().Push(UpwardArchShorteningundo, arch, "");
		}

		/// <summary>
		/// Same shift as UpwardArchShortening, but with no redraw and no undo entry. viewportLayout must be a
		/// ViewportLayout, or the cast throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void UpwardArchShortening2(double delta, object viewportLayout, Dictionary<string, List<Transformation>> transDic)
		{
			// The cast runs in the loop condition, so a wrong argument type throws even when the
			// view has no entities.
			for (int i = 0; i < ((devDept.Eyeshot.ViewportLayout)viewportLayout).Entities.Count; i++)
			{
				var toothblock = ((devDept.Eyeshot.ViewportLayout)viewportLayout).Entities[i] as ToothBlockReference;
				if (toothblock == null)
					continue;
				var tooth = toothblock.EntityRefed;
				if (tooth is Tooth && toothblock.EntityData == null && tooth.Location == DentalUpperLowerKind.Upper)
				{
					int toothIndex = 0;
					int value = 0;
					if (int.TryParse(tooth.Num, out toothIndex))
					{
						if (tooth.Side == DentalLeftRightKind.Left)
						{
							value = toothIndex - 8;
						}
						else//右侧
						{
							value = toothIndex - 9;
						}
						var movement = new Translation(delta * value * DeltaToModelScale, 0, 0);
						toothblock.TransformationEnhance *= movement;
						if (!transDic.Keys.Contains(toothblock.BlockName))
						{
							transDic[toothblock.BlockName] = new List<Transformation>();
						}

						transDic[toothblock.BlockName].Add(movement);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void DownwardArchLengthening(ArchExpandOrContractInfo arch)
		{
			for (int i = 0; i < arch.viewportLayout.Entities.Count; i++)
			{
				var toothblock = arch.viewportLayout.Entities[i] as ToothBlockReference;
				if (toothblock == null)
					continue;
				var tooth = toothblock.EntityRefed;
				if (tooth is Tooth && toothblock.EntityData == null && tooth.Location == DentalUpperLowerKind.Lower)
				{
					int toothIndex = 0;
					int value = 0;
					if (int.TryParse(tooth.Num, out toothIndex))
					{
						if (tooth.Side == DentalLeftRightKind.Left)
						{
							// Lower teeth subtract a further 17 and flip the sign of delta; e.g.
							// left Num "20" gives 20-8-17 = -5, and delta 2 moves the tooth by
							// -2*-5*0.01 ≈ +0.1 in X.
							value = toothIndex - 8 - 17;
						}
						else//右侧
						{
							value = toothIndex - 9 - 17;
						}
						var movement = new Translation(-arch.delta * value * DeltaToModelScale, 0, 0);
						toothblock.TransformationEnhance *= movement;

						if (!arch.transDic.Keys.Contains(toothblock.BlockName))
						{
							arch.transDic[toothblock.BlockName] = new List<Transformation>();
						}

						arch.transDic[toothblock.BlockName].Add(movement);
					}
				}
			}

			arch.viewportLayout.Invalidate();
			// The lower-jaw undo inverts this translation but leaves the translation appended to
			// transDic in place.
			UndoRedoManager.Instance().Push(DownwardArchLengtheningundo, arch, "");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void DownwardArchLengthening2(double delta, object viewportLayout, Dictionary<string, List<Transformation>> transDic)
		{
			// Same filter, offsets and transDic logging as DownwardArchLengthening, but with no
			// Invalidate and no undo entry; viewportLayout must cast to ViewportLayout.
			for (int i = 0; i < ((devDept.Eyeshot.ViewportLayout)viewportLayout).Entities.Count; i++)
			{
				var toothblock = ((devDept.Eyeshot.ViewportLayout)viewportLayout).Entities[i] as ToothBlockReference;
				if (toothblock == null)
					continue;
				var tooth = toothblock.EntityRefed;
				if (tooth is Tooth && toothblock.EntityData == null && tooth.Location == DentalUpperLowerKind.Lower)
				{
					int toothIndex = 0;
					int value = 0;
					if (int.TryParse(tooth.Num, out toothIndex))
					{
						if (tooth.Side == DentalLeftRightKind.Left)
						{
							value = toothIndex - 8 - 17;
						}
						else//右侧
						{
							value = toothIndex - 9 - 17;
						}
						var movement = new Translation(-delta * value * DeltaToModelScale, 0, 0);
						toothblock.TransformationEnhance *= movement;

						if (!transDic.Keys.Contains(toothblock.BlockName))
						{
							transDic[toothblock.BlockName] = new List<Transformation>();
						}

						transDic[toothblock.BlockName].Add(movement);
					}
				}
			}
		}

		/// <summary>
		/// Converts delta units into model X units. Being a float, 0.01f is not exactly 0.01, so
		/// the offsets carry float rounding.
		/// </summary>
		private static float DeltaToModelScale = 0.01f;
	}
}
