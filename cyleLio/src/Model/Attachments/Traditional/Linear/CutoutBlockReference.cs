using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot;
using cyleLio.Core.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using cyleLio.Manipulation;
using cyleLio.Common;
using System.Drawing;
using cyleLio.Properties;

using Point3D = devDept.Geometry.Point3D;
using Axis = cymeTo.MethodAlgorithm.Axis;
using Arc = devDept.Eyeshot.Entities.Arc;

namespace cyleLio.Model.Attachments.Traditional.Linear
{
    /// <summary>
    /// 切牙槽附件的牙槽类
    /// 创建一个线性牙槽替代块，并附加Manipulator部件，可以进行位置调整
    /// </summary>
    public partial class CutoutBlockReference : LinearAttachmentBlockRef
    {
        #region [成员变量]
        /// <summary>
        /// 定义委托，当切牙槽位置改变后通知界面以及存储的类
        /// </summary>
        public delegate void CenterPointChangedEventHander(object sender, PointChangedEventArgs e);

        /// <summary>
        /// 定义牙槽中心标记位置改变事件
        /// </summary>
        public event CenterPointChangedEventHander CenterPointChanged;

        /// <summary>
        /// 牙槽块在工作平面上的位置
        /// </summary>
        private Point3D _centerPoint;

        /// <summary>
        /// 牙槽的法线方向
        /// </summary>
        private Vector3D centerNormal;

        /// <summary>
        /// 当前牙槽使用的操作件
        /// </summary>
        public PieCyliderManipulator privateManipulator;

        /// <summary>
        /// 辅助计算对象
        /// </summary>
        private ComputableMesh assistComputerMesh;

        /// <summary>
        /// Viewport whose Blocks table holds the cutout mesh under BlockName and whose Entities
        /// list holds this reference. Every regeneration rewrites both, and EnableManipulator and
        /// RefreshCutout search its entities for the tooth.
        /// </summary>
        private ViewportLayout viewportLayout;

        /// <summary>
        /// Kept so that EnableManipulator can rebuild the manipulator in the same color after
        /// BuryManipulator has discarded it.
        /// </summary>
        private Color manipulatorColor;

        /// <summary>
        /// Copy of CenterPoint taken at the first start notification of a drag. It is null between
        /// drags and is cleared in OnDraggingEndEvent.
        /// </summary>
        private Point3D startDraggingPoint;

        /// <summary>
        /// Last position reported by the manipulator's PositionChanged during the current drag,
        /// handed to OnDraggingEnd. It stays null if the manipulator never moved.
        /// </summary>
        private Point3D endDraggingPoint;

        /// <summary>
        /// Receives the attachment being dragged and its center as captured when the drag began.
        /// </summary>
        public delegate void DraggingStart(AttachmentBaseBlockRef atr, Point3D point);

        /// <summary>
        /// Receives the attachment and the last manipulator position seen during the drag.
        /// </summary>
        public delegate void DraggingEnd(AttachmentBaseBlockRef atr, Point3D point);

        /// <summary>
        /// Raised through OnDraggingStartEvent, and only when a subscriber exists.
        /// </summary>
        public event DraggingStart OnDraggingStart;

        /// <summary>
        /// Raised through OnDraggingEndEvent, and only when a subscriber exists.
        /// </summary>
        public event DraggingEnd OnDraggingEnd;

        #endregion



        #region [构造]

        /// <summary>
        /// 牙槽附件：块 blockName 中的牙槽网格挂在 tooth 上，中心点与法向给出位置，并生成操作圆柱
        /// </summary>
        public CutoutBlockReference(ToothBlockReference tooth, Transformation trans, string blockName, ViewportLayout viewportLayout, Point3D point, Vector3D normal, Color cyliderColor)
            : base(viewportLayout.Blocks[blockName].Entities[0], trans, blockName)
        {
            // By now the base constructor has already read Entities[0] of the block named
            // blockName, so that block must be in viewportLayout.Blocks before construction; the
            // Generation* factories add it first. TargetNum is kept so the tooth can be found
            // again by number in viewportLayout.Entities.
            TargetNum = tooth.Num;
            this.viewportLayout = viewportLayout;
            this._centerPoint = point;
            this.centerNormal = normal;
            this.manipulatorColor = cyliderColor;
            // Built once from the tooth mesh as it is now. Drags handled by the first manipulator
            // overload, and RefreshCutout, run RegenCutout against this object instead of
            // rebuilding it each time.
            this.assistComputerMesh = new ComputableMesh(tooth.EntityRefed as Mesh);
            // The constructor uses the overload without width and height, so drags here regenerate
            // the cutout around a free point. EnableManipulator uses the offset-based overload
            // instead.
            this.privateManipulator = GetPieCyliderManipulator(viewportLayout, tooth, point, normal, cyliderColor);
            // Showing or hiding this reference shows or hides the manipulator and toggles its
            // handlers.
            this.VisibleChanged += PieManipulator_VisibleChanged;
        }

        #endregion

        #region [属性] 
        /// <summary>
        /// 切牙槽中心位置
        /// </summary>
        public Point3D CenterPoint
        {
            // Returns the stored instance itself. TransformBy changes it in place, and that change
            // does not raise CenterPointChanged.
            get { return this._centerPoint; }
            set
            {
                // Raises the event only when the new value differs from the current one by the
                // Point3D != operator, so assigning an equal point is silent.
                if (this._centerPoint != value)
                {
                    // The old point is cloned so handlers get a snapshot of it; a null old point
                    // is passed as null.
                    Point3D oldPoint = this._centerPoint == null ? null : (Point3D)this._centerPoint.Clone();
                    this._centerPoint = value;

                    // Handlers run after the field is updated, so reading CenterPoint inside a
                    // handler gives the new value.
                    OnCenterPointChanged(oldPoint, value);
                }
            }
        }

        /// <summary>
        /// 牙槽的法线方向
        /// </summary>
        public Vector3D CenterNormal { get => this.centerNormal; set => this.centerNormal = value; }

        /// <summary>
        /// Wraps the new and old points in PointChangedEventArgs and raises CenterPointChanged when
        /// it has subscribers.
        /// </summary>
        private void OnCenterPointChanged(Point3D oldPoint, Point3D newPoint)
        {
            if (this.CenterPointChanged != null)
                this.CenterPointChanged(this, new PointChangedEventArgs(oldPoint, newPoint));
        }

        /// <summary>
        /// Does nothing when no handler is attached. The start point is captured only if none is
        /// stored yet, so repeated start notifications within one drag keep reporting the first
        /// center.
        /// </summary>
        public void OnDraggingStartEvent()
        {
            if(this.OnDraggingStart!=null)
            { 
                if (startDraggingPoint == null)
                {
                    startDraggingPoint = (Point3D)this.CenterPoint.Clone();
                }
                OnDraggingStart(this,startDraggingPoint);
            }
        }

        /// <summary>
        /// Passes the last recorded manipulator position, then clears both drag points so the next
        /// drag starts fresh. Without a subscriber, neither point is cleared.
        /// </summary>
        public void OnDraggingEndEvent()
        {
            if(this.OnDraggingEnd!=null)
            {
                OnDraggingEnd(this, endDraggingPoint);
                startDraggingPoint = null;
                endDraggingPoint = null;
            }
        }

        /// <summary>
        /// 生成牙槽附件，并生成操作Cylinder类
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="tooth"></param>
        /// <param name="blockName"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static CutoutBlockReference GenerationCutoutBlockReferenceWithManipulator(ToothBlockReference tooth, Point3D specifiedPoint, bool isLabial, string blockName, Color cyliderColor, Transformation trans, ViewportLayout viewportLayout, double tol = 0.001)
        {
            // Checked only in debug builds; release builds go on to dereference tooth directly.
            System.Diagnostics.Debug.Assert(tooth != null);

            Point3D point = null;
            Vector3D normal = null;
            Mesh mesh = null;
            Axis axis;

            // Tooth frame: origin tooth.Position, with BuccalVectorAxisX, DistalVectorAxisY and
            // ExtrusionVectorAxisZ as X, Y and Z. Every generator measures offsets and planes in
            // this frame.
            axis = new Axis(tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ);
            // With a given point, RegenCutout is tried first. It gives a null mesh when it cannot
            // place a cutout there.
            if (specifiedPoint != null)
            {
                mesh = RegenCutout(specifiedPoint, new ComputableMesh(tooth.EntityRefed as Mesh), axis, out point, out normal, DELTA_TOL_3);
            }

            // Fallback when no point was given or RegenCutout failed: an offset-based cutout with
            // offset 0, width 3 and height 3.
            if (mesh == null)
            {
                // The beautified-surface variant is chosen only when BeautifySurfaceTooth holds
                // exactly two items. It then works on BeautifySurfaceToothCopy.
                if (tooth.BeautifySurfaceTooth != null && tooth.BeautifySurfaceTooth.Count == 2)
                {
                    mesh = GenerateCutoutOnBeautifySurface(tooth.BeautifySurfaceToothCopy, tooth.EntityRefed, axis, tooth.FacialAxisPoint, isLabial, 0, 3, 3, out point, out normal);
                }
                else
                {
                    mesh = GenerateCutoutOnTooth(tooth.EntityRefed, axis, tooth.FacialAxisPoint, isLabial, 0, 3, 3, out point, out normal);
                }
            }

            if (mesh != null)
            {
                // The mesh takes its color from the block reference, and the reference below takes
                // its color from its layer.
                mesh.ColorMethod = colorMethodType.byParent;

                Block block = new Block();
                block.Entities.Add(mesh);

                // The block has to be registered under blockName before the constructor runs,
                // because the base constructor looks it up by that name.
                viewportLayout.Blocks.Add(blockName, block);

                return new CutoutBlockReference(tooth, trans, blockName, viewportLayout, point, normal, cyliderColor)
                {
                    ColorMethod = colorMethodType.byLayer
                };
            }

            // Reached when every generation path failed. No block has been added in that case.
            return null;
        }


        /// <summary>
        /// 生成牙槽附件，并生成操作Cylinder类
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="tooth"></param>
        /// <param name="blockName"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static CutoutBlockReference GenerationCutoutBlockReference(ToothBlockReference tbr, string blockName, Color cylinderColor, Transformation trans, ViewportLayout viewportLayout, Point3D centerPoint = null)
        {
            // Labial side, with RegenCutout tolerance DELTA_TOL_3.
            return GenerationCutoutBlockReferenceWithManipulator(tbr, centerPoint, true, blockName, cylinderColor, trans, viewportLayout, DELTA_TOL_3);
        }


        /// <summary>
        /// Same as the previous overload, but the caller picks the labial or lingual side.
        /// </summary>
        public static CutoutBlockReference GenerationCutoutBlockReference(ToothBlockReference tbr, string blockName, Color cylinderColor, Transformation trans, ViewportLayout viewportLayout, bool isLabial, Point3D centerPoint = null)
        {
            return GenerationCutoutBlockReferenceWithManipulator(tbr, centerPoint, isLabial, blockName, cylinderColor, trans, viewportLayout, DELTA_TOL_3);
        }
        /// <summary>
        /// 生成牙槽附件，并生成操作Cylinder类
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="tooth"></param>
        /// <param name="blockName"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static CutoutBlockReference GenerationCutoutBlockReferenceWithManipulator(ToothBlockReference tooth, Point3D specifiedPoint,
                                                                                        string blockName, Color cyliderColor, Transformation trans, ViewportLayout viewportLayout,double offet,double width,double height,bool isLabial=true)
        {
            Point3D point;
            Vector3D normal;
            Mesh mesh;
            Axis axis;

            // This overload never calls RegenCutout. The cutout is placed only from offet, width
            // and height on the chosen side.
            axis = new Axis(tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ);

            // Unlike the first overload, any non-null BeautifySurfaceToothCopy selects the surface
            // variant here.
            if (tooth.BeautifySurfaceToothCopy != null)
            {
                mesh = GenerateCutoutOnBeautifySurface(tooth.BeautifySurfaceToothCopy, tooth.EntityRefed, axis, tooth.FacialAxisPoint, isLabial, offet, width, height, out point, out normal);
            }
            else
            {
                mesh = GenerateCutoutOnTooth(tooth.EntityRefed, axis, tooth.FacialAxisPoint, isLabial, offet, width, height, out point, out normal);
            }


            if (mesh != null)
            {
                mesh.ColorMethod = colorMethodType.byParent;

                Block block = new Block();
                block.Entities.Add(mesh);

                viewportLayout.Blocks.Add(blockName, block);

                // Width, Height, Offet and IsLabial are stored on the instance. The offset-based
                // manipulator handler reads Offet and IsLabial on every move to regenerate with
                // the same sizes.
                return new CutoutBlockReference(tooth, trans, blockName, viewportLayout, point, normal, cyliderColor)
                {
                    ColorMethod = colorMethodType.byLayer,
                    //设置厚度属于
                    Width = width,
                    Height = height,
                    Offet = offet,
                    IsLabial=isLabial
                };
            }

            return null;
        }

        #endregion

        #region [方法]
        /// <summary>
        /// 操作柄显示状态改变的事件处理
        /// </summary>
        private void PieManipulator_VisibleChanged(object sender, VisibleChangedEventArgs e)
        {
            // After BuryManipulator there is no manipulator to show or hide.
            if (privateManipulator == null) return;

            // The manipulator's handlers are always removed first and added back only when
            // visible, so a repeated visible event never registers them twice.
            privateManipulator.ManipulatorObject.Visible = e.IsVisible;

            privateManipulator.UnRegisterEventHandlers();

            if (e.IsVisible)
            {
                privateManipulator.RegisterEventHandlers();
            }

            // Redraws the viewport so the manipulator's new visibility is shown.
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// 切牙槽开始拖动的事件处理
        /// </summary>
        private void PieManipulator_PieCylinderStartDragged(object sender, EventArgs e)
        {
            // Forwards the manipulator's drag start so the start center is captured and
            // OnDraggingStart raised.
            OnDraggingStartEvent();
        }

        /// <summary>
        /// 切牙槽结束拖动的事件处理
        /// </summary>
        private void PieManipulator_PieCylinderEndDragged(object sender, EventArgs e)
        {
            // On release, the cylinder is moved from its current frame onto CenterPoint and
            // CenterNormal. It therefore snaps to the center found by the last successful
            // regeneration, not to where the mouse left it.
            PieCyliderManipulator manipulator = sender as PieCyliderManipulator;
            Transformation transformation;

            if (manipulator != null)
            {
                transformation = Axis.GenerateTransformationWithVector3D(Axis.DeepClone(manipulator.Location, manipulator.LocalAxisX,
                                                                                      manipulator.LocalAxisY, manipulator.LocalAxisZ),
                                                                       CenterPoint, this.CenterNormal);
                manipulator.TransformBy(transformation);
            }

            // Redraws the viewport so the snapped cylinder is shown.
            viewportLayout.Invalidate();

            // Raised after the snap, and it still reports the raw last manipulator position in
            // endDraggingPoint.
            OnDraggingEndEvent();
        }

        /// <summary>
        /// 启用操作柄
        /// </summary>
        public void EnableManipulator()
        {
            //[ToothBlockReference] 需要是运用 ViewportLayout.Entities.Pick 函数来获取，不然， 这个应该是多余的
            Entity tbrEntity = viewportLayout.Entities.SingleOrDefault(
                (a) => a is ToothBlockReference && (a as ToothBlockReference).Num == TargetNum);
            // SingleOrDefault gives null when no tooth has this number, which turns into this
            // error. It throws when more than one tooth has the number.
            if (tbrEntity == null) throw new Exception(Rs.GetStringValue("TOOTHANDCUTOUT_ERROR"));
            ToothBlockReference tbr = tbrEntity as ToothBlockReference;

            // Re-enabling uses the offset-based overload, so later drags change Offet with the
            // stored Width and Height instead of picking a free point.
            privateManipulator = GetPieCyliderManipulator(viewportLayout, tbr, CenterPoint, CenterNormal, this.manipulatorColor, Width, Height);
        }

        /// <summary>
        /// The control point of a cutout is its drag cylinder.
        /// </summary>
        public override void AttachControlPoint()
        {
            // Creates a manipulator only if none exists, so calling this twice keeps the existing
            // one.
            if (privateManipulator == null)
                EnableManipulator();
        }

        public override void RemoveControlPoint()
        {
            // Removing the control point discards the manipulator entirely; AttachControlPoint
            // rebuilds it.
            BuryManipulator();
        }

        /// <summary>
        /// 移除操作柄
        /// </summary>
        public void BuryManipulator()
        {
            if (this.privateManipulator != null)
            {
                // The reference is cleared after Bury so AttachControlPoint and the visibility
                // handler see that no manipulator is active.
                this.privateManipulator.Bury();
                this.privateManipulator = null;
            }
        }


        /// <summary>
        /// Treats TargetToothTypes as bit flags. The tooth qualifies when any of its type bits is
        /// also set there. For example, a mask holding flags A and B accepts a tooth of type B and
        /// rejects one of type C.
        /// </summary>
        public override bool IsAttachableChecker(ToothBlockReference tbr)
        {
            if ((TargetToothTypes & tbr.Type) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 将对象进行变换
        /// </summary>
        /// <param name="transform"></param>
        public override void TransformBy(Transformation transform)
        {
            // The block geometry moves through the base class, and the stored center and normal
            // are transformed in place after it. Because the point is changed in place rather than
            // reassigned, CenterPointChanged is not raised.
            base.TransformBy(transform);

            if (this.CenterPoint != null)
                this.CenterPoint.TransformBy(transform);

            if (this.CenterNormal != null)
                this.CenterNormal.TransformBy(transform);
        }

        /// <summary>
        /// 注册manipulator
        /// </summary>
        /// <param name="tooth"></param>
        private PieCyliderManipulator GetPieCyliderManipulator(ViewportLayout viewportLayout, ToothBlockReference tooth, Point3D _centerPoint, Vector3D normal,Color manipulatorColor)
        {
            // The manipulator starts at the given center, pointing along the given normal, and is
            // enabled before its events are wired.
            var privateManipulator = new PieCyliderManipulator(viewportLayout, tooth, manipulatorColor)
            {
                DefaultPosition = _centerPoint,
                DefaultDirection = normal
            };

            privateManipulator.Enable();

            // Free-point mode: each move regenerates the cutout around the new manipulator
            // position with RegenCutout on assistComputerMesh.
            privateManipulator.PositionChanged += (sender, args) =>
            {
                Point3D newPoint = args.NewPositionPoint;
                if (newPoint == null)
                {
                    // A null position only breaks into an attached debugger; execution then
                    // carries on with the null point.
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
                // Recorded before regeneration, so the end event reports where the manipulator
                // was, even if no cutout could be built there.
                this.endDraggingPoint = args.NewPositionPoint;
                // Rebuilt on every move from the tooth's current position and axes, so a tooth
                // moved since construction is taken into account.
                Axis axis = new Axis(tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ);
                // If RegenCutout fails, GenerationNewCuttingBlock returns early and the previous
                // block stays in place.
                GenerationNewCuttingBlock(viewportLayout, axis, this.assistComputerMesh, newPoint);
                viewportLayout.Invalidate();
            };
            privateManipulator.PieCylinderStartDragged += PieManipulator_PieCylinderStartDragged;
            privateManipulator.PieCylinderEndDragged += PieManipulator_PieCylinderEndDragged;

            return privateManipulator;
        }

        /// <summary>
        /// Offset mode: drags are turned into a change of Offet along the tooth's Y axis, and the
        /// cutout is regenerated with the given width and height.
        /// </summary>
        private PieCyliderManipulator GetPieCyliderManipulator(ViewportLayout viewportLayout, ToothBlockReference tooth, Point3D _centerPoint, Vector3D normal, Color manipulatorColor,double widith,double height)
        {
            var privateManipulator = new PieCyliderManipulator(viewportLayout, tooth, manipulatorColor)
            {
                DefaultPosition = _centerPoint,
                DefaultDirection = normal
            };

            privateManipulator.Enable();

            privateManipulator.PositionChanged += (sender, args) =>
            {
                Point3D newPoint = args.NewPositionPoint;
                Point3D oldPoint = args.OldPositionPoint;
                this.endDraggingPoint = args.NewPositionPoint;
                if (newPoint == null)
                {
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
                Axis axis = new Axis(tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ);
                // The step is the full 3D distance the manipulator moved. Its sign comes only from
                // the world Y coordinate: for an old point with Y = 5 and a new point with Y = 4,
                // distance becomes -1 and Offet grows by 1; a move to Y = 6 lowers Offet by 1.
                double distance = oldPoint.DistanceTo(newPoint);
                if (oldPoint.Y > newPoint.Y)
                {
                    distance *= -1;
                }
                // The new offset is applied first so UpdateCutoutPosition can be tried with it.
                this.Offet = this.Offet - distance;
                // UpdateCutoutPosition changes nothing in the viewport when it returns false.
                // Undoing the offset here and releasing the mouse capture leaves the cutout and
                // Offet as they were before this move.
                if (!this.UpdateCutoutPosition(viewportLayout, axis, tooth, this.Offet, widith, height, this.IsLabial))
                {
                    this.Offet = this.Offet + distance;
                    privateManipulator.ReleaseMouseCapture();
                }
                // Redraws the viewport after the move, whether or not the offset was kept.
                viewportLayout.Invalidate();
            };

            privateManipulator.PieCylinderStartDragged += PieManipulator_PieCylinderStartDragged;
            privateManipulator.PieCylinderEndDragged += PieManipulator_PieCylinderEndDragged;

            return privateManipulator;
        }

        /// <summary>
        /// 刷新Cutout位置
        /// </summary>
        /// <param name="newPoint"></param>
        public void RefreshCutout(Point3D newPoint)
        {
            //[ToothBlockReference] 需要是运用 ViewportLayout.Entities.Pick 函数来获取，不然， 这个应该是多余的
            Entity tbrEntity = viewportLayout.Entities.SingleOrDefault(
                (a) => a is ToothBlockReference && (a as ToothBlockReference).Num == TargetNum);
            // The tooth is looked up by TargetNum, with the same error and single-match rule as
            // EnableManipulator.
            if (tbrEntity == null) throw new Exception(Rs.GetStringValue("TOOTHANDCUTOUT_ERROR"));
            ToothBlockReference tbr = tbrEntity as ToothBlockReference;

            // The tooth frame is taken from the tooth's current position and axes, while the mesh
            // searched is still assistComputerMesh.
            Axis axis = new Axis(tbr.Position, tbr.BuccalVectorAxisX,
                tbr.DistalVectorAxisY, tbr.ExtrusionVectorAxisZ);
            // A point where no cutout can be placed leaves the existing block unchanged.
            GenerationNewCuttingBlock(viewportLayout, axis, assistComputerMesh, newPoint);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// 生成新的标记
        /// </summary>
        /// <param name="viewportLayout"></param>
        /// <param name="axis"></param>
        /// <param name="mesh"></param>
        /// <param name="centerPoint"></param>
        private void GenerationNewCuttingBlock(ViewportLayout viewportLayout, Axis axis, ComputableMesh mesh, Point3D centerPoint)
        {
            Point3D _center;
            Vector3D _normal;

            // RegenCutout reports failure through a null center. The mesh is not used unless the
            // center is set.
            Mesh cuttingCenterMesh = RegenCutout(centerPoint, mesh, axis, out _center, out _normal, DELTA_TOL_3);
            if (_center == null)
            {
                return;
            }
            // Assigned through the property, so CenterPointChanged fires when the center actually
            // moves. The clone keeps the field separate from the point RegenCutout returned.
            this.CenterPoint = _center.Clone() as Point3D;
            cuttingCenterMesh.ColorMethod = colorMethodType.byParent;

            // The block name stays the same, so the old block is removed before the new mesh is
            // added under BlockName.
            if (viewportLayout.Blocks.Keys.Contains(BlockName))
            {
                viewportLayout.Blocks.Remove(BlockName);
            }

            Block cuttingBlock = new Block();
            cuttingBlock.Entities.Add(cuttingCenterMesh);
            viewportLayout.Blocks.Add(BlockName, cuttingBlock);

            // This reference is removed and added back so the viewport picks up the replaced block
            // content under the unchanged name.
            viewportLayout.Entities.Remove(this);
            viewportLayout.Entities.Add(this);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Regenerates the cutout from an offset, width and height on the tooth mesh itself, even
        /// when the tooth has a beautified surface. It returns false without touching the viewport
        /// when no cutout fits.
        /// </summary>
        public bool UpdateCutoutPosition(ViewportLayout viewportLayout, Axis toothAxis, ToothBlockReference tooth, double offet, double width, double height, bool isLabial = true)
        {
            Point3D centerPoint;
            Vector3D normalVector;
            Mesh cuttingCenterMesh;

            // A null mesh here means the tooth boundary does not cross both limit planes on the
            // chosen side for this offset and width.
            cuttingCenterMesh = GenerateCutoutOnTooth(tooth.EntityRefed, toothAxis, tooth.FacialAxisPoint, isLabial, offet, width, height, out centerPoint, out normalVector);
            if (cuttingCenterMesh == null)
            {
                // Tells the user that no cutout can be placed there before reporting failure to
                // the caller.
                cyleLio.Common.Helper.MessageBox(Rs.GetStringValue("CUTOUT_AVALIABLE_POINT"));
                return false;
            }

            if (centerPoint == null)
            {
                return false;
            }

            // Assigned through the property, so CenterPointChanged fires for the new mean point of
            // the cut curve.
            CenterPoint = centerPoint.Clone() as Point3D;
            CenterNormal = CenterNormal.Clone() as Vector3D;
            // The new mesh takes its color from this reference, as the factory-built meshes do.
            cuttingCenterMesh.ColorMethod = colorMethodType.byParent;

            // Clears the old block under BlockName so the new mesh can be registered with the same
            // name.
            if (viewportLayout.Blocks.Keys.Contains(BlockName))
            {
                viewportLayout.Blocks.Remove(BlockName);
            }

            Block block = new Block();
            block.Entities.Add(cuttingCenterMesh);

            viewportLayout.Blocks.Add(BlockName, block);

            // Removing and re-adding this reference makes the viewport use the replaced block.
            viewportLayout.Entities.Remove(this);
            viewportLayout.Entities.Add(this);
            viewportLayout.Invalidate();

            return true;
        }
        #endregion

        #region [静态函数]
        /// <summary>
        /// 根据牙齿的唇侧标记点生成切牙槽
        /// </summary>
        private static Mesh GenerateCutoutByFacialPoint(object toothEntity, object toothAxis, object facialAxisPoint, bool isLabial, out Point3D centerPoint, out Vector3D centerNormal, double tol = 0.001)
        {
            // Every failure inside, including the plain exceptions thrown when a search gives up,
            // ends in the catch below with null outputs.
            try
            {
                // The facial point is required to set the side of the tooth the cutout goes on.
                if ((Point3D)facialAxisPoint == null)
                {
                    throw new Exception(Rs.GetStringValue("TOOTH_NORMAL_ERROR"));
                }

                Axis axis = (Axis)toothAxis;
                // Plane through the tooth origin with normal AxisY. Its crossing with the tooth
                // gives the line the cutout is centered on.
                Plane facialPlane = new Plane(axis.Origin, axis.AxisY);

                ComputableMesh cMesh = new ComputableMesh((Mesh)toothEntity);
                List<Point3D> bounds = cMesh.GetBoundaryPoints();

                List<Point3D> facialPoints = new List<Point3D>();
                double lineTOL = 0;

                // Tolerance is half the mean edge length over all triangle edges. For example,
                // edges averaging 0.4 give a lineTOL of 0.2.
                foreach (IndexTriangle item in cMesh.Triangles)
                {
                    lineTOL += cMesh.Vertices[item.V1].DistanceTo(cMesh.Vertices[item.V2]) + cMesh.Vertices[item.V2].DistanceTo(cMesh.Vertices[item.V3]) + cMesh.Vertices[item.V3].DistanceTo(cMesh.Vertices[item.V1]);
                }
                lineTOL /= cMesh.Triangles.Length * 3;
                lineTOL /= 2;

                // Vertices lying within lineTOL of the facial plane, that is, a thin band of the
                // tooth surface around that plane.
                foreach (Point3D vertex in cMesh.Vertices)
                {
                    if (Math.Abs(vertex.DistanceTo(facialPlane)) < lineTOL)
                    {
                        facialPoints.Add(vertex);
                    }
                }

                // Direction from the tooth origin toward the facial point, reversed for the
                // lingual side. It picks which half of the tooth is used.
                Vector3D direction = new Vector3D(axis.Origin, (Point3D)facialAxisPoint);
                direction.Normalize();
                if (!isLabial)
                {
                    direction *= -1;
                }

                // The vertex centroid is the reference for deciding which side of the tooth a
                // point lies on.
                Point3D origin = new Point3D(0, 0, 0);
                foreach (Point3D vertex in cMesh.Vertices)
                {
                    origin += vertex;
                }
                origin /= cMesh.Vertices.Length;

                List<Point3D> sideBounds = new List<Point3D>();
                List<Point3D> sidePoints = new List<Point3D>();
                int loopCount = 0;
                double rate = 1;

                // Looks for boundary points on the chosen side near the facial plane, doubling the
                // tolerance after each empty pass. It throws after the twelfth empty pass, whose
                // tolerance is 2048 times lineTOL.
                while (sideBounds.Count == 0)
                {
                    foreach (Point3D bound in bounds)
                    {
                        if (Vector3D.Dot(new Vector3D(origin, bound), direction) > 0 && Math.Abs(bound.DistanceTo(facialPlane)) < lineTOL * rate)
                        {
                            sideBounds.Add(bound);
                        }
                    }
                    rate *= 2;
                    if (loopCount++ > 10)
                    {
                        throw new Exception();
                    }
                }

                // Keeps only the band vertices on the chosen side of the centroid.
                foreach (Point3D point in facialPoints)
                {
                    if (Vector3D.Dot(new Vector3D(origin, point), direction) > 0)
                    {
                        sidePoints.Add(point);
                    }
                }

                // 寻找与边界点距离为2的牙面点
                bool sideCFlag = false;
                // Looks for a pair of a side band vertex and a side boundary point about 2 apart,
                // within DELTA_TOL_1 times rate, starting at rate 3 and doubling. The first pair
                // found in list order is taken, not the closest one.
                rate = 3;
                Point3D irtPoint = new Point3D();
                Point3D boundPoint = new Point3D();
                loopCount = 0;

                while (!sideCFlag)
                {
                    foreach (Point3D point in sidePoints)
                    {
                        foreach (Point3D bound in sideBounds)
                        {
                            if (!(Math.Abs(point.DistanceTo(bound) - 2) < DELTA_TOL_1 * rate))
                            {
                                continue;
                            }
                            sideCFlag = true;
                            irtPoint = point;
                            boundPoint = bound;
                            break;
                        }
                        if (sideCFlag)
                        {
                            break;
                        }
                    }
                    if (sideCFlag)
                    {
                        break;
                    }
                    rate *= 2;
                    if (loopCount++ > 10)
                    {
                        throw new Exception();
                    }
                }

                // 在边界上寻找与该边界点距离为3.5的两个端点
                Plane sidePlane = new Plane(axis.Origin, direction);
                sideCFlag = false;
                Point3D firstPoint = new Point3D();
                Point3D secondPoint = new Point3D();
                rate = 1;
                loopCount = 0;
                bool found = false;

                // Looks for two boundary points each about 3.5 from boundPoint, whose projections
                // on sidePlane lie more than 1 apart. A pass without such a pair resets the first
                // choice and retries with double the tolerance.
                while (!found)
                {
                    foreach (Point3D bound in bounds)
                    {
                        if (!(Math.Abs(bound.DistanceTo(boundPoint) - 3.5) < DELTA_TOL_1 * rate))
                        {
                            continue;
                        }
                        if (!sideCFlag)
                        {
                            firstPoint = bound;
                            sideCFlag = true;
                            continue;
                        }
                        if (!(AttachmentBaseBlockRef.ProjectToPlane(bound, sidePlane).DistanceTo(AttachmentBaseBlockRef.ProjectToPlane(firstPoint, sidePlane)) > 1))
                        {
                            continue;
                        }
                        secondPoint = bound;
                        found = true;
                        break;
                    }
                    if (found)
                    {
                        break;
                    }
                    sideCFlag = false;
                    rate *= 2;
                    if (loopCount++ > 10)
                    {
                        throw new Exception();
                    }
                }

                // IRT is the flattened band vertex and LPT and TLPT the two flattened end points;
                // nearPoint fixes the direction from the boundary toward IRT.
                Point3D IRT = AttachmentBaseBlockRef.ProjectToPlane(irtPoint, sidePlane);
                Point3D nearPoint = AttachmentBaseBlockRef.ProjectToPlane(boundPoint, sidePlane);
                Point3D LPT = AttachmentBaseBlockRef.ProjectToPlane(firstPoint, sidePlane);
                Point3D TLPT = AttachmentBaseBlockRef.ProjectToPlane(secondPoint, sidePlane);

                // lastPoint lies 2.25 beyond IRT, continuing the direction from nearPoint. It is
                // turned 45 degrees each way about the sidePlane normal. For example, IRT at the
                // origin with temp along X gives lastPoint (2.25, 0, 0), and the two turns give
                // about (1.59, 1.59, 0) and (1.59, -1.59, 0).
                Vector3D temp = new Vector3D(nearPoint, IRT);
                temp.Normalize();
                Point3D lastPoint = IRT + temp * 2.25;
                Point3D cPoint1 = (Point3D)lastPoint.Clone();
                Point3D cPoint2 = (Point3D)lastPoint.Clone();

                Transformation transM = new Transformation();
                transM.Rotation(Math.PI / 4, sidePlane.AxisZ, IRT);
                cPoint1.TransformBy(transM);
                transM = new Transformation();
                transM.Rotation(-1 * (Math.PI / 4), sidePlane.AxisZ, IRT);
                cPoint2.TransformBy(transM);

                // Swaps the rotated points when needed, so the arc starts on the side nearer LPT.
                if (LPT.DistanceTo(cPoint1) > LPT.DistanceTo(cPoint2))
                {
                    Point3D temp1 = cPoint1;
                    cPoint1 = cPoint2;
                    cPoint2 = temp1;
                }

                // Arc centered on IRT running from cPoint1 to cPoint2. It forms the middle of the
                // cutout curve.
                Arc arc = new Arc(IRT, cPoint1, cPoint2);

                List<Point3D> tempList = new List<Point3D>();
                tempList.Add(LPT);
                // The middle control point is pushed lineTOL sideways, perpendicular to the arc's
                // start tangent and the side direction. The dot test turns it so it points from
                // TLPT toward LPT, away from the other end.
                temp = Vector3D.Cross(arc.StartTangent, direction);
                if (Vector3D.Dot(temp, new Vector3D(TLPT, LPT)) < 0)
                {
                    temp *= -1;
                }
                tempList.Add((LPT + cPoint1) / 2 + lineTOL * temp);
                tempList.Add(cPoint1);

                // Spline LPT, bent midpoint, cPoint1. It ends along the arc's start tangent so it
                // joins the arc smoothly.
                Curve StartCurve = Curve.CubicSplineInterpolation(tempList, new Vector3D(), arc.StartTangent);

                tempList = new List<Point3D>();
                tempList.Add(cPoint2);
                // Same construction for the far end, with the offset pointing from LPT toward
                // TLPT.
                temp = Vector3D.Cross(arc.EndTangent, direction);
                if (Vector3D.Dot(temp, new Vector3D(LPT, TLPT)) < 0)
                {
                    temp *= -1;
                }
                tempList.Add((TLPT + cPoint2) / 2 + lineTOL * temp);
                tempList.Add(TLPT);

                // Spline cPoint2, bent midpoint, TLPT. It starts along the arc's end tangent.
                Curve EndCurve = Curve.CubicSplineInterpolation(tempList, arc.EndTangent, new Vector3D());

                tempList = new List<Point3D>();
                double sign1;
                double sign2;

                // The parameters of each curve's end points are found with ClosestPointTo, and
                // each curve is sampled in 30 equal steps between them.
                StartCurve.ClosestPointTo(StartCurve.StartPoint, out sign1);
                StartCurve.ClosestPointTo(StartCurve.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i += (sign2 - sign1) / 30)
                {
                    tempList.Add(StartCurve.PointAt(i));
                }
                // A sample equal to the curve's end point is dropped, because the next piece
                // starts at that same point.
                if (tempList[tempList.Count - 1] == StartCurve.EndPoint)
                {
                    tempList.RemoveAt(tempList.Count - 1);
                }

                arc.ClosestPointTo(arc.StartPoint, out sign1);
                arc.ClosestPointTo(arc.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i += (sign2 - sign1) / 30)
                {
                    tempList.Add(arc.PointAt(i));
                }
                // Same removal for the arc's end point, which is the start of EndCurve.
                if (tempList[tempList.Count - 1] == arc.EndPoint)
                {
                    tempList.RemoveAt(tempList.Count - 1);
                }

                EndCurve.ClosestPointTo(EndCurve.StartPoint, out sign1);
                EndCurve.ClosestPointTo(EndCurve.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i += (sign2 - sign1) / 30)
                {
                    tempList.Add(EndCurve.PointAt(i));
                }
                // Floating-point stepping can stop short of the last point, so TLPT is appended
                // when it is missing.
                if (tempList[tempList.Count - 1] != EndCurve.EndPoint)
                {
                    tempList.Add(EndCurve.EndPoint);
                }

                // Candidate triangles are those whose first vertex lies on the chosen side of the
                // centroid. The dictionary keeps one plane per distinct triangle.
                Dictionary<Triangle, Plane> triPlaneDict = new Dictionary<Triangle, Plane>();

                foreach (IndexTriangle itri in cMesh.Triangles)
                {
                    if (Vector3D.Dot(direction, new Vector3D(origin, cMesh.Vertices[itri.V1])) < 0)
                    {
                        continue;
                    }
                    Triangle t = new Triangle(cMesh.Vertices[itri.V1], cMesh.Vertices[itri.V2], cMesh.Vertices[itri.V3]);

                    if (!triPlaneDict.ContainsKey(t))
                    {
                        triPlaneDict.Add(t, new Plane(cMesh.Vertices[itri.V1], cMesh.Vertices[itri.V2], cMesh.Vertices[itri.V3]));
                    }
                }

                // Each flattened sample is pushed back onto the tooth along the side direction.
                // The first candidate triangle whose plane hit lies inside it gives the point.
                // Samples with no hit are dropped.
                List<Point3D> points = new List<Point3D>();
                for (int i = 0; i < tempList.Count; i++)
                {
                    foreach (Triangle tri in triPlaneDict.Keys)
                    {
                        Point3D case2point;

                        if (!Utility.LinePlaneIntersection(tempList[i], tempList[i] + direction, triPlaneDict[tri].Equation, out case2point))
                        {
                            continue;
                        }

                        if (!AttachmentBaseBlockRef.IsPointInsideTriangle(tri, case2point))
                        {
                            continue;
                        }

                        points.Add(case2point);
                        break;
                    }
                }

                // Trims a fold: ssc is the first gap wider than 1 found from the front and sec the
                // first found from the back, skipping 3 points at each end.
                int ssc;
                int sec;
                const int end = 3;

                ssc = -1;
                sec = -1;

                for (int i = end; i < points.Count - end; i++)
                {
                    if (points[i].DistanceTo(points[i + 1]) > 1)
                    {
                        ssc = i;
                        break;
                    }
                }

                for (int i = points.Count - end - 1; i >= end; i--)
                {
                    if (points[i].DistanceTo(points[i - 1]) > 1)
                    {
                        sec = i;
                        break;
                    }
                }

                // Points strictly between ssc and sec are removed. For example, with 100 points
                // and gaps after index 40 and before index 60, indices 41 to 59 go.
                if (ssc != -1 && sec != -1)
                {
                    List<Point3D> tempList3 = new List<Point3D>();
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (i <= ssc || i >= sec)
                        {
                            tempList3.Add(points[i]);
                        }
                    }

                    points = tempList3;
                }

                // Degree-3 curve on the mapped points. A circle in the plane normal to its start
                // tangent is swept along it with rotation-minimizing frames, using tol as the
                // sweep tolerance.
                Curve scn = new Curve(3, points);
                Circle csc = new Circle(new Plane(scn.StartPoint, scn.StartTangent), scn.StartPoint, SWEEP_SECTION_RADIUS);
                Mesh cutmesh = csc.SweepAsMesh(scn, tol, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

                // The normal is the mesh vertex normal at irtPoint, and irtPoint itself, not its
                // flattened copy, becomes the center.
                centerNormal = ComputableMesh.PointNormal(ComputableMesh.PointIndex(irtPoint, cMesh), cMesh);
                centerPoint = irtPoint;
                return cutmesh;
            }
            catch (Exception)
            {
                // Any failure above gives a null mesh with null center and normal, which callers
                // check.
                centerPoint = null;
                centerNormal = null;
                return null;
            }
        }

        /// <summary>
        /// 根据偏移、宽度、高度在牙齿边界上生成切牙槽(不区分唇舌侧)
        /// </summary>
        private static Mesh GenerateCutoutByOffset(object toothEntity, object toothAxis, object facialAxisPoint, double offet, double width, double height, out Point3D centerPoint, out Vector3D centerNormal)
        {
            // Same offset-based construction as GenerateCutoutOnTooth, except that the side is
            // fixed to the one holding the facial point and is never reversed.
            Axis axis = (Axis)toothAxis;
            centerNormal = new Vector3D();
            centerPoint = new Point3D();

            // The cut is centered offet along AxisY from the tooth origin and bounded by two
            // planes width/2 either side. With offet 0 and width 3 they lie 1.5 below and above
            // the origin.
            Point3D cutCenter = axis.Origin + axis.AxisY * offet;
            Plane lowerPlane = new Plane(cutCenter - axis.AxisY * width / 2, axis.AxisY);
            Plane upperPlane = new Plane(cutCenter + axis.AxisY * width / 2, axis.AxisY);
            Plane sectionPlane = new Plane(cutCenter, axis.AxisX);

            // Flips the section plane so the facial point lies on its positive side; only boundary
            // edges on that side are used below.
            if (((Point3D)facialAxisPoint).DistanceTo(sectionPlane) < 0)
            {
                sectionPlane.Flip();
            }

            ComputableMesh cMesh = new ComputableMesh((Mesh)toothEntity);
            // Without a boundary on the mesh, the boundary points of the tooth entity are used.
            if (cMesh.Bound == null || cMesh.Bound.Length < 1)
            {
                cMesh.SetBound((toothEntity as ToothBase).BoundPoints);
            }

            List<Point3D> boundaryPoints = cMesh.GetBoundaryPoints();
            List<int> lowerIndices = new List<int>();
            List<int> upperIndices = new List<int>();

            // The boundary list is treated as a closed loop. An edge counts when its ends lie on
            // opposite sides of a limit plane, or on it, and both ends are on the positive side of
            // the section plane.
            for (int k = 0; k < boundaryPoints.Count; k++)
            {
                int next = (k + 1) % boundaryPoints.Count;
                if (boundaryPoints[k].DistanceTo(lowerPlane) * boundaryPoints[next].DistanceTo(lowerPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    lowerIndices.Add(cMesh.Bound[k]);
                    lowerIndices.Add(cMesh.Bound[next]);
                }
                if (boundaryPoints[k].DistanceTo(upperPlane) * boundaryPoints[next].DistanceTo(upperPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    upperIndices.Add(cMesh.Bound[k]);
                    upperIndices.Add(cMesh.Bound[next]);
                }
            }

            // Null when the boundary does not reach both limit planes on this side.
            if (lowerIndices.Count <= 0 || upperIndices.Count <= 0)
            {
                return null;
            }

            Point3D lowerPoint = null;
            Point3D upperPoint = null;

            if (lowerIndices.Count == 1)
            {
                lowerPoint = cMesh.Vertices[lowerIndices[0]];
            }
            else
            {
                new Segment3D(cMesh.Vertices[lowerIndices[0]], cMesh.Vertices[lowerIndices[1]]).IntersectWith(lowerPlane, out lowerPoint);
            }

            if (upperIndices.Count == 1)
            {
                upperPoint = cMesh.Vertices[upperIndices[0]];
            }
            else
            {
                new Segment3D(cMesh.Vertices[upperIndices[0]], cMesh.Vertices[upperIndices[1]]).IntersectWith(upperPlane, out upperPoint);
            }

            if (lowerPoint == null || upperPoint == null)
            {
                return null;
            }

            // The section frame is rebuilt: origin halfway between the projected crossing points,
            // Y along the tooth's Z axis flattened into the plane, X their cross product, with the
            // plane normal unchanged.
            Point3D projectedLower = sectionPlane.PointAt(sectionPlane.Project(lowerPoint));
            Point3D projectedUpper = sectionPlane.PointAt(sectionPlane.Project(upperPoint));
            Vector3D planeAxisY = new Vector3D(sectionPlane.PointAt(sectionPlane.Project(axis.Origin)), sectionPlane.PointAt(sectionPlane.Project(axis.Origin + axis.AxisZ)));
            planeAxisY.Normalize();
            Vector3D planeAxisX = Vector3D.Cross(planeAxisY, sectionPlane.AxisZ);
            sectionPlane = new Plane((projectedLower + projectedUpper) / 2, planeAxisX, planeAxisY);

            double step = DELTA_TOL_1;
            Point2D lowerPoint2D = sectionPlane.Project(lowerPoint);
            Point2D upperPoint2D = sectionPlane.Project(upperPoint);
            Vector2D lowerDirection = new Vector2D(lowerPoint2D.X, lowerPoint2D.Y);
            lowerDirection.Normalize();
            Vector2D upperDirection = new Vector2D(upperPoint2D.X, upperPoint2D.Y);
            upperDirection.Normalize();

            // The angle of each crossing point around the new origin ranges from just above -pi/2
            // up to 3pi/2. For example, (-0.991, 0.131) gives about 3.01 rad and (0.991, 0.131)
            // about 0.13 rad.
            double lowerAngle;
            if (lowerDirection.Y > 0)
            {
                lowerAngle = Math.Acos(lowerDirection.X);
            }
            else if (lowerDirection.X > 0)
            {
                lowerAngle = Math.Asin(lowerDirection.Y);
            }
            else
            {
                lowerAngle = Math.Acos(-lowerDirection.X) + Math.PI;
            }

            double upperAngle;
            if (upperDirection.Y > 0)
            {
                upperAngle = Math.Acos(upperDirection.X);
            }
            else if (upperDirection.X > 0)
            {
                upperAngle = Math.Asin(upperDirection.Y);
            }
            else
            {
                upperAngle = Math.Acos(-upperDirection.X) + Math.PI;
            }

            double minAngle = Math.Min(lowerAngle, upperAngle);
            double maxAngle = Math.Max(lowerAngle, upperAngle);

            // Samples part of a half-ellipse with semi-axes width/2 and height, clamped to angles
            // 0 through pi, in steps of DELTA_TOL_1 times the span.
            List<Point2D> arcPoints = new List<Point2D>();
            double angle = Math.Max(0, minAngle);
            int loopCount = 0;
            while (angle <= Math.Min(maxAngle, Math.PI))
            {
                arcPoints.Add(new Point2D(Math.Cos(angle) * width / 2, Math.Sin(angle) * height));
                angle += step * (Math.Min(maxAngle, Math.PI) - Math.Max(0, minAngle));
                loopCount++;
                if (loopCount >= 10000)
                {
                    break;
                }
            }

            // The polyline starts at the crossing point with the smaller angle, and its mesh
            // search starts from that crossing edge's first vertex.
            List<Point3D> cutPoints = new List<Point3D>();
            cutPoints.Add(lowerAngle != minAngle ? upperPoint : lowerPoint);
            int seedVertex = lowerAngle != minAngle ? upperIndices[0] : lowerIndices[0];

            // Each sample is found by a breadth-first walk over the triangles around the seed
            // vertex. The walk stops at the first triangle whose projection contains the sample.
            for (int k = 0; k < arcPoints.Count; k++)
            {
                Point3D arcPoint = sectionPlane.PointAt(arcPoints[k]);
                List<int> seeds = new List<int>();
                HashSet<IndexTriangle> visitedTriangles = new HashSet<IndexTriangle>();
                HashSet<int> visitedVertices = new HashSet<int>();
                seeds.Add(seedVertex);
                bool found = false;

                while (seeds.Count > 0)
                {
                    HashSet<IndexTriangle> candidateTriangles = new HashSet<IndexTriangle>();
                    for (int s = 0; s < seeds.Count; s++)
                    {
                        visitedVertices.Add(seeds[s]);
                        foreach (IndexTriangle triangle in cMesh.p2Tri[seeds[s]])
                        {
                            if (!visitedTriangles.Contains(triangle))
                            {
                                candidateTriangles.Add(triangle);
                            }
                        }
                    }

                    HashSet<int> nextVertices = new HashSet<int>();
                    foreach (IndexTriangle triangle in candidateTriangles)
                    {
                        visitedTriangles.Add(triangle);
                        if (!visitedVertices.Contains(triangle.V1)) nextVertices.Add(triangle.V1);
                        if (!visitedVertices.Contains(triangle.V2)) nextVertices.Add(triangle.V2);
                        if (!visitedVertices.Contains(triangle.V3)) nextVertices.Add(triangle.V3);

                        Triangle projected = new Triangle(sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V1])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V2])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V3])));
                        if (!AttachmentBaseBlockRef.IsPointInsideTriangle(projected, arcPoint))
                        {
                            continue;
                        }

                        found = true;
                        Segment3D segment = new Segment3D(arcPoint + sectionPlane.AxisZ * -100, arcPoint + sectionPlane.AxisZ * 100);
                        Point3D hitPoint = null;
                        segment.IntersectWith(new Plane(cMesh.Vertices[triangle.V1], cMesh.Vertices[triangle.V2], cMesh.Vertices[triangle.V3]), out hitPoint);
                        cutPoints.Add(hitPoint);
                        seedVertex = triangle.V1;
                        break;
                    }

                    if (found)
                    {
                        break;
                    }
                    seeds = nextVertices.ToList();
                }
            }

            // Ends at the crossing point with the larger angle.
            cutPoints.Add(lowerAngle != maxAngle ? upperPoint : lowerPoint);

            if (cutPoints.Count < 2)
            {
                return null;
            }

            // The cut curve is swept into a tube with the sample step as tolerance. The center is
            // the mean of all cut points and the normal the section plane normal.
            Curve cutCurve = new Curve(3, cutPoints);
            Mesh cutMesh = new Circle(new Plane(cutCurve.StartPoint, cutCurve.StartTangent), cutCurve.StartPoint, SWEEP_SECTION_RADIUS).SweepAsMesh(cutCurve, step, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            centerPoint = new Point3D(cutPoints.Sum(item => item.X), cutPoints.Sum(item => item.Y), cutPoints.Sum(item => item.Z)) / cutPoints.Count;
            centerNormal = sectionPlane.AxisZ;
            return cutMesh;
        }

        /// <summary>
        /// 根据偏移、宽度、高度在牙齿唇/舌侧边界上生成切牙槽
        /// </summary>
        private static Mesh GenerateCutoutOnTooth(object toothEntity, object toothAxis, object facialAxisPoint, bool isLabial, double offet, double width, double height, out Point3D centerPoint, out Vector3D centerNormal)
        {
            // Builds a cutout crossing the tooth boundary on the labial or lingual side. It
            // returns null when the boundary does not reach both limit planes on that side.
            Axis axis = (Axis)toothAxis;
            centerNormal = new Vector3D();
            centerPoint = new Point3D();

            // Cut center offet along the tooth Y axis. The two limit planes sit width/2 on either
            // side of it. Example: offet 0 and width 3 put them at -1.5 and +1.5 along Y.
            Point3D cutCenter = axis.Origin + axis.AxisY * offet;
            Plane lowerPlane = new Plane(cutCenter - axis.AxisY * width / 2, axis.AxisY);
            Plane upperPlane = new Plane(cutCenter + axis.AxisY * width / 2, axis.AxisY);
            // Section plane through the cut center with the tooth X axis as normal. Its positive
            // side selects which boundary edges are used.
            Plane sectionPlane = new Plane(cutCenter, axis.AxisX);

            // The first flip puts the facial point on the positive side and the second moves to
            // the opposite side for lingual. The positive side is therefore the chosen side.
            if (((Point3D)facialAxisPoint).DistanceTo(sectionPlane) < 0)
            {
                sectionPlane.Flip();
            }
            if (!isLabial)
            {
                sectionPlane.Flip();
            }

            ComputableMesh cMesh = new ComputableMesh((Mesh)toothEntity);
            // Without a boundary on the mesh, the tooth entity's boundary points are used.
            if (cMesh.Bound == null || cMesh.Bound.Length < 1)
            {
                cMesh.SetBound((toothEntity as ToothBase).BoundPoints);
            }

            List<Point3D> boundaryPoints = cMesh.GetBoundaryPoints();
            List<int> lowerIndices = new List<int>();
            List<int> upperIndices = new List<int>();

            // The boundary is walked as a closed loop, the last point pairing with the first. An
            // edge is kept when its signed distances to a limit plane have a product at most zero
            // and both ends lie on the chosen side. Each kept edge adds both vertex indices.
            for (int k = 0; k < boundaryPoints.Count; k++)
            {
                int next = (k + 1) % boundaryPoints.Count;
                if (boundaryPoints[k].DistanceTo(lowerPlane) * boundaryPoints[next].DistanceTo(lowerPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    lowerIndices.Add(cMesh.Bound[k]);
                    lowerIndices.Add(cMesh.Bound[next]);
                }
                if (boundaryPoints[k].DistanceTo(upperPlane) * boundaryPoints[next].DistanceTo(upperPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    upperIndices.Add(cMesh.Bound[k]);
                    upperIndices.Add(cMesh.Bound[next]);
                }
            }

            // Null when the boundary fails to cross either limit plane on the chosen side.
            if (lowerIndices.Count <= 0 || upperIndices.Count <= 0)
            {
                return null;
            }

            Point3D lowerPoint = null;
            Point3D upperPoint = null;

            if (lowerIndices.Count == 1)
            {
                lowerPoint = cMesh.Vertices[lowerIndices[0]];
            }
            else
            {
                // Only the first crossing edge found is used. Its meeting point with the limit
                // plane becomes the end of the cut.
                new Segment3D(cMesh.Vertices[lowerIndices[0]], cMesh.Vertices[lowerIndices[1]]).IntersectWith(lowerPlane, out lowerPoint);
            }

            if (upperIndices.Count == 1)
            {
                upperPoint = cMesh.Vertices[upperIndices[0]];
            }
            else
            {
                new Segment3D(cMesh.Vertices[upperIndices[0]], cMesh.Vertices[upperIndices[1]]).IntersectWith(upperPlane, out upperPoint);
            }

            if (lowerPoint == null || upperPoint == null)
            {
                return null;
            }

            // The section frame is rebuilt: origin halfway between the projected end points, Y
            // along the tooth Z axis flattened into the plane, X = Y x normal. So the normal, and
            // with it the chosen side, stays the same.
            Point3D projectedLower = sectionPlane.PointAt(sectionPlane.Project(lowerPoint));
            Point3D projectedUpper = sectionPlane.PointAt(sectionPlane.Project(upperPoint));
            Vector3D planeAxisY = new Vector3D(sectionPlane.PointAt(sectionPlane.Project(axis.Origin)), sectionPlane.PointAt(sectionPlane.Project(axis.Origin + axis.AxisZ)));
            planeAxisY.Normalize();
            Vector3D planeAxisX = Vector3D.Cross(planeAxisY, sectionPlane.AxisZ);
            sectionPlane = new Plane((projectedLower + projectedUpper) / 2, planeAxisX, planeAxisY);

            double step = DELTA_TOL_1;
            // 2D positions of the end points in the new frame, turned into unit directions from
            // the origin.
            Point2D lowerPoint2D = sectionPlane.Project(lowerPoint);
            Point2D upperPoint2D = sectionPlane.Project(upperPoint);
            Vector2D lowerDirection = new Vector2D(lowerPoint2D.X, lowerPoint2D.Y);
            lowerDirection.Normalize();
            Vector2D upperDirection = new Vector2D(upperPoint2D.X, upperPoint2D.Y);
            upperDirection.Normalize();

            // Angle of each direction: Y > 0 gives acos(X) in (0, pi); Y <= 0 with X > 0 gives
            // asin(Y) in (-pi/2, 0]; otherwise acos(-X) + pi gives [pi, 3pi/2]. For example,
            // (-0.991, 0.131) gives about 3.01 and (0.991, 0.131) about 0.13.
            double lowerAngle;
            if (lowerDirection.Y > 0)
            {
                lowerAngle = Math.Acos(lowerDirection.X);
            }
            else if (lowerDirection.X > 0)
            {
                lowerAngle = Math.Asin(lowerDirection.Y);
            }
            else
            {
                lowerAngle = Math.Acos(-lowerDirection.X) + Math.PI;
            }

            double upperAngle;
            if (upperDirection.Y > 0)
            {
                upperAngle = Math.Acos(upperDirection.X);
            }
            else if (upperDirection.X > 0)
            {
                upperAngle = Math.Asin(upperDirection.Y);
            }
            else
            {
                upperAngle = Math.Acos(-upperDirection.X) + Math.PI;
            }

            double minAngle = Math.Min(lowerAngle, upperAngle);
            double maxAngle = Math.Max(lowerAngle, upperAngle);

            // Samples (cos a * width/2, sin a * height) between the end angles, clamped to 0
            // through pi, so points lie on a half-ellipse of semi-axes width/2 and height. Width 3
            // and height 3 at a = pi/2 give (0, 3).
            List<Point2D> arcPoints = new List<Point2D>();
            double angle = Math.Max(0, minAngle);
            int loopCount = 0;
            while (angle <= Math.Min(maxAngle, Math.PI))
            {
                arcPoints.Add(new Point2D(Math.Cos(angle) * width / 2, Math.Sin(angle) * height));
                // The step is DELTA_TOL_1 times the span, so the sample count hardly depends on
                // the span. A zero span makes no progress, and the 10000-pass cap then ends the
                // loop.
                angle += step * (Math.Min(maxAngle, Math.PI) - Math.Max(0, minAngle));
                loopCount++;
                if (loopCount >= 10000)
                {
                    break;
                }
            }

            // The cut starts at the end point with the smaller angle. The mesh search is seeded at
            // that end's crossing-edge vertex.
            List<Point3D> cutPoints = new List<Point3D>();
            cutPoints.Add(lowerAngle != minAngle ? upperPoint : lowerPoint);
            int seedVertex = lowerAngle != minAngle ? upperIndices[0] : lowerIndices[0];

            // For each sample, triangles are explored ring by ring from the seed through p2Tri,
            // the triangles around a vertex. The first triangle whose projection onto the section
            // plane contains the sample is used; if the reachable mesh runs out, the sample is
            // skipped.
            for (int k = 0; k < arcPoints.Count; k++)
            {
                Point3D arcPoint = sectionPlane.PointAt(arcPoints[k]);
                List<int> seeds = new List<int>();
                HashSet<IndexTriangle> visitedTriangles = new HashSet<IndexTriangle>();
                HashSet<int> visitedVertices = new HashSet<int>();
                seeds.Add(seedVertex);
                bool found = false;

                while (seeds.Count > 0)
                {
                    HashSet<IndexTriangle> candidateTriangles = new HashSet<IndexTriangle>();
                    for (int s = 0; s < seeds.Count; s++)
                    {
                        visitedVertices.Add(seeds[s]);
                        foreach (IndexTriangle triangle in cMesh.p2Tri[seeds[s]])
                        {
                            if (!visitedTriangles.Contains(triangle))
                            {
                                candidateTriangles.Add(triangle);
                            }
                        }
                    }

                    HashSet<int> nextVertices = new HashSet<int>();
                    foreach (IndexTriangle triangle in candidateTriangles)
                    {
                        visitedTriangles.Add(triangle);
                        if (!visitedVertices.Contains(triangle.V1)) nextVertices.Add(triangle.V1);
                        if (!visitedVertices.Contains(triangle.V2)) nextVertices.Add(triangle.V2);
                        if (!visitedVertices.Contains(triangle.V3)) nextVertices.Add(triangle.V3);

                        Triangle projected = new Triangle(sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V1])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V2])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V3])));
                        if (!AttachmentBaseBlockRef.IsPointInsideTriangle(projected, arcPoint))
                        {
                            continue;
                        }

                        found = true;
                        // The hit point is where a segment through the sample, 100 either side
                        // along the section normal, meets the found triangle's plane.
                        Segment3D segment = new Segment3D(arcPoint + sectionPlane.AxisZ * -100, arcPoint + sectionPlane.AxisZ * 100);
                        Point3D hitPoint = null;
                        segment.IntersectWith(new Plane(cMesh.Vertices[triangle.V1], cMesh.Vertices[triangle.V2], cMesh.Vertices[triangle.V3]), out hitPoint);
                        cutPoints.Add(hitPoint);
                        // The next sample starts its search from this triangle, so the walk
                        // follows the curve and stays short.
                        seedVertex = triangle.V1;
                        break;
                    }

                    if (found)
                    {
                        break;
                    }
                    seeds = nextVertices.ToList();
                }
            }

            // The cut ends at the end point with the larger angle.
            cutPoints.Add(lowerAngle != maxAngle ? upperPoint : lowerPoint);

            if (cutPoints.Count < 2)
            {
                return null;
            }

            // Degree-3 curve on the cut points, swept by a circle of radius SWEEP_SECTION_RADIUS
            // with the sample step as tolerance.
            Curve cutCurve = new Curve(3, cutPoints);
            Mesh cutMesh = new Circle(new Plane(cutCurve.StartPoint, cutCurve.StartTangent), cutCurve.StartPoint, SWEEP_SECTION_RADIUS).SweepAsMesh(cutCurve, step, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            // Center is the mean of all cut points, end points included. The normal is the section
            // normal, which faces the chosen side.
            centerPoint = new Point3D(cutPoints.Sum(item => item.X), cutPoints.Sum(item => item.Y), cutPoints.Sum(item => item.Z)) / cutPoints.Count;
            centerNormal = sectionPlane.AxisZ;
            return cutMesh;
        }

        /// <summary>
        /// 根据偏移、宽度、高度生成切牙槽，并将切割点投影到美化后的牙齿曲面上
        /// </summary>
        private static Mesh GenerateCutoutOnBeautifySurface(object beautifySurface, object toothEntity, object toothAxis, object facialAxisPoint, bool isLabial, double offet, double width, double height, out Point3D centerPoint, out Vector3D centerNormal)
        {
            // Same construction as GenerateCutoutOnTooth on the tooth mesh. Only at the end are
            // the cut points moved onto the given surface before the sweep.
            Axis axis = (Axis)toothAxis;
            centerNormal = new Vector3D();
            centerPoint = new Point3D();

            // Cut center and the two limit planes follow the same offset and width rule: offet 0
            // and width 3 put them at -1.5 and +1.5 along the tooth Y axis.
            Point3D cutCenter = axis.Origin + axis.AxisY * offet;
            Plane lowerPlane = new Plane(cutCenter - axis.AxisY * width / 2, axis.AxisY);
            Plane upperPlane = new Plane(cutCenter + axis.AxisY * width / 2, axis.AxisY);
            Plane sectionPlane = new Plane(cutCenter, axis.AxisX);

            // Facial flip and then lingual flip, so the positive side of the section plane is the
            // requested side.
            if (((Point3D)facialAxisPoint).DistanceTo(sectionPlane) < 0)
            {
                sectionPlane.Flip();
            }
            if (!isLabial)
            {
                sectionPlane.Flip();
            }

            ComputableMesh cMesh = new ComputableMesh((Mesh)toothEntity);
            if (cMesh.Bound == null || cMesh.Bound.Length < 1)
            {
                cMesh.SetBound((toothEntity as ToothBase).BoundPoints);
            }

            List<Point3D> boundaryPoints = cMesh.GetBoundaryPoints();
            List<int> lowerIndices = new List<int>();
            List<int> upperIndices = new List<int>();

            // Closed-loop scan of boundary edges that cross each limit plane on the requested
            // side; both vertex indices of each kept edge are stored.
            for (int k = 0; k < boundaryPoints.Count; k++)
            {
                int next = (k + 1) % boundaryPoints.Count;
                if (boundaryPoints[k].DistanceTo(lowerPlane) * boundaryPoints[next].DistanceTo(lowerPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    lowerIndices.Add(cMesh.Bound[k]);
                    lowerIndices.Add(cMesh.Bound[next]);
                }
                if (boundaryPoints[k].DistanceTo(upperPlane) * boundaryPoints[next].DistanceTo(upperPlane) <= 0
                    && boundaryPoints[k].DistanceTo(sectionPlane) > 0 && boundaryPoints[next].DistanceTo(sectionPlane) > 0)
                {
                    upperIndices.Add(cMesh.Bound[k]);
                    upperIndices.Add(cMesh.Bound[next]);
                }
            }

            if (lowerIndices.Count <= 0 || upperIndices.Count <= 0)
            {
                return null;
            }

            Point3D lowerPoint = null;
            Point3D upperPoint = null;

            if (lowerIndices.Count == 1)
            {
                lowerPoint = cMesh.Vertices[lowerIndices[0]];
            }
            else
            {
                new Segment3D(cMesh.Vertices[lowerIndices[0]], cMesh.Vertices[lowerIndices[1]]).IntersectWith(lowerPlane, out lowerPoint);
            }

            if (upperIndices.Count == 1)
            {
                upperPoint = cMesh.Vertices[upperIndices[0]];
            }
            else
            {
                new Segment3D(cMesh.Vertices[upperIndices[0]], cMesh.Vertices[upperIndices[1]]).IntersectWith(upperPlane, out upperPoint);
            }

            if (lowerPoint == null || upperPoint == null)
            {
                return null;
            }

            // The section frame is re-centered between the end points with Y along the flattened
            // tooth Z axis; the normal stays the same.
            Point3D projectedLower = sectionPlane.PointAt(sectionPlane.Project(lowerPoint));
            Point3D projectedUpper = sectionPlane.PointAt(sectionPlane.Project(upperPoint));
            Vector3D planeAxisY = new Vector3D(sectionPlane.PointAt(sectionPlane.Project(axis.Origin)), sectionPlane.PointAt(sectionPlane.Project(axis.Origin + axis.AxisZ)));
            planeAxisY.Normalize();
            Vector3D planeAxisX = Vector3D.Cross(planeAxisY, sectionPlane.AxisZ);
            sectionPlane = new Plane((projectedLower + projectedUpper) / 2, planeAxisX, planeAxisY);

            double step = DELTA_TOL_1;
            Point2D lowerPoint2D = sectionPlane.Project(lowerPoint);
            Point2D upperPoint2D = sectionPlane.Project(upperPoint);
            Vector2D lowerDirection = new Vector2D(lowerPoint2D.X, lowerPoint2D.Y);
            lowerDirection.Normalize();
            Vector2D upperDirection = new Vector2D(upperPoint2D.X, upperPoint2D.Y);
            upperDirection.Normalize();

            // Angles in the range just above -pi/2 up to 3pi/2, computed in the same way as in
            // GenerateCutoutOnTooth.
            double lowerAngle;
            if (lowerDirection.Y > 0)
            {
                lowerAngle = Math.Acos(lowerDirection.X);
            }
            else if (lowerDirection.X > 0)
            {
                lowerAngle = Math.Asin(lowerDirection.Y);
            }
            else
            {
                lowerAngle = Math.Acos(-lowerDirection.X) + Math.PI;
            }

            double upperAngle;
            if (upperDirection.Y > 0)
            {
                upperAngle = Math.Acos(upperDirection.X);
            }
            else if (upperDirection.X > 0)
            {
                upperAngle = Math.Asin(upperDirection.Y);
            }
            else
            {
                upperAngle = Math.Acos(-upperDirection.X) + Math.PI;
            }

            double minAngle = Math.Min(lowerAngle, upperAngle);
            double maxAngle = Math.Max(lowerAngle, upperAngle);

            // Half-ellipse samples of semi-axes width/2 and height between the clamped end angles,
            // capped at 10000.
            List<Point2D> arcPoints = new List<Point2D>();
            double angle = Math.Max(0, minAngle);
            int loopCount = 0;
            while (angle <= Math.Min(maxAngle, Math.PI))
            {
                arcPoints.Add(new Point2D(Math.Cos(angle) * width / 2, Math.Sin(angle) * height));
                angle += step * (Math.Min(maxAngle, Math.PI) - Math.Max(0, minAngle));
                loopCount++;
                if (loopCount >= 10000)
                {
                    break;
                }
            }

            List<Point3D> cutPoints = new List<Point3D>();
            cutPoints.Add(lowerAngle != minAngle ? upperPoint : lowerPoint);
            int seedVertex = lowerAngle != minAngle ? upperIndices[0] : lowerIndices[0];

            // A breadth-first walk over tooth triangles from the previous hit maps each sample
            // onto the tooth mesh.
            for (int k = 0; k < arcPoints.Count; k++)
            {
                Point3D arcPoint = sectionPlane.PointAt(arcPoints[k]);
                List<int> seeds = new List<int>();
                HashSet<IndexTriangle> visitedTriangles = new HashSet<IndexTriangle>();
                HashSet<int> visitedVertices = new HashSet<int>();
                seeds.Add(seedVertex);
                bool found = false;

                while (seeds.Count > 0)
                {
                    HashSet<IndexTriangle> candidateTriangles = new HashSet<IndexTriangle>();
                    for (int s = 0; s < seeds.Count; s++)
                    {
                        visitedVertices.Add(seeds[s]);
                        foreach (IndexTriangle triangle in cMesh.p2Tri[seeds[s]])
                        {
                            if (!visitedTriangles.Contains(triangle))
                            {
                                candidateTriangles.Add(triangle);
                            }
                        }
                    }

                    HashSet<int> nextVertices = new HashSet<int>();
                    foreach (IndexTriangle triangle in candidateTriangles)
                    {
                        visitedTriangles.Add(triangle);
                        if (!visitedVertices.Contains(triangle.V1)) nextVertices.Add(triangle.V1);
                        if (!visitedVertices.Contains(triangle.V2)) nextVertices.Add(triangle.V2);
                        if (!visitedVertices.Contains(triangle.V3)) nextVertices.Add(triangle.V3);

                        Triangle projected = new Triangle(sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V1])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V2])),
                                                          sectionPlane.PointAt(sectionPlane.Project(cMesh.Vertices[triangle.V3])));
                        if (!AttachmentBaseBlockRef.IsPointInsideTriangle(projected, arcPoint))
                        {
                            continue;
                        }

                        found = true;
                        Segment3D segment = new Segment3D(arcPoint + sectionPlane.AxisZ * -100, arcPoint + sectionPlane.AxisZ * 100);
                        Point3D hitPoint = null;
                        segment.IntersectWith(new Plane(cMesh.Vertices[triangle.V1], cMesh.Vertices[triangle.V2], cMesh.Vertices[triangle.V3]), out hitPoint);
                        cutPoints.Add(hitPoint);
                        seedVertex = triangle.V1;
                        break;
                    }

                    if (found)
                    {
                        break;
                    }
                    seeds = nextVertices.ToList();
                }
            }

            cutPoints.Add(lowerAngle != maxAngle ? upperPoint : lowerPoint);

            if (cutPoints.Count < 2)
            {
                return null;
            }

            // 将切割点投影到美化后的牙齿曲面上
            for (int k = 0; k < cutPoints.Count; k++)
            {
                // Each point is replaced by the closest point of the surface, found through its u,
                // v parameters, so the tube follows the beautified shape instead of the raw mesh.
                double surfaceU;
                double surfaceV;
                ((Surface)beautifySurface).ClosestPointTo(cutPoints[k], out surfaceU, out surfaceV);
                cutPoints[k] = ((Surface)beautifySurface).PointAt(surfaceU, surfaceV);
            }

            // The sweep, center and normal are built from the moved points. The center is
            // therefore the mean on the surface, and the normal is still the section normal.
            Curve cutCurve = new Curve(3, cutPoints);
            Mesh cutMesh = new Circle(new Plane(cutCurve.StartPoint, cutCurve.StartTangent), cutCurve.StartPoint, SWEEP_SECTION_RADIUS).SweepAsMesh(cutCurve, step, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            centerPoint = new Point3D(cutPoints.Sum(item => item.X), cutPoints.Sum(item => item.Y), cutPoints.Sum(item => item.Z)) / cutPoints.Count;
            centerNormal = sectionPlane.AxisZ;
            return cutMesh;
        }

        /// <summary>
        /// 生成切牙槽的标记点
        /// </summary>
        /// <param name="target"></param>
        /// <param name="mesh"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static Mesh RegenCutout(Point3D target, ComputableMesh teethCMesh, Axis teethAxis, out Point3D centerPoint, out Vector3D centerNormal, double tol = 0.001)
        {
            // Outputs start as null so every early return and the catch report failure through a
            // null center.
            Mesh resultMesh;
            centerNormal = null;
            centerPoint = null;
            try
            {
                Point3D origin;
                Plane yPlane;

                // The vertex centroid decides which side of the tooth a point is on, and it is the
                // start of the direction toward the target.
                origin = new Point3D(0, 0, 0);
                foreach (Point3D pnt in teethCMesh.Vertices)
                {
                    origin += pnt;
                }
                origin /= teethCMesh.Vertices.Length;

                // Plane through the tooth origin with the tooth X axis as normal. Boundary points
                // near it give the two reference points used for the final distance check.
                yPlane = new Plane(teethAxis.Origin, teethAxis.AxisX);

                // Same object as teethCMesh; both names are used below.
                ComputableMesh testMesh = teethCMesh;

                List<Point3D> bounds = testMesh.GetBoundaryPoints();

                // Tolerance is half the mean triangle edge length. Edges averaging 0.4 give 0.2.
                double lineTOL = 0;
                foreach (IndexTriangle item in testMesh.Triangles)
                {
                    lineTOL += testMesh.Vertices[item.V1].DistanceTo(testMesh.Vertices[item.V2]);
                    lineTOL += testMesh.Vertices[item.V2].DistanceTo(testMesh.Vertices[item.V3]);
                    lineTOL += testMesh.Vertices[item.V3].DistanceTo(testMesh.Vertices[item.V1]);
                }
                lineTOL /= testMesh.Triangles.Length * 3;
                lineTOL /= 2;

                // Unit direction from the centroid to the target. It selects the side and is the
                // direction along which samples are mapped back onto the tooth.
                Vector3D axisX = new Vector3D(origin, target);
                axisX.Normalize();

                /* ============================================================================== */
                /* [2019-01-23]
                 * 将牙齿上的边界点过滤切割为两个面, 以下是其中的一个面, 是否存在>0的点判断
                 * */
                /* ============================================================================== */
                List<Point3D> bounds2 = new List<Point3D>();
                foreach (var bound in bounds)
                {
                    if (Vector3D.Dot(new Vector3D(origin, bound), axisX) > 0)
                    {
                        bounds2.Add(bound);
                    }
                }

                List<Point3D> planeBounds = new List<Point3D>();
                Point3D[] indicatorPoints;
                indicatorPoints = new Point3D[2];

                double _rate = 1;
                // Doubles the tolerance until at least two boundary points near yPlane have been
                // collected; points from earlier passes stay in the list.
                while (planeBounds.Count < 2)
                {
                    foreach (var bound in bounds)
                    {
                        if (Math.Abs(bound.DistanceTo(yPlane)) < lineTOL * _rate)
                        {
                            planeBounds.Add(bound);
                        }
                    }
                    _rate *= 2;
                }
                // Halved once, back to the rate of the pass that succeeded.
                _rate /= 2;

                /* ============================================================================== */
                /* [2019-01-23]
                 *  初始化indicatorPoints点, 通过循环获得最小的点
                 *  然后获取距离最接近的 indicatorPointSide1接近于2的点, 作为IRT点
                 * */
                /* ============================================================================== */
                indicatorPoints[0] = planeBounds[0];

                // The second reference point is the first collected point farther than 5 times the
                // final tolerance from the first one, so the two are not neighbours.
                for (int i = 1; i < planeBounds.Count; i++)
                {
                    if (indicatorPoints[0].DistanceTo(planeBounds[i]) > lineTOL * _rate * 5)
                    {
                        indicatorPoints[1] = planeBounds[i];
                        break;
                    }
                }
                bool sideCFlag;
                sideCFlag = false;

                _rate = 3;
                Point3D indicatorPointSide1;
                Point3D indicatorPointSide2;

                indicatorPointSide1 = new Point3D();
                indicatorPointSide2 = new Point3D();
                int _cCount;
                _cCount = 0;
                double distance = double.MaxValue;

                // Nearest boundary point to the target on the target's side of the centroid.
                foreach (var bound in bounds2)
                {
                    if (target.DistanceTo(bound) < distance)
                    {
                        distance = target.DistanceTo(bound);
                        indicatorPointSide2 = bound;
                    }
                }

                // When the target already lies about 2 from that boundary point, within
                // DELTA_TOL_1 * 3, it is used directly and the search below is skipped.
                if (Math.Abs(distance - 2) < DELTA_TOL_1 * _rate)
                {
                    indicatorPointSide1 = target;
                    sideCFlag = true;
                }


                /* ============================================================================== */
                /* [2019-01-23]
                 *  初始化currentBoundPointIndexList/newBoundPointIndexList 存储索引列表式的点, 依次更新
                 * */
                /* ============================================================================== */
                List<int> currentBoundPointIndexList;
                List<int> newBoundPointIndexList;
                currentBoundPointIndexList = new List<int>();
                newBoundPointIndexList = new List<int>();
                // Otherwise a breadth-first search over neighbouring vertices (p2Points) starts at
                // the target's vertex index. It stops at the first unvisited vertex about 2 from
                // the nearest boundary point. BoundedPoints is only used as a visited set.
                currentBoundPointIndexList.Add(ComputableMesh.PointIndex(target, testMesh));
                Dictionary<int, int> BoundedPoints;

                BoundedPoints = new Dictionary<int, int>();
                BoundedPoints.Add(currentBoundPointIndexList[0], 0);
                int BPcount;

                BPcount = 0;

                while (!sideCFlag)
                {
                    newBoundPointIndexList = new List<int>();
                    for (int i = 0; i < currentBoundPointIndexList.Count; i++)
                    {
                        for (int j = 0; j < testMesh.p2Points[currentBoundPointIndexList[i]].Count; j++)
                        {
                            if (!BoundedPoints.ContainsKey(testMesh.p2Points[currentBoundPointIndexList[i]][j]))
                            {
                                if (Math.Abs(testMesh.Vertices[testMesh.p2Points[currentBoundPointIndexList[i]][j]].DistanceTo(indicatorPointSide2) - 2) < DELTA_TOL_1 * _rate)
                                {
                                    indicatorPointSide1 = testMesh.Vertices[testMesh.p2Points[currentBoundPointIndexList[i]][j]];
                                    sideCFlag = true;
                                    break;
                                }
                                BoundedPoints.Add(testMesh.p2Points[currentBoundPointIndexList[i]][j], 0);
                                newBoundPointIndexList.Add(testMesh.p2Points[currentBoundPointIndexList[i]][j]);
                            }
                        }
                        if (sideCFlag)
                        {
                            break;
                        }
                    }
                    currentBoundPointIndexList = newBoundPointIndexList;

                    // After 1002 rings without a match the search gives up, and the center and
                    // normal stay null.
                    if (BPcount++ > 1000)
                    {
                        return null;
                    }
                }
                /* ============================================================================== */
                /* [2019-01-23]
                 *  1. 生成工作平面
                 *  2. 继续在边界上寻找距离为3.5的点
                 * */
                /* ============================================================================== */

                Plane SPlane;
                // Plane through the tooth origin with normal toward the target. All construction
                // points are flattened onto it.
                SPlane = new Plane(teethAxis.Origin, axisX);
                sideCFlag = false;

                Point3D indicatorPointSide3;
                Point3D indicatorPointSide4;

                indicatorPointSide3 = new Point3D();
                indicatorPointSide4 = new Point3D();

                _rate = 1;
                _cCount = 0;
                bool side4Found = false;

                // Needs two boundary points each about 3.5 from the nearest boundary point, whose
                // projections on SPlane lie more than 1 apart. A failed pass resets and doubles
                // the tolerance, and after twelve failed passes the method returns null.
                while (!sideCFlag)
                {
                    foreach (Point3D boundPoint in bounds)
                    {
                        if (!(Math.Abs(boundPoint.DistanceTo(indicatorPointSide2) - 3.5) < DELTA_TOL_1 * _rate))
                        {
                            continue;
                        }
                        if (!sideCFlag)
                        {
                            indicatorPointSide3 = boundPoint;
                            sideCFlag = true;
                            continue;
                        }
                        if (AttachmentBaseBlockRef.ProjectToPlane(boundPoint, SPlane).DistanceTo(AttachmentBaseBlockRef.ProjectToPlane(indicatorPointSide3, SPlane)) > 1)
                        {
                            indicatorPointSide4 = boundPoint;
                            side4Found = true;
                            break;
                        }
                    }
                    if (side4Found)
                    {
                        break;
                    }
                    sideCFlag = false;
                    _rate *= 2;
                    if (_cCount++ > 10)
                    {
                        return null;
                    }
                }

                double[] distanceVector;
                distanceVector = new double[4];

                // Distances between the two 3.5 points and the two yPlane reference points. The
                // smallest decides which 3.5 point pairs with which reference point.
                distanceVector[0] = indicatorPointSide3.DistanceTo(indicatorPoints[0]);
                distanceVector[1] = indicatorPointSide3.DistanceTo(indicatorPoints[1]);
                distanceVector[2] = indicatorPointSide4.DistanceTo(indicatorPoints[0]);
                distanceVector[3] = indicatorPointSide4.DistanceTo(indicatorPoints[1]);

                int dminIndex;
                double dmindis;
                dminIndex = -1;
                dmindis = double.MaxValue;

                for (int i = 0; i < 4; i++)
                {
                    if (dmindis > distanceVector[i])
                    {
                        dmindis = distanceVector[i];
                        dminIndex = i;
                    }
                }

                Point3D[] segPoints;
                segPoints = new Point3D[2];
                // Index 0 (side3 near reference 0) or index 3 (side4 near reference 1) keeps side3
                // first; otherwise the pair is swapped, so segPoints[i] goes with
                // indicatorPoints[i].
                if (dminIndex == 0 || dminIndex == 3)
                {
                    segPoints[0] = indicatorPointSide3;
                    segPoints[1] = indicatorPointSide4;
                }
                else
                {
                    segPoints[0] = indicatorPointSide4;
                    segPoints[1] = indicatorPointSide3;
                }

                for (int i = 0; i < 2; i++)
                {
                    /* ============================================================================== */
                    /* [2019-01-23]
                     *  判断当前点和参考点的距离, 如果大于一个设定值, 那么则不进行下一步的操作(例如,牙槽添加在两个牙齿的边界处), 当前牙槽点可能会偏移得过于严重
                     * */
                    /* ============================================================================== */
                    if (indicatorPoints[i].DistanceTo(segPoints[i]) > 5.5)
                    {
                        centerPoint = null;
                        centerNormal = null;
                        return null;
                    }
                }

                // Flattened construction points: IRT from the found vertex, TIRT from the nearest
                // boundary point, LPT and TLPT from the two 3.5 points.
                Point3D IRT = AttachmentBaseBlockRef.ProjectToPlane(indicatorPointSide1, SPlane);
                Point3D TIRT = AttachmentBaseBlockRef.ProjectToPlane(indicatorPointSide2, SPlane);
                Point3D LPT = AttachmentBaseBlockRef.ProjectToPlane(indicatorPointSide3, SPlane);
                Point3D TLPT = AttachmentBaseBlockRef.ProjectToPlane(indicatorPointSide4, SPlane);

                Vector3D temp = new Vector3D(TIRT, IRT);
                temp.Normalize();
                Point3D lastPoint;
                // lastPoint is 2.25 beyond IRT, continuing the direction from TIRT. Rotating it 45
                // degrees each way about the SPlane normal gives the arc ends: with IRT at the
                // origin and temp along X they are about (1.59, 1.59, 0) and (1.59, -1.59, 0).
                lastPoint = IRT + temp * 2.25;
                Point3D cPoint1 = (Point3D)lastPoint.Clone();
                Point3D cPoint2 = (Point3D)lastPoint.Clone();

                Transformation transM = new Transformation();
                transM.Rotation(Math.PI / 4, SPlane.AxisZ, IRT);
                cPoint1.TransformBy(transM);
                transM = new Transformation();
                transM.Rotation(-1 * (Math.PI / 4), SPlane.AxisZ, IRT);
                cPoint2.TransformBy(transM);

                /* ============================================================================== */
                /* [2019-01-23]
                 * 判断一下LPT.DistanceTo(cPoint1) 和LPT.DistanceTo(cPoint2) 大于哪个, 把其中大的一个点用cPoint2,cPoint1变量容纳
                 * */
                /* ============================================================================== */
                if (LPT.DistanceTo(cPoint1) > LPT.DistanceTo(cPoint2))
                {
                    Point3D temp1 = cPoint1;
                    cPoint1 = cPoint2;
                    cPoint2 = temp1;
                }

                // Arc centered on IRT from cPoint1 to cPoint2, the middle of the cutout curve.
                Arc arc = new Arc(IRT, cPoint1, cPoint2);

                List<Point3D> tempList = new List<Point3D>();
                tempList.Add(LPT);
                // Bend direction for the first spline: perpendicular to the arc start tangent and
                // axisX, turned to point from TLPT toward LPT.
                temp = Vector3D.Cross(arc.StartTangent, axisX);
                if (Vector3D.Dot(temp, new Vector3D(TLPT, LPT)) < 0)
                {
                    temp *= -1;
                }

                tempList.Add((LPT + cPoint1) / 2 + lineTOL * temp);
                tempList.Add(cPoint1);



                // Spline from LPT through the bent midpoint into cPoint1, ending along the arc's
                // start tangent so the join is smooth.
                Curve StartCurve = Curve.CubicSplineInterpolation(tempList, new Vector3D(), arc.StartTangent);



                tempList = new List<Point3D>();
                tempList.Add(cPoint2);
                // The same bend for the far side, turned to point from LPT toward TLPT.
                temp = Vector3D.Cross(arc.EndTangent, axisX);
                if (Vector3D.Dot(temp, new Vector3D(LPT, TLPT)) < 0)
                {
                    temp *= -1;
                }

                tempList.Add((TLPT + cPoint2) / 2 + lineTOL * temp);
                tempList.Add(TLPT);


                // Spline from cPoint2 through the bent midpoint to TLPT, starting along the arc's
                // end tangent.
                Curve EndCurve = Curve.CubicSplineInterpolation(tempList, arc.EndTangent, new Vector3D());

                tempList = new List<Point3D>();
                double sign1;
                double sign2;

                // Start and end parameters come from ClosestPointTo on the end points. Each piece
                // is sampled in 30 equal steps.
                StartCurve.ClosestPointTo(
                    StartCurve.StartPoint, out sign1);
                StartCurve.ClosestPointTo(
                    StartCurve.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i +=
                    (sign2 - sign1) / 30)
                {
                    tempList.Add(StartCurve.PointAt(i));
                }
                // Shared join points are dropped once so the polyline does not repeat them.
                if (tempList[tempList.Count - 1] == StartCurve.EndPoint)
                {
                    tempList.RemoveAt(tempList.Count - 1);
                }

                arc.ClosestPointTo(
                    arc.StartPoint, out sign1);
                arc.ClosestPointTo(
                    arc.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i +=
                    (sign2 - sign1) / 30)
                {
                    tempList.Add(arc.PointAt(i));
                }
                if (tempList[tempList.Count - 1] == arc.EndPoint)
                {
                    tempList.RemoveAt(tempList.Count - 1);
                }


                EndCurve.ClosestPointTo(
                    EndCurve.StartPoint, out sign1);
                EndCurve.ClosestPointTo(
                    EndCurve.EndPoint, out sign2);

                for (double i = sign1; i < sign2; i +=
                    (sign2 - sign1) / 30)
                {
                    tempList.Add(EndCurve.PointAt(i));
                }
                // Stepping may stop before the final end point, so TLPT is appended when missing.
                if (tempList[tempList.Count - 1] != EndCurve.EndPoint)
                {
                    tempList.Add(EndCurve.EndPoint);
                }

                Dictionary<Triangle, Plane> triangleList;
                triangleList = new Dictionary<Triangle, Plane>();

                // Only triangles whose first vertex faces the target side are candidates. Repeated
                // triangles keep a single plane entry.
                foreach (IndexTriangle item in teethCMesh.Triangles)
                {
                    if (Vector3D.Dot(axisX, new Vector3D(origin, teethCMesh.Vertices[item.V1])) < 0)
                    {
                        continue;
                    }
                    Triangle t;
                    t = new Triangle(teethCMesh.Vertices[item.V1], teethCMesh.Vertices[item.V2], teethCMesh.Vertices[item.V3]);
                    if (!triangleList.ContainsKey(t))
                    {
                        triangleList.Add(t, new Plane(teethCMesh.Vertices[item.V1], teethCMesh.Vertices[item.V2], teethCMesh.Vertices[item.V3]));
                    }
                }

                List<Point3D> mappingPoints;
                mappingPoints = new List<Point3D>();
                // Each sample is mapped along axisX onto the first candidate triangle whose plane
                // hit lies inside it. Samples that hit nothing are left out, so mappingPoints can
                // be shorter than tempList.
                for (int i = 0; i < tempList.Count; i++)
                {
                    foreach (Triangle t in triangleList.Keys)
                    {
                        Point3D tempp;

                        if (!Utility.LinePlaneIntersection(tempList[i], tempList[i] + axisX, triangleList[t].Equation, out tempp))
                        {
                            continue;
                        }

                        if (!AttachmentBaseBlockRef.IsPointInsideTriangle(t, tempp))
                        {
                            continue;
                        }

                        mappingPoints.Add(tempp);
                        break;
                    }
                }

                int _sc;
                int _ec;
                const int endCount = 3;

                _sc = -1;
                _ec = -1;

                // Trims a fold: _sc is the first gap over 1 from the front and _ec the first from
                // the back, keeping 3 points clear at each end.
                for (int i = endCount; i < mappingPoints.Count - endCount; i++)
                {
                    if (mappingPoints[i].DistanceTo(mappingPoints[i + 1]) > 1)
                    {
                        _sc = i;
                        break;
                    }
                }

                for (int i = mappingPoints.Count - endCount - 1; i >= endCount; i--)
                {
                    if (mappingPoints[i].DistanceTo(mappingPoints[i - 1]) > 1)
                    {
                        _ec = i;
                        break;
                    }
                }

                // Drops indices strictly between _sc and _ec. For example, with 100 points, _sc =
                // 40 and _ec = 60, indices 41 to 59 are removed.
                if (_sc != -1 && _ec != -1)
                {
                    List<Point3D> customList = new List<Point3D>();
                    for (int i = 0; i < mappingPoints.Count; i++)
                    {
                        if (i <= _sc || i >= _ec)
                        {
                            customList.Add(mappingPoints[i]);
                        }

                    }

                    mappingPoints = customList;
                }


                // Degree-3 curve on the mapped points. A circle normal to its start tangent is
                // swept along it with rotation-minimizing frames at tolerance tol.
                Curve curve;
                curve = new Curve(3, mappingPoints);
                Circle csc;
                csc = new Circle(new Plane(curve.StartPoint, curve.StartTangent), curve.StartPoint, SWEEP_SECTION_RADIUS);
                Mesh cutmesh;
                cutmesh = csc.SweepAsMesh(curve, tol, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
                // Center is the found mesh vertex, unflattened, and the normal is that vertex's
                // mesh normal.
                centerNormal = ComputableMesh.PointNormal(ComputableMesh.PointIndex(indicatorPointSide1, teethCMesh), teethCMesh);
                centerPoint = indicatorPointSide1;
                resultMesh = cutmesh;
            }
            catch (Exception)
            {
                // Any exception above, including one from empty lists or failed lookups, ends as a
                // null mesh with null center and normal.
                centerPoint = null;
                centerNormal = null;
                resultMesh = null;
            }

            return resultMesh;
        }
        #endregion

        /// <summary>
        /// 切牙槽中心位置改变的事件参数
        /// </summary>
        public class PointChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Old and new center passed to CenterPointChanged handlers. The old one is a clone and
            /// the new one is the assigned instance.
            /// </summary>
            private Point3D oldPoint;
            private Point3D newPoint;

            public Point3D OldPoint
            {
                get { return this.oldPoint; }
                set { this.oldPoint = value; }
            }

            public Point3D NewPoint
            {
                get { return this.newPoint; }
                set { this.newPoint = value; }
            }

            /// <summary>
            /// The setters allow a handler to change either point after construction.
            /// </summary>
            public PointChangedEventArgs(Point3D oldPoint, Point3D newPoint)
            {
                OldPoint = oldPoint;
                NewPoint = newPoint;
            }
        }
    }
}
