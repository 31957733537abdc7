/*
 * A quad entity marks the bite plane and is built in two steps: the static ResolveParams turns
 * four incisal points into a plane and four 2D corners, and the constructor hands those to the
 * Quad base. The mark always reports itself as mandibular, takes a GUID id on first read, and can
 * rebuild its geometry on a background task through ReCompileAsync.
 */
using System;
using System.Threading.Tasks;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;

using cyleLio.Core;
using cyleLio.Core.Model;

using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using Color = System.Drawing.Color;

namespace cyleLio.Model.Marks
{
    public class DentalBitePlane : Quad, IIdObject, IDentalObject, IEntityCompileAsync
    {
        /// <summary>
        /// The quad with the four corners ResolveParams gives, in the bite plane.
        /// </summary>
        public DentalBitePlane(devDept.Geometry.Plane plane, Point2D p1, Point2D p2, Point2D p3, Point2D p4) : base(plane, p1, p2, p3, p4)
        {
        }

        /// <summary>
        /// The plane passes through the midpoint of the two central incisors and through the two
        /// other incisor points; size is the distance between those two points and scales every
        /// corner offset. Example: an origin at X 0, Y 0 with size 10 gives corners (-20, 5), (-8,
        /// 25), (10, 25) and (20, 0).
        /// </summary>
        public static void ResolveParams(Point3D centralIncisor1, Point3D literalIncisor1, Point3D centralIncisor2, Point3D literalIncisor2, ViewportLayout viewportLayout, out devDept.Geometry.Plane plane, out Point2D p1, out Point2D p2, out Point2D p3, out Point2D p4)
        {
            Point3D origin = (centralIncisor1 + centralIncisor2) / 2d;
            plane = new devDept.Geometry.Plane(origin, literalIncisor1, literalIncisor2);
            double size = Point3D.Distance(literalIncisor1, literalIncisor2);
            p1 = new Point2D(origin.X - size * 2, origin.Y + size * 0.5);
            p2 = new Point2D(origin.X - size * 0.8, origin.Y + size * 2.5);
            p3 = new Point2D(origin.X + size * 1, origin.Y + size * 2.5);
            p4 = new Point2D(origin.X + size * 2, origin.Y);
        }

        public DentalType DentalType
        {
            get
            {
                return DentalType.Mandibulary;
            }
        }

        private string id;
        public string Id
        {
            get
            {
                // The id is created on the first read and then kept, so one instance always
                // returns the same id.
                if (string.IsNullOrEmpty(id))
                    id = Guid.NewGuid().ToString();

                return id;
            }
        }

        public Task ReCompileAsync(ViewportLayout viewportLayout)
        {
            return Task.Run(() =>
            {
                // Compile runs on a thread-pool task, and the viewport is invalidated afterwards
                // so it redraws with the new geometry.
                Compile(new CompileParams(viewportLayout));
                viewportLayout.Invalidate();
            });
        }

        private static Mesh CreateMarker(Color color, Point3D position)
        {
            // sphere at incisal points
            var greenMarker = Mesh.CreateSphere(0.7, 50, 50);
            greenMarker.ColorMethod = colorMethodType.byEntity;
            greenMarker.Color = color;
            greenMarker.TransformBy(new Translation(new Vector3D(Point3D.Origin, position)));
            return greenMarker;
        }
    }
}
