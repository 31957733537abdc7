/*
 * A concrete curve that adds nothing to CurveBase, used for curve types that need no extra
 * behavior such as markers.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Geometry;
using cyleLio.Common;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace cyleLio.Model.Curves
{
    public class DentalCurve : CurveBase
    {
        public DentalCurve(CurveTypes curveType, int degree, IList<Point3D> ctrlPoints) : base(curveType,degree, ctrlPoints)
        {
        }
    }
}
