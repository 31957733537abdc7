/*
 * Carries the old and new points of a position change; both are given at construction and can be
 * set afterwards.
 */
using System;
using devDept.Geometry;

namespace cyleLio.Manipulation
{
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(Point3D oldP, Point3D newP)
        {
            OldPositionPoint = oldP;
            NewPositionPoint = newP;
        }

        public Point3D OldPositionPoint { get; set; }

        public Point3D NewPositionPoint { get; set; }
    }
}
