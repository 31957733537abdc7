/*
 * Measures the gap between two meshes along the line joining their centres, taken parallel to the
 * given plane. Each mesh centre is the average of its vertices. Left vertices on the side facing
 * the right mesh shoot a short probe segment along that line. The probe is tested against right
 * triangles lying wholly on the side facing back. The smallest signed distance to a hit is
 * returned.
 */
using System;
using System.Collections.Generic;

public class CollisionTeeth
{
    public static double SliceCut(devDept.Eyeshot.Entities.Mesh leftcmesh, devDept.Eyeshot.Entities.Mesh rightcmesh,
        devDept.Geometry.Plane plane, double threshold = Math.PI/3.0)
    {
        var points = new List<devDept.Geometry.Point3D>();
        var min = double.MaxValue;

        var centerPoint = new devDept.Geometry.Point3D();
        var newCenterPoint = new devDept.Geometry.Point3D();
        var direction = new devDept.Geometry.Vector3D();
        // Centre is the plain vertex average, so an empty vertex array divides by zero.
        for (var i = 0; i < leftcmesh.Vertices.Length; i++)
        {
            centerPoint += leftcmesh.Vertices[i];
        }
        centerPoint /= leftcmesh.Vertices.Length;

        devDept.Geometry.Plane newcp;

        for (var i = 0; i < rightcmesh.Vertices.Length; i++)
        {
            newCenterPoint += rightcmesh.Vertices[i];
        }
        newCenterPoint /= rightcmesh.Vertices.Length;
        // Both centres are projected into the plane first, so the direction lies in the plane and
        // ignores any offset along its normal.
        direction = new devDept.Geometry.Vector3D(plane.PointAt(plane.Project(centerPoint)), plane.PointAt(plane.Project(newCenterPoint)));
        direction.Normalize();
        // cp faces from the left centre toward the right mesh, and newcp faces back from the right
        // centre toward the left mesh.
        var cp = new devDept.Geometry.Plane(centerPoint, direction);
        newcp = new devDept.Geometry.Plane(newCenterPoint, -1 * direction);
        for (var i = 0; i < leftcmesh.Vertices.Length; i++)
        {
            if (leftcmesh.Vertices[i].DistanceTo(cp) > 0)
            {
                points.Add(leftcmesh.Vertices[i]);
            }
        }

        for (var i = 0; i < points.Count; i++)
        {
            // The probe runs 20 units each way, so only hits within that distance of the vertex
            // count.
            var p = points[i] + direction * 20;
            for (var j = 0; j < rightcmesh.Triangles.Length; j++)
            {
                var p2 = points[i] - direction * 20;

                // A triangle is skipped if any of its vertices lies behind newcp.
                if (newcp.DistanceTo(rightcmesh.Vertices[rightcmesh.Triangles[j].V1]) < 0)
                {
                    continue;
                }

                if (newcp.DistanceTo(rightcmesh.Vertices[rightcmesh.Triangles[j].V2]) < 0)
                {
                    continue;
                }

                if (newcp.DistanceTo(rightcmesh.Vertices[rightcmesh.Triangles[j].V3]) < 0)
                {
                    continue;
                }

                var tr =
                    new devDept.Eyeshot.Entities.Triangle(rightcmesh.Vertices[rightcmesh.Triangles[j].V1],
                        rightcmesh.Vertices[rightcmesh.Triangles[j].V2],
                        rightcmesh.Vertices[rightcmesh.Triangles[j].V3]);
                var plane_ = new devDept.Geometry.Plane(tr.Vertices[0], tr.Vertices[1], tr.Vertices[2]);

                devDept.Geometry.Point3D intersPoints;

                devDept.Geometry.Utility.LinePlaneIntersection(p, p2, plane_.Equation, out intersPoints);

                if (intersPoints == null)
                {
                    continue;
                }

                if (
                    !cymeTo.Algorithm3D.Model.CommonMethod.IsPointInsideTriangle(tr, intersPoints)) continue;

                var lentemp = new devDept.Geometry.Vector3D(points[i], intersPoints);

                var len = lentemp.Length;
                lentemp.Normalize();
                // This is the hit's signed distance along direction: a hit 3 units ahead gives 3,
                // and one 3 units behind gives -3, meaning overlap.
                var lentemp2 = Math.Cos(devDept.Geometry.Vector3D.AngleBetween(lentemp, direction)) * len;
                if (lentemp2 < min)
                {
                    min = lentemp2;
                }
            }
        }

        // Stays double.MaxValue when no probe hits any triangle.
        return min;
    }
}
