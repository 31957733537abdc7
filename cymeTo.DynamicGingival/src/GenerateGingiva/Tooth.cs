/*
 * Pairs a tooth mesh with a local frame made from an origin and three axis vectors.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;

namespace cymeTo.DynamicGingival.GenerateGingiva
{
    public class Tooth
    {
        public Mesh cmesh;
        public LocalAxis axis;

        public Tooth(Mesh m, Point3D o, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
        {
            this.cmesh = m;
            // The vectors go to LocalAxis in the x, y, z order received.
            axis = new LocalAxis(o, xAxis, yAxis, zAxis);
        }
    }
}
