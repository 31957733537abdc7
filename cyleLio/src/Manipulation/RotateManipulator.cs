/*
 * Provides a draggable ring that rotates a target about its extrusion axis, with each drag's turn
 * kept within a fixed number of degrees either way. The constructor builds the ring once at the
 * origin. Enable moves the ring onto the target's frame, adds it to the viewport and hooks the
 * preview mouse-down, move and up events, and Bury unhooks them again. Mouse-down starts a drag
 * only on a manipulator block and projects the cursor onto a plane through Location that is normal
 * to RotateAxis. Each move turns the signed angle between the previous and current projected
 * points into a step, clamps the running total held in WarpValue and applies the step through
 * ManipulatorPositionChange. Mouse-up reports the end of the drag and clears the drag state.
 */
using devDept.Eyeshot;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using cyleLio.Common;
using cyleLio.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = devDept.Geometry.Point3D;
using System.Windows.Media;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using Color = System.Drawing.Color;
using cyleLio.Core.Model;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    /// <summary>
    /// 旋转操作工具
    /// </summary>
    public class RotateManipulator : ManipulatorBase
    {
        /// <summary>
        /// 拖动起点
        /// </summary>
        private Point firstPoint;

        /// <summary>
        /// 拖动平面
        /// </summary>
        private Plane dragPlane;

        /// <summary>
        /// 本次拖动累计角度
        /// </summary>
        private double WarpValue;

        /// <summary>
        /// 建议圆弧旋转轴向,既旋转轴向
        /// </summary>
        public Vector3D RotateAxis { get; set; }

        /// <summary>
        /// 方向轴向
        /// </summary>
        public Vector3D DirectionAxis { get; set; }

        /// <summary>
        /// 平行平面
        /// </summary>
        public Plane ParallelPlane
        {
            get;
            set;
        }
        /// <summary>
        /// 旋转操作工具圆弧平面半径
        /// </summary>
        public double ArcRadius { get; set; }

        /// <summary>
        /// 旋转操作工具圆弧截面半径
        /// </summary>
        public double MinorRadius { get; set; }

        /// <summary>
        /// 扩展参数
        /// </summary>
        public double ExpandParam { get; set; }

        /// <summary>
        /// 旋转操作工具轮幅颜色
        /// </summary>
        public System.Drawing.Color SpokeColor
        {
            get;
            set;
        }

        /// <summary>
        /// ArcRadius, MinorRadius and ExpandParam must be set before ManipulatorCreator runs,
        /// because the ring mesh is built from them here only once; changing them afterwards does
        /// not rebuild the geometry.
        /// </summary>
        public RotateManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "Rotation";
            ArcRadius = 8;
            MinorRadius = 0.1;
            ExpandParam = 3;
            ManipulatorObject = ManipulatorCreator();
        }

        /// <summary>
        /// 启用操作工具
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Enable()
        {
            base.Enable();

            Transformation transformation = new Transformation();

            //获取牙缘点方向
            Vector3D x = Target.BuccalVectorAxisX.Clone() as Vector3D;

            Vector3D y = Target.DistalVectorAxisY.Clone() as Vector3D;

            // When the buccal X axis points away from the facial axis point, X and Y are flipped
            // together. The two sign flips cancel in their cross product, so the frame's
            // handedness relative to Z is kept while X turns toward the facial axis point.
            if (Vector3D.Dot(Target.BuccalVectorAxisX, new Vector3D(Target.Position, Target.FacialAxisPoint)) < 0)
            {
                x *= -1;
                y *= -1;
            }

            // Maps the frame built at the origin onto the target: model +Y goes to x, model -X
            // goes to y, Z goes to the extrusion axis, and the origin lands on Target.Position.
            // ManipulatorCreator centres the ring's 90-degree gap on +Y, so the gap ends up along
            // x.
            transformation.Rotation(Point.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, x, y, Target.ExtrusionVectorAxisZ);

            this.ManipulatorObject.TransformBy(transformation);

            Location = Target.Position;
            // The extrusion axis is both the normal of the drag plane and the axis of every step's
            // Rotation, with Location as the pivot.
            RotateAxis = Target.ExtrusionVectorAxisZ;

            ViewportLayout.Entities.Add(this.ManipulatorObject);

            // Tunnelling preview events let the manipulator see clicks before other viewport
            // handlers. Each Enable adds these three handlers again, so each Enable needs a
            // matching Bury, or the handlers run more than once per event.
            ViewportLayout.PreviewMouseLeftButtonDown += ViewportLayout_MouseDown;
            ViewportLayout.PreviewMouseMove += ViewportLayout_MouseMove;

            ViewportLayout.PreviewMouseLeftButtonUp += ViewportLayout_MouseUp;
        }

        /// <summary>
        /// 在视图中显示三个方向箭头
        /// </summary>
        /// <param name="xOffset">红色箭头偏移</param>
        /// <param name="yOffset">绿色箭头偏移</param>
        /// <param name="zOffset">蓝色箭头偏移</param>
        /// <param name="origin">原点</param>
        private void ShowAxisArrows(Vector3D xOffset, Vector3D yOffset, Vector3D zOffset, Point origin)
        {
            Mesh arrowX = Mesh.CreateArrow(0.4, 15, 0.6, 3, 10, Mesh.natureType.Smooth);
            arrowX.ColorMethod = colorMethodType.byEntity;
            arrowX.Color = Color.Red;
            arrowX.Translate(xOffset);
            // The string tag marks these arrows so that ResourceDispose can find and remove them
            // by comparing EntityData with the same value.
            arrowX.EntityData = Common.Helper.DefaultDistance;

            Mesh arrowY = Mesh.CreateArrow(0.4, 15, 0.6, 3, 10, Mesh.natureType.Smooth);
            arrowY.ColorMethod = colorMethodType.byEntity;
            arrowY.Color = Color.Green;
            arrowY.Translate(yOffset);
            arrowY.EntityData = Common.Helper.DefaultDistance;

            Mesh arrowZ = Mesh.CreateArrow(0.4, 15, 0.6, 3, 10, Mesh.natureType.Smooth);
            arrowZ.ColorMethod = colorMethodType.byEntity;
            arrowZ.Color = Color.Blue;
            arrowZ.Translate(zOffset);
            arrowZ.EntityData = Common.Helper.DefaultDistance;

            ViewportLayout.Entities.Add(arrowX);
            ViewportLayout.Entities.Add(arrowY);
            ViewportLayout.Entities.Add(arrowZ);
            ViewportLayout.Invalidate();
        }

        /// <summary>
        /// 移除辅助显示资源
        /// </summary>
        private void ResourceDispose()
        {
            // Matching meshes are gathered first and removed in a second loop, so that
            // ViewportLayout.Entities is not changed during its own enumeration.
            List<devDept.Eyeshot.Entities.Mesh> entities = new List<devDept.Eyeshot.Entities.Mesh>();
            foreach (var item in ViewportLayout.Entities)
            {
                Mesh mesh = item as Mesh;
                if (mesh != null)
                {
                    // A mesh is kept only if EntityData is a string equal to
                    // Helper.DefaultDistance; null values, other types and other strings are
                    // skipped.
                    if (mesh.EntityData == null)
                    {
                        continue;
                    }

                    if (!(mesh.EntityData is string))
                    {
                        continue;
                    }

                    if ((mesh.EntityData as string) != Common.Helper.DefaultDistance)
                    {
                        continue;
                    }

                    entities.Add(mesh);
                }
            }
            foreach (Mesh item in entities)
            {
                ViewportLayout.Entities.Remove(item);
            }
        }

        /// <summary>
        /// MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ViewportLayout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ManipulatorBlockReference blkTemp;
            base.OnMouseDown(e);
            // Hit-tests the cursor, where -1 means nothing is under it. A drag starts only when
            // the hit entity is a ManipulatorBlockReference; otherwise the event is left
            // unhandled.
            int index = ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint
                (e.GetPosition(ViewportLayout)), true);
            if (index != -1)
            {
                blkTemp = ViewportLayout.Entities[index] as ManipulatorBlockReference;
                if (blkTemp == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // The plane passes through the pivot with RotateAxis as its normal, so every projected
            // cursor point lies in the plane of rotation.
            this.dragPlane = new Plane(Location, RotateAxis);

            this.ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),
                dragPlane, out firstPoint);

            // Capturing the mouse keeps move and up events coming to the viewport if the cursor
            // leaves it during a drag. Marking the event handled stops the click from reaching
            // later handlers.
            this.ViewportLayout.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves are ignored if the left button is not held, or if no mouse-down on the
            // manipulator has set firstPoint.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (firstPoint == null)
            {
                return;
            }

            Point lastPoint;
            this.ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),
                dragPlane, out lastPoint);
            // A null projection skips this move and keeps the old firstPoint as the reference.
            if (lastPoint == null)
            {
                return;
            }
            // Gives the signed turn, in radians, from the previous projected point to the current
            // one around RotateAxis.
            double delta = GetManipulatorPosition(RotateAxis, Location, firstPoint, lastPoint);
            // A zero step, such as moving straight along the radius, neither rotates the ring nor
            // advances firstPoint.
            if (delta == 0)
            {
                return;
            }

            // Steps are taken freely while the running total is strictly inside plus or minus
            // RotateMaxAbsValue. Once the total sits at a limit, only steps back toward zero are
            // applied: at the positive limit a positive delta is dropped but a negative one is
            // applied.
            if (this.WarpValue > -cyleLio.Common.Helper.RotateMaxAbsValue && this.WarpValue < cyleLio.Common.Helper.RotateMaxAbsValue)
            {
                MoveManipulator(delta);
            }
            else if (this.WarpValue >= cyleLio.Common.Helper.RotateMaxAbsValue && delta < 0)
            {
                MoveManipulator(delta);
            }
            else if (this.WarpValue <= -cyleLio.Common.Helper.RotateMaxAbsValue && delta > 0)
            {
                MoveManipulator(delta);
            }
            // The reference point advances on every move that gets this far, even one dropped at a
            // limit, so delta is always the increment since the previous move, not since
            // mouse-down.
            firstPoint = lastPoint;
        }

        /// <summary>
        /// 按特定参数移动操作工具
        /// </summary>
        /// <param name="delta"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MoveManipulator(double delta)
        {
            double deltaTemp;

            int symbol;

            // Marks the target as changed.
            IsModify = true;
            // WarpValue is kept in degrees, while delta stays in radians for the rotation itself.
            deltaTemp = delta / Math.PI * 180;
            this.WarpValue += deltaTemp;

            // While the new total is within the limits, the whole step is applied unchanged.
            if (this.WarpValue <= cyleLio.Common.Helper.RotateMaxAbsValue && this.WarpValue >= -cyleLio.Common.Helper.RotateMaxAbsValue)
            {
                this.ManipulatorPositionChange(delta);
                return;
            }

            if (delta > 0)
            {
                symbol = 1;
            }
            else
            {
                symbol = -1;
            }
            // Only the part of the step that reaches the limit is applied. For example, with a
            // limit of 30 and WarpValue at 28, a 5-degree step raises WarpValue to 33, and (5 + 30
            // - 33) * 1 = 2 degrees are applied.
            deltaTemp = (Math.Abs(deltaTemp) + Common.Helper.RotateMaxAbsValue - Math.Abs(this.WarpValue)) * symbol;
            delta = deltaTemp * Math.PI / 180;
            this.ManipulatorPositionChange(delta);
            // The total is then pinned exactly at the limit on the side of the step.
            this.WarpValue = Common.Helper.RotateMaxAbsValue * symbol;
        }

        /// <summary>
        /// MouseUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ViewportLayout_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // OnLeftButtonMouseUp runs only for a drag that mouse-down actually started; a release
            // after a click elsewhere only resets the state.
            if (dragPlane != null && firstPoint != null)
            {
                OnLeftButtonMouseUp();
            }
            this.dragPlane = null;
            firstPoint = null;
            // Resetting WarpValue makes the angle limit apply to each drag on its own, not to the
            // total rotation over several drags.
            this.WarpValue = 0;
            this.ViewportLayout.ReleaseMouseCapture();
        }

        /// <summary>
        /// 回位旋转机构
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Bury()
        {
            base.Bury();

            // Removes the tagged arrow meshes, then unsubscribes the three handlers that Enable
            // hooked.
            ResourceDispose();
            this.ViewportLayout.PreviewMouseLeftButtonDown -= ViewportLayout_MouseDown;
            this.ViewportLayout.PreviewMouseMove -= ViewportLayout_MouseMove;
            this.ViewportLayout.PreviewMouseLeftButtonUp -= ViewportLayout_MouseUp;
        }

        /// <summary>
        /// 创建旋转操作工具
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // The arc runs from 0 to 3π/2, or 270 degrees, and leaves a 90-degree gap.
            // pickRotation later turns everything by 135 degrees, so the gap spans 45 to 135
            // degrees and is centred on +Y.
            double startAngle = 0.0;
            double endAngle = Math.PI / 2.0 + Math.PI;
            double pickRotation = Math.PI * 3.0 / 4.0;

            var arc = new Arc(Point.Origin, ArcRadius, startAngle, endAngle);

            // The tube profile is a small circle in the ZX plane placed at the arc's start point
            // (ArcRadius, 0, 0), so sweeping it along the arc gives a thin ring of radius
            // ArcRadius.
            var rectangle4 = new Circle(Plane.ZX, MinorRadius);
            rectangle4.Translate(new Vector3D(ArcRadius, 0, 0));
            var _sweepArrowPlanar = rectangle4.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            // With startAngle at 0, this rotation leaves the mesh unchanged.
            _sweepArrowPlanar.Rotate(startAngle, Vector3D.AxisZ);

            // Cone heads sit at the two arc ends: (ArcRadius, 0, 0) is the start at angle 0, and
            // (0, -ArcRadius, 0) is the end at 3π/2.
            var arrow = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, 0.9, 40);
            arrow.Rotate(Math.PI / 2, Vector3D.AxisX);
            arrow.Translate(new Vector3D(Point.Origin, new Point(ArcRadius, 0, 0)));

            var arrow2 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, 0.9, 40);
            arrow2.Rotate(Math.PI / 2, Vector3D.AxisY);
            arrow2.Translate(new Vector3D(Point.Origin, new Point(0, -ArcRadius, 0)));

            _sweepArrowPlanar.MergeWith(arrow, true, true);
            _sweepArrowPlanar.MergeWith(arrow2, true, true);

            // A second, thicker ring with heads uses the profile radius MinorRadius * ExpandParam,
            // which is 0.3 with the constructor defaults against 0.1 for the thin ring.
            var rectangle3 = new Circle(Plane.ZX, MinorRadius * ExpandParam);
            rectangle3.Translate(new Vector3D(ArcRadius, 0, 0));
            var _sweepRectPlanar = rectangle3.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            _sweepRectPlanar.Rotate(startAngle, Vector3D.AxisZ);

            var arrow1 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * ExpandParam * 3, 0, 0.9, 40);
            arrow1.Rotate(Math.PI / 2, Vector3D.AxisX);
            arrow1.Translate(new Vector3D(Point.Origin, new Point(ArcRadius, 0, 0)));
            var mesh3 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * ExpandParam * 3, 0, 0.9, 40);
            mesh3.Rotate(Math.PI / 2, Vector3D.AxisY);
            mesh3.Translate(new Vector3D(Point.Origin, new Point(0, -ArcRadius, 0)));

            _sweepRectPlanar.MergeWith(arrow1, true, true);
            _sweepRectPlanar.MergeWith(mesh3, true, true);

            #region 旋转机构
            // Two thin spokes run from the centre to each arc end.
            Circle c = new Circle(Plane.YZ, 0.03);
            Circle c3 = new Circle(Plane.ZX, 0.03);
            Line line = new Line(Point.Origin, new Point(ArcRadius, 0, 0));
            Line line2 = new Line(Point.Origin, new Point(0, -ArcRadius, 0));
            var mesh1 = c.SweepAsMesh<DepthZeroMesh>(line, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            var mesh2 = c3.SweepAsMesh<DepthZeroMesh>(line2, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            #endregion

            // The thick ring takes its colour from the block reference, while the spokes are drawn
            // in SpokeColor.
            _sweepRectPlanar.ColorMethod = colorMethodType.byParent;
            mesh1.ColorMethod = colorMethodType.byEntity;
            mesh1.Color = SpokeColor;
            mesh2.ColorMethod = colorMethodType.byEntity;
            mesh2.Color = SpokeColor;

            // All four meshes turn by the same angle so that they stay aligned with each other.
            _sweepArrowPlanar.Rotate(pickRotation, Vector3D.AxisZ);
            _sweepRectPlanar.Rotate(pickRotation, Vector3D.AxisZ);
            mesh1.Rotate(pickRotation, Vector3D.AxisZ);
            mesh2.Rotate(pickRotation, Vector3D.AxisZ);

            // Combines the four meshes into one block reference named by Name and registered in
            // ViewportLayout.Blocks; Enable transforms and adds this reference, and mouse-down
            // hit-tests against it.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { _sweepArrowPlanar, _sweepRectPlanar, mesh1, mesh2 });
        }

        /// <summary>
        /// 获取移动数值
        /// </summary>
        /// <param name="axis">轴向</param>
        /// <param name="pntStart">开始点</param>
        /// <param name="firstPoint">开始测点</param>
        /// <param name="pntEnd">结束点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetManipulatorPosition(Vector3D axis, Point pntStart, Point firstPoint, Point pntEnd)
        {
            // Both vectors run from the pivot to a projected point and are normalised. The length
            // of their cross product is the sine of the angle between them, and its dot with the
            // axis gives the sign by the right-hand rule. For a 0.1 rad step the result is about
            // 0.0998, close to the angle for small increments.
            Vector3D pntLineStart = new Vector3D(pntStart, firstPoint);
            Vector3D pntLineEnd = new Vector3D(pntStart, pntEnd);
            pntLineStart.Normalize();
            pntLineEnd.Normalize();
            double result = Vector3D.Dot(Vector3D.Cross(pntLineStart, pntLineEnd), axis);

            return result;
        }

        /// <summary>
        /// 旋转操作工具
        /// </summary>
        /// <param name="delta"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ManipulatorPositionChange(double delta)
        {
            // Delta exposes the step in degrees, while Rotation takes radians.
            Delta = delta / Math.PI * 180;

            // Each step rotates the current geometry about RotateAxis through Location, so
            // rotations build up on ManipulatorObject, while RelativeTransformation holds only
            // this latest step.
            Transformation transformation = new Rotation(delta, RotateAxis, Location);
            this.ManipulatorObject.TransformBy(transformation);
            System.Console.WriteLine(ManipulatorObject.GetHashCode().ToString());

            RelativeTransformation = transformation;

            // Redraws the viewport so that the turned ring shows at once.
            ViewportLayout.Invalidate();
        }
    }
}
