/*
 * Wraps an Eyeshot Surface by passing it to Surface's own constructor.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Model
{
    public class TempSurface : Surface
    {
        public TempSurface(Surface surface) : base(surface) { }
    }
}
