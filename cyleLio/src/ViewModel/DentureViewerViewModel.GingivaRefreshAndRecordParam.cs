/*
 * Manages gingiva display and record labels for the denture viewer. It removes gingiva entities
 * whose step index lies at or beyond the plan's step count plus an offset, then re-runs the
 * visibility pass for the current step. That pass shows the gingiva entity chosen for one step and
 * hides the rest. It prefers GingivaSurface entities and falls back to GingivaPart entities only
 * when no surfaces are in the viewport. Other helpers find teeth that share a step index with
 * another tooth, build a tooth number label, and push localized action names into the plan's
 * record.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Properties;
using cyleLio.Windows.Controls;
using cymeTo.DynamicGingival.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Clears gingiva entities whose StepIndex is at or above the step count plus
        /// Helper.BaseId, then re-runs the visibility pass for the current StepIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveEditGingival()
        {
            int max = Plan.Steps.Count + Helper.BaseId;
            // ToList takes a snapshot before removal, so the viewport's entity collection is not
            // changed while it is being enumerated.
            var value = ActiveViewportLayout.Entities.OfType<GingivaSurface>().Where(c => c.StepIndex >= max).ToList();
            if (value != null && value.Count > 0)
            {
                foreach (var surface in value)
                {
                    // Surfaces are detached through their own RemoveFromViewport call, while the
                    // parts below are removed from Entities directly.
                    surface.RemoveFromViewport(ActiveViewportLayout, null);
                }
            }
            var source = ActiveViewportLayout.Entities.OfType<GingivaPart>().Where(c => c.StepIndex >= max).ToList();
            if (source != null && source.Count > 0)
            {
                foreach (var part in source)
                {
                    ActiveViewportLayout.Entities.Remove(part);
                }
            }
            // Runs after the removal, so the visibility choice is made only among the gingiva
            // entities that remain.
            RefreshGingivalByIndex(ActiveViewportLayout, StepIndex);
        }

        /// <summary>
        /// Returns each tooth whose StepIndex matches the tooth at some other position in the list,
        /// in input order. The outer loop walks down from the tooth's position and the inner loop
        /// scans forward from each start, so together they cover the whole list. The lambda returns
        /// on the first match, so a visited tooth is added once. For example, step indexes [3, 5,
        /// 3] yield the first and third teeth.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ToothBase> GetTeethSharingStep(List<ToothBase> a)
        {
            var temp = new List<ToothBase>();
            var b = new Action<ToothBase>(toothBase =>
            {
                for (var index = a.IndexOf(toothBase); index >= 0; --index)
                {
                    for (int index1 = index; index1 < a.Count; index1++)
                    {
                        if (a[index1].StepIndex == toothBase.StepIndex && index1 != a.IndexOf(toothBase))
                        {
                            temp.Add(toothBase);
                            return;
                        }
                    }
                }
            });

            a.ForEach(b);
            return temp;
        }

        /// <summary>
        /// Builds a tooth label that reads "Pont" for pontics and the converted tooth number for
        /// other teeth. It is placed at b when given, else at the tooth's facial axis point, and
        /// oriented by an axis built from the tooth's position and its buccal, distal and extrusion
        /// vectors. It starts visible only when IsNumberOn is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Text CreateToothNumberText(ToothBase a, Point3D b = null)
        {
            Text text = GetLabelText(a is Pontic ? "Pont" : Helper.ConvertToothNum(a.Num), 1, b ?? a.FacialAxisPoint, new TeethAxis(a.Position, a.BuccalVector, a.DistalVector, a.ExtrusionVector), a, 0.5);
            text.Visible = IsNumberOn;
            return text;
        }

        /// <summary>
        /// Loads the localized text for each record action from Rs by key and passes the set to the
        /// plan's record. The strings are read even when there is no plan or record, and in that
        /// case nothing is passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshRecordParam()
        {
            RecordParam recordParam = new RecordParam();


            recordParam.EditLowerTooth = Rs.GetStringValue("EditLowerTooth");
            recordParam.EditUpperTooth = Rs.GetStringValue("EditUpperTooth");
            recordParam.EditBothTooth = Rs.GetStringValue("EditBothTooth");
            recordParam.EditSingleTooth = Rs.GetStringValue("EditSingleTooth");

            recordParam.AddAttachment = Rs.GetStringValue("AddAttachment");
            recordParam.RemoveAttachment = Rs.GetStringValue("RemoveAttachment");

            recordParam.AddIPR = Rs.GetStringValue("AddIPR");
            recordParam.RemoveIPR = Rs.GetStringValue("RemoveIPR");

            recordParam.AddLinear = Rs.GetStringValue("AddLinear");

            recordParam.AddSpace = Rs.GetStringValue("AddSpace");
            recordParam.RemoveSpace = Rs.GetStringValue("RemoveSpace");

            recordParam.LowerArchModify = Rs.GetStringValue("LowerArchModify");
            recordParam.UpperArchModify = Rs.GetStringValue("UpperArchModify");

            recordParam.LowerArchExpansion = Rs.GetStringValue("LowerArchExpansion");
            recordParam.LowerArchContraction = Rs.GetStringValue("LowerArchContraction");

            recordParam.UpperArchExpansion = Rs.GetStringValue("UpperArchExpansion");
            recordParam.UpperArchContraction = Rs.GetStringValue("UpperArchContraction");



            DentalPlan plan = this.Plan;
            if (plan != null)
            {
                DentalRecord record = plan.Record;
                if (record != null)
                {
                    record.SetRecordParam(recordParam);
                }
            }
        }


        /// <summary>
        /// Shows the gingiva entity chosen for one step and hides all others. GingivaPart entities
        /// are handled only when the viewport holds no GingivaSurface at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshGingivalByIndex(DentureControl viewportLayout, int index)
        {
            int dataIndex;
            // Indexes above 1000 skip the rounding and are matched exactly. Otherwise
            // gingivaStepInterval must be nonzero, or the division throws DivideByZeroException.
            if (index > 1000)
            {
                dataIndex = index;
            }
            else
            {
                // Integer division rounds the step down to a multiple of gingivaStepInterval. For example,
                // with a divisor of 5, index 7 gives 5 and index 10 gives 10.
                dataIndex = index / gingivaStepInterval * gingivaStepInterval;
            }

            var gingivaSurfaces = viewportLayout.Entities.OfType<GingivaSurface>().ToList();
            if (gingivaSurfaces != null && gingivaSurfaces.Count > 0)
            {
                // On the last step, an entity stored at the exact index, or at index plus 1000,
                // takes priority over the rounded dataIndex. For example, with 12 steps and a
                // divisor of 5, index 11 rounds to 10. If any surface has StepIndex 11 or higher,
                // only those at 11 or 1011 are shown; otherwise the surface at 10 is shown.
                if (index == Plan.Steps.Count - 1)
                {
                    int gingivaSurfaceCount = gingivaSurfaces.Count(c => c.StepIndex >= index);
                    foreach (var gingivaSurface in gingivaSurfaces)
                    {
                        if (gingivaSurfaceCount != 0)
                        {
                            if (gingivaSurface.StepIndex == index || gingivaSurface.StepIndex == index + 1000)
                            {
                                gingivaSurface.SetVisible(true);
                            }
                            else
                            {
                                gingivaSurface.SetVisible(false);
                            }
                        }
                        else if (gingivaSurface.StepIndex == dataIndex)
                        {
                            gingivaSurface.SetVisible(true);
                        }
                        else
                        {
                            gingivaSurface.SetVisible(false);
                        }
                    }
                }
                else
                {
                    // Before the last step only an exact match on dataIndex is shown, so steps
                    // between multiples of the interval show the gingiva stored at the lower
                    // multiple.
                    foreach (var gingivaSurface2 in gingivaSurfaces)
                    {
                        if (gingivaSurface2.StepIndex == dataIndex)
                        {
                            gingivaSurface2.SetVisible(true);
                        }
                        else
                        {
                            gingivaSurface2.SetVisible(false);
                        }
                    }
                }
            }
            else
            {
                var gingivaParts = viewportLayout.Entities.OfType<GingivaPart>().ToList();
                if (gingivaParts != null && gingivaParts.Count > 0)
                {
                    if (index == Plan.Steps.Count - 1)
                    {
                        // In this branch Plan.Steps.Count - 1 equals index, so this count follows
                        // the same rule as the surface case above.
                        int gingivaPartCount = gingivaParts.Count(c => c.StepIndex >= Plan.Steps.Count - 1);
                        foreach (var gingivaPart in gingivaParts)
                        {
                            if (gingivaPartCount != 0)
                            {
                                if (gingivaPart.StepIndex == index || gingivaPart.StepIndex == index + 1000)
                                {
                                    gingivaPart.SetVisible(true);
                                }
                                else
                                {
                                    gingivaPart.SetVisible(false);
                                }
                            }
                            else if (gingivaPart.StepIndex == dataIndex)
                            {
                                gingivaPart.SetVisible(true);
                            }
                            else
                            {
                                gingivaPart.SetVisible(false);
                            }
                        }
                    }
                    else
                    {
                        foreach (var data in gingivaParts)
                        {
                            if (data.StepIndex == dataIndex)
                            {
                                data.SetVisible(true);
                            }
                            else
                            {
                                data.SetVisible(false);
                            }
                        }
                    }
                }
            }

            // Invalidate asks the control to redraw, so the visibility changes appear on screen.
            viewportLayout.Invalidate();
        }
    }
}
