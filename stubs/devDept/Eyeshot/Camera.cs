// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// The camera holds a view (target, direction, up, distance, zoom); the viewport uses it to map
// between screen pixels and world points. Nothing is rendered with it.
using System;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public class Camera : ICloneable
    {
        private Vector3D _direction = new Vector3D(0, 0, -1);
        private Vector3D _up = new Vector3D(0, 1, 0);

        public Point3D Target { get; set; } = new Point3D(0, 0, 0);
        public double Distance { get; set; } = 200;
        public double ZoomFactor { get; set; } = 1;
        /// <summary>World height that the viewport shows at ZoomFactor 1.</summary>
        public double FieldHeight { get; set; } = 100;
        public projectionType ProjectionMode { get; set; } = projectionType.Perspective;

        /// <summary>Unit vector from the camera towards the target.</summary>
        public Vector3D Direction => new Vector3D(_direction.X, _direction.Y, _direction.Z);
        public Vector3D UpVector => new Vector3D(_up.X, _up.Y, _up.Z);
        public Vector3D RightVector => MeshMath.Unit(Vector3D.Cross(_direction, _up));

        public Point3D Location => Target - _direction * Distance;

        /// <summary>Plane through the target, facing the camera.</summary>
        public Plane FarPlane => new Plane(Target, -_direction);

        /// <summary>Plane just in front of the camera, facing it.</summary>
        public Plane NearPlane => new Plane(Location + _direction * (Distance * 0.01), -_direction);

        public void SetDirection(Vector3D direction, Vector3D up)
        {
            // A view between opposite faces (vcBottomFaceTop) has no direction: it looks along +Z.
            _direction = MeshMath.Len(direction) > 0 ? MeshMath.Unit(direction) : new Vector3D(0, 0, 1);
            var right = Vector3D.Cross(_direction, up);
            if (MeshMath.Len(right) < 1e-9) right = Vector3D.Cross(_direction, Math.Abs(_direction.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0));
            _up = MeshMath.Unit(Vector3D.Cross(MeshMath.Unit(right), _direction));
        }

        /// <summary>Column-major 4x4 view matrix (world to camera).</summary>
        public double[] ModelViewMatrix
        {
            get
            {
                var r = RightVector; var u = _up; var f = _direction; var e = Location;
                return new double[]
                {
                    r.X, u.X, -f.X, 0,
                    r.Y, u.Y, -f.Y, 0,
                    r.Z, u.Z, -f.Z, 0,
                    -(r.X * e.X + r.Y * e.Y + r.Z * e.Z), -(u.X * e.X + u.Y * e.Y + u.Z * e.Z), f.X * e.X + f.Y * e.Y + f.Z * e.Z, 1
                };
            }
        }

        /// <summary>Column-major orthographic projection of the visible field (aspect 1).</summary>
        public double[] ProjectionMatrix
        {
            get
            {
                double h = FieldHeight / Math.Max(ZoomFactor, 1e-12) / 2;
                double n = Distance * 0.01, fa = Distance * 100;
                return new double[]
                {
                    1 / h, 0, 0, 0,
                    0, 1 / h, 0, 0,
                    0, 0, -2 / (fa - n), 0,
                    0, 0, -(fa + n) / (fa - n), 1
                };
            }
        }

        /// <summary>True when the point is on the inner side of every frustum plane.</summary>
        public static bool IsInFrustum(Point3D p, Plane[] frustum)
        {
            if (frustum == null) return true;
            foreach (var pl in frustum)
                if (pl != null && pl.DistanceTo(p) < 0) return false;
            return true;
        }

        /// <summary>Renderer bookkeeping for near/far planes; with no renderer there is nothing to update.</summary>
        public static void ComputeOffsetOnCameraAxes(Point3D p, double[] m1, double[] m2, double[] minQ, double[] maxQ) { }

        public object Clone()
        {
            var c = (Camera)MemberwiseClone();
            c.Target = new Point3D(Target.X, Target.Y, Target.Z);
            return c;
        }
    }

    public class LightSettings
    {
        public bool Active { get; set; }
        public lightType Type { get; set; } = lightType.Directional;
        public bool Stationary { get; set; }
        public Color Color { get; set; } = Color.White;
        public Vector3D Direction { get; set; } = new Vector3D(0, 0, -1);
        public double ConstantAttenuation { get; set; } = 1;
    }

    public class RotateSettings
    {
        public rotationCenterType RotationCenter { get; set; } = rotationCenterType.ViewportCenter;
        public Point3D Center { get; set; }
    }

    public class ZoomSettings
    {
        public zoomStyleType ZoomStyle { get; set; } = zoomStyleType.AtCursorLocation;
        public bool ReverseMouseWheel { get; set; }
    }
}
