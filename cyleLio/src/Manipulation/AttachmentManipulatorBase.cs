/*
 * Base for an on-screen handle that edits one selected attachment with the mouse. Enable picks the
 * target and subscribes the subclass's mouse-down, move and up handlers to the viewport, and Bury
 * undoes that subscription. TransformBy is the common path for moving the handle: it moves the
 * drawn object and then lets the subclass update its own axes. Synchronize uses that path when the
 * attachment moves on its own, and the two public event-raising methods pass the current Target to
 * outside listeners on press and release.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Model.Attachments;
using System;
using System.Linq;
using System.Windows.Input;

namespace cyleLio.Manipulation
{
    public abstract class AttachmentManipulatorBase : ManipulatorBase
    {
        protected double arcRadius;

        /// <summary>
        /// 半径
        /// </summary>
        protected double minorRadius;
        public double MinorRadius { get { return minorRadius; } }

        /// <summary>
        /// 膨胀系数
        /// </summary>
        protected double expandParam;
        public double ExpandParam { get { return expandParam; } }

        protected double coneRadiusRatio = 0.4;

        protected double coneHeightRatio = 0.64;

        protected Point3D _lastPoint;

        protected Plane _plane;

        private AttachmentBaseBlockRef _target;
        public AttachmentBaseBlockRef Target { get { return _target; } set { _target = value; } }

        private double _attachTransDOF;
        public double AttachTransDOF { get { return _attachTransDOF; } }

        protected AttachmentManipulatorBase(devDept.Eyeshot.ViewportLayout viewportLayout) : base(viewportLayout)
        {
        }

        /// <summary>
        /// 父坐标系（附件所在牙的变换）
        /// </summary>
        public Transformation ParentSCS { get; set; }

        /// <summary>
        /// Removes the handle from the scene and unhooks it from the viewport.
        /// </summary>
        public void Dispose()
        {
            Bury();
        }

        /// <summary>
        /// Follows the attachment when it moved by itself. A handle being dragged has already moved with
        /// the drag, so it is left as it is.
        /// </summary>
        public void Synchronize(cyleLio.Model.PositionChangedEventArgs e)
        {
            if (_plane != null)
                return;
            // The relative transformation is the latest increment only, so it is applied on top of
            // the handle's current pose instead of replacing it.
            TransformBy(e.LastRelativeTransformation);
            ViewportLayout?.Invalidate();
        }

        public event AttachmentManipulatorMouseDown OnAttachmentManipulatorMouseDown;
        public delegate void AttachmentManipulatorMouseDown(AttachmentBaseBlockRef atr);

        public event AttachmentManipulatorMouseUp OnAttachmentManipulatorMouseUp;
        public delegate void AttachmentManipulatorMouseUp(AttachmentBaseBlockRef atr);

        public override void Enable()
        {

            // Unless exactly one attachment is selected, Target becomes null and no handlers are
            // attached.
            var selectedAttachments = base.ViewportLayout.Entities.Where(ent => ent is AttachmentBaseBlockRef && (ent as AttachmentBaseBlockRef).Selected).Take(2).ToList();
            Target = selectedAttachments.Count == 1 ? selectedAttachments[0] as AttachmentBaseBlockRef : null;

            if (Target == null) return;
            // Upper-jaw attachments get the first string, and every other location gets the
            // second.
            ManipulatorObject.EntityData = Target.DentalLocation == DentalUpperLowerKind.Upper ? "ColorBackground" : "BorderBrush";
            ViewportLayout.PreviewMouseLeftButtonDown += ViewportLayout_PreviewMouseLeftButtonDown;

            //注册鼠标滑动事件
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;

            base.ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        public override void Bury()
        {
            base.Bury();

            // Enable can return before subscribing; removing a handler that was never added is a
            // no-op for C# events, so Bury is safe to call in either case.
            ViewportLayout.PreviewMouseLeftButtonDown -= ViewportLayout_PreviewMouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;

            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
        }

        protected abstract void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e);
        protected abstract void ViewportLayout_MouseMove(object sender, MouseEventArgs e);
        protected abstract void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e);
        public virtual void TransformBy(Transformation transformation)
        {
            // The handle is moved first, and the subclass then receives the same transformation,
            // so its local axes stay in step with the drawn object.
            ManipulatorObject.TransformBy(transformation);
            UpdateLocalAxis(transformation);
        }

        public abstract void UpdateLocalAxis(Transformation transformation);

        protected double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            Vector3D vector1 = new Vector3D(position, p0);
            Vector3D vector2 = new Vector3D(position, p1);
            vector1.Normalize(); vector2.Normalize();
            return Vector3D.Dot(Vector3D.Cross(vector1, vector2), axis);
        }

        public void AttachmentManipulatorMouseDownEvent()
        {
            // Target can be null here if Enable found no single selection, so listeners may
            // receive null.
            if (OnAttachmentManipulatorMouseDown != null)
            {
                OnAttachmentManipulatorMouseDown.Invoke(Target);
            }
        }

        public void AttachmentManipulatorMouseUpEvent()
        {
            if (OnAttachmentManipulatorMouseUp != null)
            {
                OnAttachmentManipulatorMouseUp.Invoke(Target);
            }
        }
    }
}
