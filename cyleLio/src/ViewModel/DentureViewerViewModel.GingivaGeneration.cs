/*
 * Keeps two per-step maps, upperGingivaByStep and lowerGingivaByStep, in line with the gum models
 * in the active viewport, with one entry per step for each arch. GenerationGingival builds gum for
 * a step from a list of teeth and stores it under that step. SaveEditGingival takes an edited
 * copy, found in the viewport at the step index plus Helper.BaseId, and makes it the gum for the
 * step itself. RemoveGingivalByKey drops a step's map entries and its offset copies, then
 * refreshes the view. Whether the first tooth has BoundPoints decides the model type: GingivaPart
 * when set, GingivaSurface otherwise.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using cymeTo.DynamicGingival.Model;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 全局牙体交互控件ViewModel
    /// </summary>
    public partial class DentureViewerViewModel
    {
        #region 牙龈刷新并且在刷新状态下断开支持索引更新
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SaveEditGingival(int index)
        {
            // The first tooth's BoundPoints alone decides which entity type is handled for both
            // arches, so ToothList must not be empty, because First throws on an empty sequence.
            if (ToothList.First().EntityRefed.BoundPoints != null)
            {
                // The edited gum sits at an offset step. For index 3 it is looked up at 3 +
                // Helper.BaseId and then renumbered to 3 below. SingleOrDefault throws if more
                // than one Max part shares that step.
                var max = index + Helper.BaseId;
                var dyncolmax = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(x => x.flag == "Max" && x.StepIndex == max).SingleOrDefault();
                if (dyncolmax != null)
                {
                    // The part now stored at the real step is removed before the edited copy is
                    // renumbered, so only one Max part is left at index.
                    var oldmax = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(x => x.flag == "Max" && x.StepIndex == index).SingleOrDefault();
                    if (oldmax != null)
                        ActiveViewportLayout.Entities.Remove(oldmax);
                    // Renumbering makes the edited copy the gum for the step. The map then points
                    // at the same entity that stays in the viewport.
                    dyncolmax.StepIndex = index;
                    // An existing entry is overwritten and a new one is added, so Add only runs
                    // for a key that is not yet present.
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = dyncolmax;
                    }
                    else
                        upperGingivaByStep.Add(index, dyncolmax);
                }
                // This branch looks up the lower gum as GingivaPart with flag "Mand", as the
                // upper gum above is looked up as GingivaPart with flag "Max".
                var dyncolmand = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(x => x.flag == "Mand" && x.StepIndex == max).SingleOrDefault();
                // Mirrors the Max branch for the lower arch and writes into lowerGingivaByStep.
                if (dyncolmand != null)
                {
                    var oldmand = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(x => x.flag == "Mand" && x.StepIndex == index).SingleOrDefault();
                    if (oldmand != null)
                        ActiveViewportLayout.Entities.Remove(oldmand);
                    dyncolmand.StepIndex = index;
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = dyncolmand;
                    }
                    else
                        lowerGingivaByStep.Add(index, dyncolmand);
                }
            }
            else
            {
                // Uses the same offset lookup for GingivaSurface models, which applies when the
                // first tooth carries no BoundPoints.
                var max = index + Helper.BaseId;
                var colmax = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(x => x.flag == "Max" && x.StepIndex == max).SingleOrDefault();
                if (colmax != null)
                {
                    // A GingivaSurface is taken out with RemoveFromViewport rather than
                    // Entities.Remove, unlike a GingivaPart in the branch above.
                    var oldmax = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(x => x.flag == "Max" && x.StepIndex == index).SingleOrDefault();
                    if (oldmax != null)
                        oldmax.RemoveFromViewport(ActiveViewportLayout, null);
                    colmax.StepIndex = index;
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = colmax;
                    }
                    else
                        upperGingivaByStep.Add(index, colmax);
                }
                // Mirrors the upper surface branch for Mand surfaces and writes into
                // lowerGingivaByStep.
                var colmand = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(x => x.flag == "Mand" && x.StepIndex == max).SingleOrDefault();
                if (colmand != null)
                {
                    var oldmand = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(x => x.flag == "Mand" && x.StepIndex == index).SingleOrDefault();
                    if (oldmand != null)
                        oldmand.RemoveFromViewport(ActiveViewportLayout, null);
                    colmand.StepIndex = index;
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = colmand;
                    }
                    else
                        lowerGingivaByStep.Add(index, colmand);
                }
            }
        }
        #endregion

        #region 自动刷新机制
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerationGingival(List<ToothBase> tbrList, int index, DentalType dentalType = DentalType.Anterior)
        {
            // Only the first tooth's BoundPoints selects the generator for the whole list, so
            // tbrList must be non-empty.
            if (tbrList.First().BoundPoints != null)
            {
                // Anterior builds both arches, Maxillary only the upper and Mandibulary only the
                // lower. Any other DentalType leaves both maps unchanged.
                if (dentalType == DentalType.Anterior)
                {
                    // Teeth are split by Location, and the bool argument is true for the upper
                    // arch and false for the lower. Each result gets the default gum material,
                    // colour by layer and the step number before it is stored.
                    var gpMax = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList(), true);
                    gpMax.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                    gpMax.ColorMethod = colorMethodType.byLayer;
                    gpMax.StepIndex = index;
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = gpMax;
                    }
                    else
                        upperGingivaByStep.Add(index, gpMax);
                    // Builds the lower arch in the same way as the upper one, so an Anterior call
                    // overwrites or adds one entry in each map under index.
                    var gpMand = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList(), false);
                    gpMand.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                    gpMand.ColorMethod = colorMethodType.byLayer;
                    gpMand.StepIndex = index;
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = gpMand;
                    }
                    else
                        lowerGingivaByStep.Add(index, gpMand);
                }
                else if (dentalType == DentalType.Maxillary)
                {
                    // Builds only the upper arch, which leaves any lower entry for this step as it
                    // was.
                    var gpMax = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList(), true);
                    gpMax.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                    gpMax.ColorMethod = colorMethodType.byLayer;
                    gpMax.StepIndex = index;
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = gpMax;
                    }
                    else
                        upperGingivaByStep.Add(index, gpMax);
                }
                else if (dentalType == DentalType.Mandibulary)
                {
                    // Builds only the lower arch, which leaves any upper entry for this step as it
                    // was.
                    var gpMand = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList(), false);
                    gpMand.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                    gpMand.ColorMethod = colorMethodType.byLayer;
                    gpMand.StepIndex = index;
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = gpMand;
                    }
                    else
                        lowerGingivaByStep.Add(index, gpMand);
                }
            }
            else
            {
                // Surface generation takes the arch as a DentalType and receives only that arch's
                // teeth. Its result is stored as returned, with no material, colour or StepIndex
                // set here.
                if (dentalType == DentalType.Anterior)
                {
                    var gsMax = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Maxillary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList());
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = gsMax;
                    }
                    else
                        upperGingivaByStep.Add(index, gsMax);
                    var gsMand = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Mandibulary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList());
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = gsMand;
                    }
                    else
                        lowerGingivaByStep.Add(index, gsMand);
                }
                else if (dentalType == DentalType.Maxillary)
                {
                    // Regenerates only the upper surface, which leaves lowerGingivaByStep
                    // untouched.
                    var gsMax = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Maxillary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList());
                    if (upperGingivaByStep.Keys.Contains(index))
                    {
                        upperGingivaByStep[index] = gsMax;
                    }
                    else
                        upperGingivaByStep.Add(index, gsMax);
                }
                else if (dentalType == DentalType.Mandibulary)
                {
                    // Regenerates only the lower surface, which leaves upperGingivaByStep
                    // untouched.
                    var gsMand = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Mandibulary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList());
                    if (lowerGingivaByStep.Keys.Contains(index))
                    {
                        lowerGingivaByStep[index] = gsMand;
                    }
                    else
                        lowerGingivaByStep.Add(index, gsMand);
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GenerationGingival(List<ToothBase> tbrList)
        {
            // Uses the same BoundPoints test as the indexed overload, but gives dynamic parts
            // StepIndex 0 and writes to neither map.
            if (tbrList.First().BoundPoints != null)
            {
                var gpMax = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList(), true);
                var gpMand = GingivaWorkerManager.DynamicGingivaGenerationByStep(tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList(), false);
                gpMax.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                gpMax.ColorMethod = colorMethodType.byLayer;
                // Both dynamic parts get the same default material and colour by layer as in the
                // indexed overload.
                gpMax.StepIndex = 0;
                gpMand.MaterialName = Helper.Gingival_Cover_DefaultMaterials;
                gpMand.ColorMethod = colorMethodType.byLayer;
                gpMand.StepIndex = 0;
            }
            else
            {
                var gsMax = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Maxillary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Upper).ToList());
                var gsMand = GingivaWorkerManager.GenerationSingleDentalGingivaWithTooth(DentalType.Mandibulary, tbrList.Where(x => x.Location == DentalUpperLowerKind.Lower).ToList());
            }
        }
        #endregion
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveGingivalByKey(int key)
        {
            // Map entries for the key are removed first, and a key that is not present is skipped.
            if (upperGingivaByStep.Keys.Contains(key))
            {
                upperGingivaByStep.Remove(key);
            }
            if (lowerGingivaByStep.Keys.Contains(key))
            {
                lowerGingivaByStep.Remove(key);
            }
            // Viewport copies are matched by the offset step only, so both Max and Mand entities
            // there are removed. For example, key 2 removes every gum entity at 2 + Helper.BaseId
            // but not the gum at step 2 itself.
            var max = key + Helper.BaseId;
            // ToList takes a snapshot before any removal, so the loop does not enumerate Entities
            // while changing it.
            var ge3d = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(x => x.StepIndex == max).ToList();
            if (ge3d != null)
            {
                if (ge3d.Count > 0)
                {
                    foreach (var item in ge3d)
                    {
                        item.RemoveFromViewport(ActiveViewportLayout, null);
                    }
                }
            }
            // GingivaPart copies at the same offset are removed with Entities.Remove, the same way
            // SaveEditGingival discards an old GingivaPart.
            var dge3d = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(x => x.StepIndex == max).ToList();
            if (dge3d != null)
            {
                if (dge3d.Count > 0)
                {
                    foreach (var item in dge3d)
                    {
                        ActiveViewportLayout.Entities.Remove(item);
                    }
                }
            }
            // The refresh uses the viewer's current StepIndex rather than key, so the step on
            // display is redrawn after the removal.
            RefreshGingivalByIndex(this.ActiveViewportLayout, StepIndex);
        }
    }
}
