/*
 * Provides a thin cylinder marker that is attached to one tooth and dragged across that tooth's
 * surface with the left mouse button. The constructor builds the block reference, and tags it with
 * the tooth's arch and Num so that clicks can be matched to this tooth. DefaultPosition and
 * DefaultDirection must be set before Enable, which moves the marker into place and hooks the
 * viewport mouse events. On each drag step, the point under the cursor is taken from the tooth,
 * and the marker's frame (Location plus three local axes) is turned to follow the surface normal.
 * Bury unhooks the events and removes the entity and its block; ShowAxis and RemoveAxis draw and
 * clear tagged arrows for a frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Model;
using System.Windows.Input;
using cymeTo.MethodAlgorithm;
using cyleLio.Core;
using cyleLio;
using System.Windows;
using System.Drawing;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;
namespace cyleLio.Manipulation
{
    public class PieCyliderManipulator: AttachmentManipulatorBase
    {

        #region Field
        /// <summary>
        /// The tooth this marker belongs to; its Num is matched on mouse down, and its GetNormal
        /// supplies each drag position.
        /// </summary>
        private ToothBlockReference _upperLowerHeightProvidable;
        private Point3D _defaultPosition;
        private Vector3D _defaultDirection;
        /// <summary>
        /// The marker's current frame axes, together with the base Location; TransformBy changes
        /// them in place on every move.
        /// </summary>
        private Vector3D _localAxisX;
        private Vector3D _localAxisY;
        private Vector3D _localAxisZ;
        /// <summary>
        /// Tag put on the arrows drawn by ShowAxis; RemoveAxis removes only meshes whose EntityData
        /// equals this string.
        /// </summary>
        public static string _entityData="CylinderManipulator";
        #endregion

        #region Accessor

        /// <summary>
        /// 提供放置圆柱的平面位置，一般情况下指放置位置的位置向量
        /// </summary>
        public Point3D DefaultPosition
        {
            set
            {
                // The event is raised only when the != comparison reports a change, so assigning
                // the same value raises nothing.
                if(_defaultPosition!=value)
                {
                    // The old point is cloned so that the event argument is a separate object from
                    // the one just replaced; on the first assignment it is null.
                    var old = _defaultPosition != null ? _defaultPosition.Clone() as Point3D : null;
                    _defaultPosition = value;
                    OnPositonChanged(old,value);
                }
            }
            get
            {
                return _defaultPosition;
            }
        }

        /// <summary>
        /// 提供放置圆柱的方向，一般情况下指放置位置的法向量
        /// </summary>
        public Vector3D DefaultDirection
        {
            set
            {
                _defaultDirection = value;
            }
            get
            {
                return _defaultDirection;
            }
        }

        /// <summary>
        /// The setters store the given vector itself, and UpdateLocalAxis later transforms that
        /// object in place, so the caller's vector moves with the marker.
        /// </summary>
        public Vector3D LocalAxisX
        {
            set
            {
                _localAxisX = value;
            }
            get
            {
                return _localAxisX;
            }
        }

        public Vector3D LocalAxisY
        {
            set
            {
                _localAxisY = value;
            }
            get
            {
                return _localAxisY;
            }
        }

        public Vector3D LocalAxisZ
        {
            set
            {
                _localAxisZ = value;
            }
            get
            {
                return _localAxisZ;
            }
        }
        #endregion

        #region EventHandler
        public event PositonChangedEventHander PositionChanged;

        private void OnPositonChanged(Point3D oldPosition,Point3D newPosition)
        {
            if(PositionChanged!=null)
            {
                PositionChanged(this, new PositionChangedEventArgs(oldPosition,newPosition));
            }
        }

        public event PieCylinderEndDraggingHandler PieCylinderEndDragged;

        private void OnPieCylinderEndDragged()
        {
            if (PieCylinderEndDragged != null)
            {
                PieCylinderEndDragged(this, new EventArgs());
            }
        }


        public event PieCylinderStartDraggingHandler PieCylinderStartDragged;

        private void OnPieCylinderStartDragged()
        {
            if (PieCylinderStartDragged != null)
            {
                PieCylinderStartDragged(this, new EventArgs());
            }
        }
        #endregion


        /// <summary>
        /// The tooth must be stored before ManipulatorCreator runs, because the block's EntityData
        /// tag reads its Location and Num. The frame starts as the world axes.
        /// </summary>
        public PieCyliderManipulator(ViewportLayout viewportLayout, ToothBlockReference tooth, Color manipulatorColor) : base(viewportLayout)
        {
            _upperLowerHeightProvidable = tooth;
            Name = "Manipulator_" + Id;
            RenderColor = manipulatorColor;
            HoverColor = manipulatorColor;
            _localAxisX = Vector3D.AxisX;
            _localAxisY = Vector3D.AxisY;
            _localAxisZ = Vector3D.AxisZ;
            ManipulatorObject = ManipulatorCreator();
        }

        #region Interface

        public override void Enable()
        {

            // Any null default makes the overload below throw.
            Enable(DefaultPosition, DefaultDirection);

        }

        /// <summary>
        /// 重要方法，限定圆柱的位置，真正意义的开启
        /// </summary>
        /// <param name="position">创建圆柱的中心点</param>
        /// <param name="normal">创建圆柱的法向矢量</param>
        public void Enable(Point3D position, Vector3D normal)
        {
            base.Enable();
            // These checks read the default fields, not the parameters, so both defaults must be
            // set even when explicit values are passed.
            if (_defaultDirection == null)
            {
                throw new Exception("DefaultDirection is undefined");
            }
            if (_defaultPosition == null)
            {
                throw new Exception("DefaultPosition is undefined");
            }
            // Builds the move from a deep copy of the current frame to the given position and
            // normal, so the live axes change only through TransformBy.
            var transformation = Axis.GenerateTransformationWithVector3D(Axis.DeepClone(this.Location, _localAxisX, _localAxisY, _localAxisZ), position, normal);

           
            TransformBy(transformation);
            // The entity is added only after it has been transformed, so it first appears already
            // at the target position.
            RegisterEventHandlers();
            ViewportLayout.Entities.Add(ManipulatorObject);
            
        }


     


        public override void Bury()
        {

            UnRegisterEventHandlers();
            ViewportLayout.Entities.Remove(ManipulatorObject);
            // Also drops the block definition that ManipulatorCreator registered, so each marker's
            // block lives only as long as the marker.
            ViewportLayout.Blocks.Remove(ManipulatorObject.BlockName);
        }



        /// <summary>
        /// 给ViewportLayout注册事件
        /// </summary>
        public void RegisterEventHandlers()
        {
            // Detaching first means repeated calls never leave a handler attached twice; removal
            // works with new delegates because delegates compare by target and method.
            UnRegisterEventHandlers();

            ViewportLayout.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ViewportLayout_PreviewMouseLeftButtonDown);
            ViewportLayout.MouseMove += new MouseEventHandler(ViewportLayout_MouseMove);
            ViewportLayout.MouseLeftButtonUp += new MouseButtonEventHandler(ViewportLayout_MouseLeftButtonUp);
        }

        /// <summary>
        /// 给ViewportLayout取消注册的事件
        /// </summary>
        public void UnRegisterEventHandlers()
        {
            ViewportLayout.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(ViewportLayout_PreviewMouseLeftButtonDown);
            ViewportLayout.MouseMove -= new MouseEventHandler(ViewportLayout_MouseMove);
            ViewportLayout.MouseLeftButtonUp -= new MouseButtonEventHandler(ViewportLayout_MouseLeftButtonUp);
        }

        /// <summary>
        /// 鼠标左键按下事件，判断是否点中当前牙齿对应的操纵器，并开始拖动。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // The base class decides whether this press is handled at all; when it declines,
            // nothing is captured and no start event is raised.
            if (!base.OnMouseDown(e))
            {
                return;
            }

            int i = ViewportLayout.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), true);
            if (i < 0)
            {
                return;
            }

            var entity = ViewportLayout.Entities[i];

            if (entity is ManipulatorBlockReference)
            {
                var mbr = entity as ManipulatorBlockReference;
                if (mbr.EntityData != null)
                {
                    if (mbr.EntityData is string)
                    {
                        // The tag has the form "<Arch>Manipulator_<Num>", so the last '_' token is
                        // the tooth number; for example "LowerArchManipulator_7" gives "7", and
                        // isStart becomes true only if this tooth's Num is "7".
                        var ss = (mbr.EntityData as string).Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                        isStart = ss.Last() == this._upperLowerHeightProvidable.Num;
                    }
                }

            }

            // Capture and the start event follow any hit entity, while isStart alone decides
            // whether later moves drag this marker.
            ViewportLayout.CaptureMouse();
            OnPieCylinderStartDragged();
        }

        /// <summary>
        /// 鼠标移动拖动操纵器事件的具体响应。根据向量计算出新的变换矩阵，应用到操纵器对象上。
        /// 同时将原始的模型应用了变换矩阵并保存。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Moves are ignored unless the button is held and the press began on this tooth's
            // marker.
            if (e.LeftButton != MouseButtonState.Pressed || !isStart)
            {
                return;
            }

            var mousePosition = ViewportLayout.ScreenToWorld(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)));
            // Nothing happens when no world point is found under the cursor.
            if (mousePosition == null)
            {
                return;
            }

            Point3D p = null;
            // The tooth returns the surface normal, with the matching surface point in p; the
            // marker moves only when both are found.
            var n = this._upperLowerHeightProvidable.GetNormal(mousePosition,out p);
            if (n != null && p != null)
            {
                this.DefaultPosition = p;

                // RegenNewAxis gets a deep copy, while curSelectaxis shares the live Location and
                // axis objects, so the transformation runs from the marker's actual current frame
                // to the regenerated one.
                var clonedAxis = Axis.DeepClone(this.Location, this._localAxisX, this._localAxisY, this._localAxisZ);
                var curSelectaxis = new Axis(this.Location, this._localAxisX, this._localAxisY, this._localAxisZ);
                var newAxis = Axis.RegenNewAxis(clonedAxis, p, n, 2, true);
                Transformation transformation = Axis.AxisTransformation(curSelectaxis, newAxis);

                TransformBy(transformation);

                // After the move, the stored axes are replaced with the orthogonalized version of
                // the moved frame, which then serves as the starting frame for the next step.
                var orthogonalAxis = Axis.OrthogonalizeAxis(new Axis(this.Location, this._localAxisX, this._localAxisY, this._localAxisZ));
                this._localAxisX = orthogonalAxis.AxisX;
                this._localAxisY = orthogonalAxis.AxisY;
                this._localAxisZ = orthogonalAxis.AxisZ;
            }
        }

        /// <summary>
        /// True from a press on this tooth's marker until the button is released.
        /// </summary>
        private bool isStart;
        protected override void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            base.OnMouseUp(e);
            // Cleared before the end event is raised, so handlers already see the drag as
            // finished.
            isStart = false;

            OnPieCylinderEndDragged();
            // This is the viewport's own capture release, not this class's ReleaseMouseCapture, so
            // there is no recursion.
            ViewportLayout.ReleaseMouseCapture();
        }


        public void ShowAxis(ViewportLayout viewportlayout, Axis axis, double size = 5.0)
        {

            // The arrow built from axis.AxisX is red, AxisY green and AxisZ blue; each gets the
            // shared tag so that RemoveAxis can find it.
            Mesh arrowZ = Mesh.CreateArrow(axis.Origin, axis.AxisX, 0.02, size, 0.15, 1.0, 16, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            arrowZ.EntityData = _entityData;
            viewportlayout.Entities.Add(arrowZ, 0, Color.Red);

            Mesh arrowY = Mesh.CreateArrow(axis.Origin, axis.AxisY, 0.02, size, 0.15, 1.0, 16, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            arrowY.EntityData =_entityData;
            viewportlayout.Entities.Add(arrowY, 0, Color.Green);

            Mesh arrowX = Mesh.CreateArrow(axis.Origin, axis.AxisZ, 0.02, size, 0.15, 1.0, 16, Mesh.natureType.Smooth, Mesh.edgeStyleType.Sharp);
            arrowX.EntityData = _entityData;
            viewportlayout.Entities.Add(arrowX, 0, Color.Blue);
        }

        public void RemoveAxis(ViewportLayout viewportlayout)
        {
            int index = 0;
            // Walks by index because items are removed during the scan.
            while(index < viewportlayout.Entities.Count)
            {
                var entity = viewportlayout.Entities[index];
                if (entity is Mesh)
                {
                    if(entity.EntityData!=null)
                    if (entity.EntityData as string==_entityData)
                        {
                            viewportlayout.Entities.Remove(entity);
                            // Stepping back keeps the entity that shifts into the removed slot
                            // from being skipped; for example, with [A, arrow, arrow, B], removing
                            // index 1 brings index back to 1 after the increment, and the second
                            // arrow is checked there.
                            index--;
                        }
                }
                index++;
            }

            // Redraws so that the removed arrows disappear at once.
            viewportlayout.Invalidate();
        }

        #endregion

        /// <summary>
        /// 对坐标系axis绕任意点(也可以任意基准点)，并且直接将指定向量对齐到原始点的位置向量
        /// </summary>
        /// <param name="axis">坐标系</param>
        /// <param name="rotationPoint">旋转点</param>
        /// <param name="alignVector">对齐的向量。旋转过后的这个向量对准指定位置向量</param>
        /// <returns></returns>
        private Axis RotateAxisToVector(Axis axis, Point3D rotationPoint,Vector3D alignVector)
        {

            try
            {
               
                // Every axis is cloned so that the TransformBy below leaves the caller's frame
                // untouched; the copy's origin becomes rotationPoint.
                Axis newAxis = new Axis(rotationPoint.Clone() as Point3D, axis.AxisX.Clone() as Vector3D, axis.AxisY.Clone() as Vector3D, axis.AxisZ.Clone() as Vector3D);
                Transformation transformation = new Transformation();
                // Rotates the copied frame about rotationPoint so that its Z axis turns onto the reverse
                // of alignVector.
                transformation.Rotation(newAxis.AxisZ, alignVector*(-1.0), rotationPoint);
             
                newAxis.TransformBy(transformation);

                return newAxis;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }



       




        /// <summary>
        /// 判断点是否落在三角形内。传入三角形和点的数据就可以判断
        /// </summary>
        /// <param name="o"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        private static bool is_RayIntersectsTriangle(Entity o, Point3D p1)
        {

            try
            {

                // With edges e1 = v0→v2 and e2 = v0→v1, the code solves for u and v so that u·e1 +
                // v·e2 is the projection of v0→p1 onto the triangle's plane. A point off the plane
                // is therefore judged by its orthogonal projection.
                Vector3D edge1 = new Vector3D(o.Vertices[0], o.Vertices[2]);
                Vector3D edge2 = new Vector3D(o.Vertices[0], o.Vertices[1]);
                Vector3D tvec = new Vector3D(o.Vertices[0], p1);

                double u;
                double v;
                double determinate = Vector3D.Dot(edge1, edge1);
                double a00 = Vector3D.Dot(edge1, edge2);
                double a01 = Vector3D.Dot(edge1, tvec);
                double a11 = Vector3D.Dot(edge2, edge2);
                double a10 = Vector3D.Dot(edge2, tvec);
                // The denominator is zero for a collinear triangle; double division then yields
                // infinity or NaN instead of throwing.
                double inv_det = 1 / (determinate * a11 - a00 * a00);
                u = (a11 * a01 - a00 * a10) * inv_det;
                // Example: v0=(0,0,0), v1=(0,1,0), v2=(1,0,0), p1=(0.25,0.25,0) gives a
                // determinant of 1 and u=v=0.25, so the point is inside.
                if (u < 0)
                {
                    return false;
                }
                v = (determinate * a10 - a00 * a01) * inv_det;
                if (v < 0)
                {
                    return false;
                }
                // Written as a negation so that a NaN sum also returns false.
                if (!(u + v <= 1))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

      

        /// <summary>
        /// 拖动中应用变换，变换矩阵为transformation
        /// </summary>
        /// <param name="transformation"></param>
        public override void TransformBy(Transformation transformation)
        {
            // Stores the last step's matrix as RelativeTransformation, then moves the displayed
            // block and the frame by the same matrix so that they stay together.
            this.RelativeTransformation = transformation;
            ManipulatorObject.TransformBy(transformation);
            UpdateLocalAxis(transformation);
        }

       

        /// <summary>
        /// 更新操纵器的各轴坐标，变换矩阵为transformation
        /// </summary>
        /// <param name="transformation"></param>
        public override void UpdateLocalAxis(Transformation transformation)
        {

         

            // Location and all three axes are changed in place, so every Axis built from these
            // objects sees the move.
            Location.TransformBy(transformation);
            this._localAxisX.TransformBy(transformation);
            this._localAxisY.TransformBy(transformation);
            this._localAxisZ.TransformBy(transformation);
        }

        /// <summary>
        /// 操纵器创建，默认以圆柱为造型。
        /// </summary>
        /// <returns></returns>
        /// 
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            
            // A wide, thin cylinder; ColorMethod byParent makes it show the block reference's
            // RenderColor and HoverColor.
            var cylinder = Mesh.CreateCylinder(1.5, 0.1, 32);

            Block b = new Block();
            b.Entities.Add(cylinder);
            // The block is keyed by Id; Bury removes it again through ManipulatorObject.BlockName.
            ViewportLayout.Blocks.Add(Id, b);
            cylinder.ColorMethod = colorMethodType.byParent;

            var manipulator = BuildManipulatorBlockReference("Manipulator_" + Id, ViewportLayout.Blocks, cylinder);
            // The "_<Num>" suffix is the part read back on mouse down to decide whether a press
            // belongs to this tooth.
            manipulator.EntityData = (_upperLowerHeightProvidable.Location == DentalUpperLowerKind.Upper ? "UpperArchManipulator" : "LowerArchManipulator") + "_" + _upperLowerHeightProvidable.Num;
            return manipulator;
        }

        /// <summary>
        /// 释放鼠标捕捉
        /// </summary>
        public void ReleaseMouseCapture()
        {
            // Ends a drag from code by running the button-up handler: isStart is cleared, the end
            // event is raised and the viewport's capture is released.
            this.ViewportLayout_MouseLeftButtonUp(null, null);
        }


    }
     
}
