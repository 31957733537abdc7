/*
 * Reverses the sideways tooth shifts made by the arch shortening and lengthening methods. Each
 * undo method walks the view's entities and picks the same teeth as its forward method. It
 * recomputes the same X translation from the tooth number, the side and the stored delta, and
 * composes that translation's inverse into TransformationEnhance. It then redraws and pushes the
 * forward method back with the same info, so each call pushes its counterpart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;
using cyleLio.Common;
using cyleLio.Model;
using cymeTo.UndoRedoManager;
using cyleLio.Core;
using cyleLio.Windows.Controls;

namespace cyleLio.Algorithms
{
    public static partial class algorithm3d
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void DownwardArchLengtheningundo(algorithm3d.ArchExpandOrContractInfo arch)
        {
            for (int i = 0; i < arch.viewportLayout.Entities.Count; i++)
            {
                var toothblock = arch.viewportLayout.Entities[i] as ToothBlockReference;
                if (toothblock == null)
                    continue;
                var tooth = toothblock.EntityRefed;
                // Only lower-jaw Tooth blocks with no EntityData are moved, the same filter the
                // forward method uses; a Num that does not parse as an integer leaves the block
                // untouched.
                if (tooth is Tooth && toothblock.EntityData == null && tooth.Location == DentalUpperLowerKind.Lower)
                {
                    int toothIndex = 0;
                    int value = 0;
                    if (int.TryParse(tooth.Num, out toothIndex))
                    {
                        if (tooth.Side == DentalLeftRightKind.Left)
                        {
                            // These are the same offsets as DownwardArchLengthening, e.g. left Num
                            // "20" gives 20-8-17 = -5, so the inverse cancels the forward shift
                            // when nothing else was composed into TransformationEnhance in
                            // between.
                            value = toothIndex - 8 - 17;
                        }
                        else//右侧
                        {
                            value = toothIndex - 9 - 17;
                        }
                        // The forward translation is rebuilt and then inverted, which for a
                        // translation is the opposite X shift: with delta 2 and value -5 the
                        // forward move is about +0.1 and this undo applies about -0.1.
                        var movement = new Translation(-arch.delta * value * DeltaToModelScale, 0, 0);
                        var inverseMovement = new Transformation(movement.Matrix);
                        inverseMovement.Invert();
                        toothblock.TransformationEnhance *= inverseMovement;
                    }
                }
            }
            arch.viewportLayout.Invalidate();
            // Pushes the forward method with the same arch copy; delta is fixed in that struct
            // copy, while viewportLayout and transDic are shared references.
            UndoRedoManager.Instance().Push(DownwardArchLengthening, arch, "");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private static void UpwardArchShorteningundo(algorithm3d.ArchExpandOrContractInfo arch)
        {
            for (int i = 0; i < arch.viewportLayout.Entities.Count; i++)
            {
                var toothblock = arch.viewportLayout.Entities[i] as ToothBlockReference;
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
                        // Upper teeth use index-8 on the left and index-9 on the right with a
                        // positive delta sign, matching UpwardArchShortening, so this inverse
                        // cancels that shift.
                        var movement = new Translation(arch.delta * value * DeltaToModelScale, 0, 0);
                        var inverseMovement = new Transformation(movement.Matrix);
                        inverseMovement.Invert();
                        toothblock.TransformationEnhance *= inverseMovement;

                        // Keeps transDic in step with the undone shift by removing the
                        // LastOrDefault entry from this block's list; the lower-jaw undo above
                        // does not touch transDic.
                        if (arch.transDic.Keys.Contains(toothblock.BlockName) && arch.transDic[toothblock.BlockName].Count != 0)
                        {
                            arch.transDic[toothblock.BlockName].Remove(arch.transDic[toothblock.BlockName].LastOrDefault());
                        }
                    }
                }
            }
            arch.viewportLayout.Invalidate();
            UndoRedoManager.Instance().Push(UpwardArchShortening, arch, "");
        }
    }
}
