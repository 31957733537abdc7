using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.DynamicGingival.GenerateGingiva;
using ToothAxis = cyleLio.Core.Model.NumberBlockReference.TeethAxis;

namespace cyleLio.Model
{
    /// <summary>
    /// 牙面修复：从变形后的牙网格按牙轴重建牙面（Surface）
    /// </summary>
    public static class RepairTooth
    {
        private const int AngleCount = 16;

        /// <summary>
        /// Rebuilds the tooth face as a degree-1 surface around the tooth axis: rows go round the axis
        /// (AngleCount directions from AxisX towards AxisY), columns climb from the height of basePoint to
        /// the crown top in steps of about tolerance. Each control point lies on the outermost vertex of its
        /// angle sector and height slab, so [row, lowest column] is on the gingival side as the callers read
        /// it. The mesh itself is not changed.
        /// </summary>
        public static Surface Repair(Mesh mesh, ToothAxis axis, Point3D basePoint, double tolerance)
        {
            if (mesh == null || mesh.Vertices == null || mesh.Vertices.Length == 0)
                return null;
            Vector3D x = (Vector3D)axis.AxisX.Clone(), y = (Vector3D)axis.AxisY.Clone(), z = (Vector3D)axis.AxisZ.Clone();
            x.Normalize(); y.Normalize(); z.Normalize();
            Point3D o = axis.OriginalPoint;

            double bottom = Vector3D.Dot(new Vector3D(o, basePoint), z), top = bottom;
            foreach (Point3D v in mesh.Vertices)
                top = Math.Max(top, Vector3D.Dot(new Vector3D(o, v), z));
            int heightCount = Math.Max(2, (int)Math.Ceiling((top - bottom) / tolerance) + 1);
            double step = (top - bottom) / (heightCount - 1);

            // Outermost radius per sector and slab.
            double[,] radius = new double[AngleCount, heightCount];
            foreach (Point3D v in mesh.Vertices)
            {
                Vector3D r = new Vector3D(o, v);
                double h = Vector3D.Dot(r, z);
                if (h < bottom - tolerance)
                    continue;
                int j = step > 0 ? (int)Math.Round((h - bottom) / step) : 0;
                j = Math.Max(0, Math.Min(heightCount - 1, j));
                double a = Math.Atan2(Vector3D.Dot(r, y), Vector3D.Dot(r, x));
                int i = (int)Math.Round((a < 0 ? a + 2 * Math.PI : a) / (2 * Math.PI / AngleCount)) % AngleCount;
                double rad = Math.Sqrt(Math.Pow(Vector3D.Dot(r, x), 2) + Math.Pow(Vector3D.Dot(r, y), 2));
                radius[i, j] = Math.Max(radius[i, j], rad);
            }

            Point3D[,] controlPoints = new Point3D[AngleCount + 1, heightCount];
            for (int i = 0; i <= AngleCount; i++)
            {
                int sector = i % AngleCount;
                double a = 2 * Math.PI * sector / AngleCount;
                Vector3D d = x * Math.Cos(a) + y * Math.Sin(a);
                double last = 0;
                for (int j = 0; j < heightCount; j++)
                {
                    // An empty slab keeps the radius of the slab below it.
                    if (radius[sector, j] > 0)
                        last = radius[sector, j];
                    controlPoints[i, j] = o + z * (bottom + step * j) + d * last;
                }
            }
            return new Surface(1, GingivaWorker.ClampedKnots(AngleCount + 1, 1), 1, GingivaWorker.ClampedKnots(heightCount, 1), controlPoints);
        }
    }
}
