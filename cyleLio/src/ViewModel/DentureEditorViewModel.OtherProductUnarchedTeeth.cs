/*
 * Collects denture teeth that still have no vacuole mesh, limited to the symbols listed in
 * UpperArchMethod's upper and lower unaligned sets for each jaw. The jaw lists are rebuilt from
 * Plan.Denture.Teeth on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Method;
using Attachment=cyleLio.Core.Model.Attachment;
using ToothBlockReference = cyleLio.Model.ToothBlockReference;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        /// <summary>
        /// Filters the whole tooth list again on each access, so each read returns a fresh list.
        /// </summary>
        private List<ToothBlockReference> UpperTeeth => Plan.Denture.Teeth.Where(t => t.Location == DentalUpperLowerKind.Upper).ToList();
        private List<ToothBlockReference> LowerTeeth => Plan.Denture.Teeth.Where(t => t.Location == DentalUpperLowerKind.Lower).ToList();
        /// <summary>
        /// Null when Plan or its first treatment step is null.
        /// </summary>
        private List<Attachment> Attachments => Plan?.FirstTreatmentStep()?.Attachments;

        List<ToothBlockReference> UnArchedTooth
        {
            get
            {
                var upper = UpperTeeth.Where(t => t.VacuolesMesh == null).Select(t => (int)t.Symbol).ToList();
                var lower = LowerTeeth.Where(t => t.VacuolesMesh == null).Select(t => (int)t.Symbol).ToList();


                List<ToothBlockReference> unPlacedTooth = new List<ToothBlockReference>();
                // When 14 upper and 14 lower teeth all lack a mesh, focus moves to Control and the
                // getter returns null, not an empty list.
                if (upper.Count() == 14 && lower.Count() == 14)
                {
                    Control.Focus();
                    return null;
                }
                // Keeps a tooth only if it lacks a mesh and its symbol is in the unaligned set for
                // its own jaw.
                Plan.Denture.Teeth.ForEach(t => {
                if (t.Location == DentalUpperLowerKind.Upper && UpperArchMethod.upperTeethUnalign.Contains((int)t.Symbol) && t.VacuolesMesh == null)
                {
                    unPlacedTooth.Add(t);
                }
                else if(t.Location == DentalUpperLowerKind.Lower && UpperArchMethod.lowerTeethUnalign.Contains((int)t.Symbol) && t.VacuolesMesh == null)
                {
                    unPlacedTooth.Add(t);
                }
                });


                return unPlacedTooth;
            }
        }
    }
}
