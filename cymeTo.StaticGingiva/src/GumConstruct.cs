/*
 * Builds the gingiva meshes for a jaw from two sets of tooth boundary chains, one lingual and one
 * buccal. The constructor turns each set into a boundary and joins the two through a local frame
 * whose z axis is the given normal. It then stacks the joined boundary and three contour rings
 * into parallel point and normal grids. GumAboveTooth builds from those grids, and its meshes, top
 * surface and surface points are copied into this object's fields during construction.
 */
using System;
using devDept.Geometry;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using cymeTo.Outsource.MeshAlgorithm;

namespace cymeTo.StaticGingiva
{
    public class GumConstruct
    {
        /// <summary>
        /// Row 0 holds the joined boundary points, and rows 1 to 3 hold the contour rings in the
        /// order WholeBoundary returned them.
        /// </summary>
        public List<List<Point3D>> plist;

        /// <summary>
        /// Holds the normals that match plist, row by row and index by index.
        /// </summary>
        List<List<Vector3D>> vlist;

        ComputableMesh upGum;
        public ComputableMesh Up_gum
        {
            get { return upGum; }
        }

        ComputableMesh downGum;
        public ComputableMesh Down_gum
        {
            get { return downGum; }
        }

        ComputableMesh cover;
        public ComputableMesh Cover
        {
            get { return cover; }
        }

        public PlanarSurface topSurface;

        public List<Point3D> pSurface = new List<Point3D>();

        public List<List<Point3D>> lingualJunctions = new List<List<Point3D>>();

        public List<List<Point3D>> buccalJunctions = new List<List<Point3D>>();

        public GumConstruct(List<List<NormalPoint>> nps1, List<List<NormalPoint>> nps2, Vector3D zNormal, double zmid, double zup)
        {
            //Get the boundary of the lingual jaw and buccal jaw
            LingualJawBoundary linguJaw = new LingualJawBoundary(nps1);
            BuccalJawBoundary buccalJaw = new BuccalJawBoundary(nps2);
            // Junctions are the bridge points inserted between consecutive tooth chains, copied
            // out of each side's boundary.
            lingualJunctions.AddRange(linguJaw.junctions);
            buccalJunctions.AddRange(buccalJaw.junctions);

            //Create local axis
            LocalAxis axis = CreateAxis(zNormal, new Point3D());

            //Combine the two parts to get the entire gum
            EntireJawBoundary entJaw = new EntireJawBoundary(linguJaw, buccalJaw, axis);

            //Construct isoparameters contour in different z coordinate
            var jawcontour = entJaw.WholeBoundary(zmid, zup);

            List<Point3D> ps = new List<Point3D>();
            List<Vector3D> vs = new List<Vector3D>(); //Use to calculate normal
            foreach (var np in entJaw.OriginalPoints())
            {
                ps.Add(np.Point);
                vs.Add(np.Normal);
            }

            plist = new List<List<Point3D>>();
            vlist = new List<List<Vector3D>>();
            plist.Add(ps);
            vlist.Add(vs);

            // Only the first three contours are read, so WholeBoundary must return at least three.
            for (int i = 0; i < 3; i++)
            {
                List<Point3D> pss = new List<Point3D>();
                List<Vector3D> vss = new List<Vector3D>(); //Use to calculate normal
                foreach (var np in jawcontour[i])
                {
                    pss.Add(np.Point);
                    vss.Add(np.Normal);
                }

                plist.Add(pss);
                vlist.Add(vss);
            }

            GumAboveTooth gum = new GumAboveTooth(plist, vlist, zNormal);
            upGum = gum.Up_gum;
            downGum = gum.Down_gum;
            cover = gum.Cover;
            topSurface = gum.topSurface;
            pSurface = gum.pSurface;
        }

        /// <summary>
        /// Create the local axis according to the normal of the xy-plane
        /// </summary>
        /// <param name="n"></param>
        /// <param name="op"></param>
        /// <returns></returns>
        LocalAxis CreateAxis(Vector3D n, Point3D op)
        {
            Vector3D axis;
            double angle;
            // The rotation that carries the world z axis onto n is also applied to the world x and
            // y axes. This gives a frame whose z axis is n and whose x and y axes stay
            // perpendicular to it.
            RotateAngle(n, new Vector3D(0, 0, 1), out axis, out angle);

            Point p1 = new Point(new Point3D(1, 0, 0));
            p1.Rotate(angle, axis);
            Vector3D xAxis = new Vector3D(p1.Position.X, p1.Position.Y, p1.Position.Z);
            xAxis.Normalize();

            Point p2 = new Point(new Point3D(0, 1, 0));
            p2.Rotate(angle, axis);
            Vector3D yAxis = new Vector3D(p2.Position.X, p2.Position.Y, p2.Position.Z);
            yAxis.Normalize();
            return new LocalAxis(op, xAxis, yAxis, n);
        }

        /// <summary>
        /// Finds an axis and an angle such that rotating n about the axis by the angle lands on v.
        /// </summary>
        void RotateAngle(Vector3D v, Vector3D n, out Vector3D axis, out double angle)
        {
            // When v and n are parallel the cross product is zero, so an axis perpendicular to n
            // is used instead.
            axis = Vector3D.Cross(v, n);
            if (axis.Length == 0)
            {
                axis = Vector3D.Cross(n, new Vector3D(1, 0, 0));
                if (axis.Length == 0)
                    axis = Vector3D.Cross(n, new Vector3D(0, 1, 0));
            }
            // AngleBetween gives a value from 0 to π with no sense of turn, so n is rotated as a
            // test. If the result misses v by 0.0001 rad or more, the turn went the other way and
            // 2π minus the angle is used instead. When v equals n the angle is 0, so the fallback
            // axis changes nothing.
            angle = Vector3D.AngleBetween(v, n);
            Point testRotateP = new Point(n.X, n.Y, n.Z);
            testRotateP.Rotate(angle, axis);
            if (Vector3D.AngleBetween(new Vector3D(testRotateP.Position.X, testRotateP.Position.Y, testRotateP.Position.Z), v) >= 0.0001)
                angle = Math.PI * 2 - angle;
        }
    }
}
