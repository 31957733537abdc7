/*
 * Shared base for the dental curves. It stores the curve type and derives the jaw from it. It also
 * gives each curve a lazily created GUID id and fixed display settings. It adds the curve to,
 * removes it from and asynchronously recompiles it in an Eyeshot viewport layout.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace cyleLio.Model.Curves
{
    public abstract class CurveBase : Curve, IIdObject, IDentalObject, IEntityCompileAsync
    {
        public DentalType DentalType { get; protected set; }

        private string id;
        /// <summary>
        /// Generated on first read and then stable for the object's life; there is no setter.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString();
                }
                return id;
            }
        }

        private CurveTypes _curveType;

        public CurveTypes CurveType
        {
            get => _curveType;
        }

        public CurveBase(CurveTypes curveType,int degree, IList<Point3D> ctrlPoints)
            : base(degree, ctrlPoints)
        {
            this._curveType = curveType;
            // With byEntity, the entity's own color, line type and weight apply. Curves are drawn
            // at weight 4 and cannot be picked.
            ColorMethod = colorMethodType.byEntity;
            LineTypeMethod = colorMethodType.byEntity;
            LineWeightMethod = colorMethodType.byEntity;
            LineWeight = 4;
            Selectable = false;
            DentalType = SetDentalType(curveType);
        }

        public virtual void AddIntoViewportLayout(ViewportLayout viewportLayout)
        {
            viewportLayout.Entities.Add(this);
        }

        public virtual void RemoveFromViewportLayout(ViewportLayout viewportLayout)
        {
            viewportLayout.Entities.Remove(this);
        }
        /// <summary>
        /// Types not listed here, including the real-time arch curves, fall through to Anterior.
        /// </summary>
        public static DentalType SetDentalType(CurveTypes curveType)
        {
            switch (curveType)
            {
                case CurveTypes.CompensationCurve:
                case CurveTypes.WilsonCurveUpper:
                case CurveTypes.OriginalArchCurveUpper:
                    return DentalType.Maxillary;
                case CurveTypes.SpeeCurve:
                case CurveTypes.WilsonCurveLower:
                case CurveTypes.OriginalArchCurveLower:
                    return DentalType.Mandibulary;
                default:
                    break;
            }
            return DentalType.Anterior;
        }

        /// <summary>
        /// Compile runs on a thread-pool thread, and Invalidate then asks the viewport to redraw.
        /// </summary>
        public Task ReCompileAsync(ViewportLayout viewportLayout)
        {
            return Task.Run(() =>
            {
                Compile(new CompileParams(viewportLayout));
                viewportLayout.Invalidate();
            });
        }
    }
}
