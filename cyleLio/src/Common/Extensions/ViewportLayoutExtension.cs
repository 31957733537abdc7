/*
 * Extension methods on an Eyeshot ViewportLayout that pick tooth block references out of its
 * entity list. ToothBlockReferenceList scans every entity in order, while
 * ToothSuperBlockReferenceList returns a new empty list without reading the layout.
 */
using System.Runtime.CompilerServices;
using cyleLio.Model;
using devDept.Eyeshot;
using System.Collections.Generic;
namespace cyleLio.Common.Extensions
{
    public static class ViewportLayoutExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ToothBlockReference> ToothBlockReferenceList(this ViewportLayout viewportLayout)
        {
            var list = new List<ToothBlockReference>();

            for (int i = 0; i < viewportLayout.Entities.Count; i++)
            {
                // An entity is kept only if it is a ToothBlockReference whose EntityRefed is set
                // and whose EntityData and VacuolesMesh are both null, and the result keeps the
                // order of Entities.
                if (viewportLayout.Entities[i] is ToothBlockReference br && br.EntityRefed != null && br.EntityData == null && br.VacuolesMesh == null)
                {
                    list.Add(br);
                }
            }

            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ToothBlockReference> ToothSuperBlockReferenceList(this ViewportLayout v)
        {
            return new List<ToothBlockReference>();
        }
    }
}
