// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a parameter interval [t0, t1] (e.g. a curve's domain).
using System;

namespace devDept.Geometry
{
    public struct Interval
    {
        public double t0;
        public double t1;

        public Interval(double t0, double t1) { this.t0 = t0; this.t1 = t1; }

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}, {1}]", t0, t1);
    }
}
