/*
 * Pairs a position with a normal vector and exposes the position's coordinates directly. ToString
 * and ParseString exchange it as six whitespace-separated numbers: the position first, then the
 * normal.
 */
using System;
using devDept.Geometry;
namespace cymeTo.StaticGingiva
{
    public class NormalPoint
    {
        public Point3D Point = new Point3D();
        public Vector3D Normal = new Vector3D();
        public NormalPoint()
        {

        }
        public NormalPoint(Point3D p, Vector3D n)
        {
            Point = p;
            Normal = n;
        }
        /// <summary>
        /// These properties read and write Point's coordinates, so setting Z changes Point itself.
        /// </summary>
        public double X
        {
            get { return Point.X; }
            set { Point.X = value; }
        }

        public double Y
        {
            get { return Point.Y; }
            set { Point.Y= value; }
        }

        public double Z
        {
            get { return Point.Z; }
            set { Point.Z = value; }
        }
        public double DistanceTo(NormalPoint p)
        {
            return Point.DistanceTo(p.Point);
        }
        public double DistanceTo(Point3D p)
        {
            return Point.DistanceTo(p);
        }

        public override string ToString()
        {
            return Point.X + "\t" + Point.Y + "\t" + Point.Z + "\t" + Normal.X + "\t" + Normal.Y + "\t" + Normal.Z;
        }
        public static NormalPoint ParseString(string str)
        {
            // Any mix of spaces, tabs and line breaks separates the values. At least six numeric
            // tokens are required, and any extra tokens are ignored.
            string[] pn = str.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return new NormalPoint(new Point3D(Double.Parse(pn[0]), Double.Parse(pn[1]), Double.Parse(pn[2])), new Vector3D(Double.Parse(pn[3]), Double.Parse(pn[4]), Double.Parse(pn[5])));
        }
    }
}
