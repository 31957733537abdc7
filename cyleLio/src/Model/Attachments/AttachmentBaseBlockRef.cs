using System;
using System.Drawing;
using System.Collections.Generic;

using System.ComponentModel;
using System.Runtime.CompilerServices;

using devDept.Geometry;
using devDept.Eyeshot.Entities;


using cymeTo.Core;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using cymeTo.Algorithm3D;

using cyleLio.Common;
using cyleLio.Core;

namespace cyleLio.Model.Attachments {
    /// <summary>
    /// 编辑附件基类
    /// </summary>
    public abstract class AttachmentBaseBlockRef : BlockReference, INotifyPropertyChanged {

        #region 定义常量

        protected const double DELTA_TOL_0 = 1;

        protected const double DELTA_TOL_1 = 0.1;

        protected const double DELTA_TOL_2 = 0.01;

        protected const double DELTA_TOL_3 = 0.001;

        protected const int DISCRETE_NUM_1 = 10;

        protected const int DISCRETE_NUM_2 = 30;

        protected const int MAX_ITERATION_NUM = 10;

        protected const double SWEEP_SECTION_RADIUS = 0.2;

        /// <summary>
        /// 表示牙齿侧面的最大自由移动角度
        /// 牵引面的自由角度
        /// 向近中定义为+，向远中定义为-
        /// </summary>
        public const double MAX_FREEANGLE_GINGIVASIDE = Math.PI / 4;//45度

        /// <summary>
        /// 表示牙齿切缘的最大方向自由移动角度（内外牙合面方向）
        /// 近缘面的自由角度，
        /// 向唇（颊）方向定义为＋，向舌（腭）方向定义为－
        /// </summary>
        public const double MAX_FREEANGLE_CUTSIDE = -Math.PI / 4;//45度

        /// <summary>
        /// 表示牙齿侧面的最大自由移动角度
        /// </summary>
        public const double MAX_FREEANGLE_DISTALSIDE = Math.PI / 4;//45度


        /// <summary>
        /// 表示牙齿侧面的最大自由移动角度
        /// </summary>
        public const double MAX_FREEANGLE_MESIALSIDE = -Math.PI / 4;//45度


        /// <summary>
        /// 定义该附件类型的最大移动范围
        /// 单位：mm
        /// </summary>
        public const double MAX_MOVERANGE_UPPER = 0.3;

        /// <summary>
        /// 定义该附件类型的最大移动范围
        /// 单位：mm
        /// </summary>
        public const double MAX_MOVERANGE_LOWER = -0.3;

        #endregion

        #region protected valiables

        /// <summary>
        /// 附件ID，唯一
        /// </summary>
        private string id;

        /// <summary>
        /// 附件的名字
        /// </summary>
        private string _name;

        /// <summary>
        /// 牙齿编号，双牙合 附件使用目标牙编号串
        /// </summary>
        private string _targetNum;

        /// <summary>
        /// 实施印记规划的STEPID
        /// 对于刚刚添加的附件也作为添加STEPID，当STEP撤销时，该附件根据这个ID进行判断是否应该删除，如果为空，则不处理，如果不为空，需要删除这个附件
        /// </summary>
        private string _stepId;

        /// <summary>
        /// 是否允许移动
        /// </summary>
        private bool _canMoved;

        /// <summary>
        /// 附件挂载的实体，渲染的时候不做处理
        /// </summary>
        private Entity _entityReferd;

        /// <summary>
        /// 局部原点
        /// </summary>
        private Point3D _localOrigian;

        /// <summary>
        /// 局部分X轴
        /// </summary>
        private Vector3D _localAxisX;

        /// <summary>
        /// 局部Y轴
        /// </summary>
        private Vector3D _localAxisY;

        /// <summary>
        /// 局部Z轴
        /// </summary>
        private Vector3D _localAxisZ;

        /// <summary>
        /// 局部坐标系相对于世界坐标系的变换矩阵
        /// </summary>
        private Transformation _relTranformation;

        /// <summary>
        /// 是否新创建的Attachment,创建后只显示一次的默认内容
        /// </summary>
        private bool _newAttachment;

        /// <summary>
        /// Gets the type of attachment.
        /// </summary>
        /// <value>The type of the attachment.</value>
        public abstract AttachmentType Type { get; }

        /// <summary>
        /// 附件的尺寸范围
        /// </summary>
        public abstract AttachmentSizeType CurrentSizeType { get; set; }

        /// <summary>
        /// 附件的格式
        /// </summary>
        /// <value>The size mode.</value>
        public abstract List<AttachmentSizeType> SizeMode { get; }

        /// <summary>
        /// 能够挂载该类型附件的目标检测器
        /// </summary>
        /// <returns></returns>
        public abstract bool IsAttachableChecker(ToothBlockReference tbr);
        #endregion

        #region 构造

        /// <summary>
        /// 附件挂载实体、放置变换与块名；ID 唯一，新建附件允许移动，局部坐标系为块定义的世界坐标系经放置变换后的位置
        /// </summary>
        protected AttachmentBaseBlockRef(Entity entityRef, Transformation t, string blockName) : base(t, blockName) {
            id = Guid.NewGuid().ToString();
            _canMoved = true;
            _entityReferd = entityRef;
            _localOrigian = Point3D.Origin;
            _localAxisX = Vector3D.AxisX;
            _localAxisY = Vector3D.AxisY;
            _localAxisZ = Vector3D.AxisZ;
            if (t != null)
                DoRelativeTranformation(t);
        }

        #endregion

        #region public properity
        /// <summary>
        /// 是否新创建的Attachment常规查看属性不再使用该值，创建后只显示一次的默认内容
        /// </summary>
        public bool NewAttachment {
            get { return _newAttachment; }
            set { _newAttachment = value; }
        }

        /// <summary>
        /// 附件ID，唯一
        /// </summary>
        public string Id {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 附件的名字
        /// </summary>
        public string Name {
            get { return _name; }
            set {
                if (_name != value) {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 牙齿编号，双牙合 附件使用目标牙编号串
        /// </summary>
        public string TargetNum {
            get { return _targetNum; }
            set {
                if (_targetNum != value) {
                    _targetNum = value;
                    OnPropertyChanged("TargetNum");
                }
            }
        }

        /// <summary>
        /// 实施印记规划的STEPID
        /// 对于刚刚添加的附件也作为添加STEPID，当STEP撤销时，该附件根据这个ID进行判断是否应该删除，如果为空，则不处理，如果不为空，需要删除这个附件
        /// </summary>
        public string AddedStepId {
            get { return _stepId; }
            set { _stepId = value; }
        }

        /// <summary>
        /// 是否允许移动
        /// </summary>
        public bool CanMoved {
            get { return _canMoved; }
            set { _canMoved = value; }
        }

        /// <summary>
        /// 附件挂载的实体，渲染的时候不做处理
        /// </summary>
        public Entity EntityReferd {
            get { return _entityReferd; }
            set {
                if (_entityReferd != value) {
                    _entityReferd = value;
                    OnPropertyChanged("EntityReferd");
                }
            }
        }

        /// <summary>
        /// 局部原点
        /// </summary>
        public Point3D LocalOriginal {
            get { return _localOrigian; }
            set {
                if (_localOrigian != value) {
                    _localOrigian = value;
                    OnPropertyChanged("LocalOriginal");
                }
            }
        }

        /// <summary>
        /// 局部分X轴
        /// </summary>
        public Vector3D LocalAxisX {
            get { return _localAxisX; }
            set {
                // The vectors are compared by coordinates through the Point3D cast. Setting equal
                // values raises no event.
                if ((Point3D)_localAxisX != (Point3D)value) {
                    _localAxisX = value;
                    OnPropertyChanged("LocalAxisX");
                }
            }
        }

        /// <summary>
        /// 局部Y轴
        /// </summary>
        public Vector3D LocalAxisY {
            get { return _localAxisY; }
            set {
                if ((Point3D)_localAxisY != (Point3D)value) {
                    _localAxisY = value;
                    OnPropertyChanged("LocalAxisY");
                }
            }
        }

        /// <summary>
        /// 局部Z轴
        /// </summary>
        public Vector3D LocalAxisZ {
            get { return _localAxisZ; }
            set {
                if ((Point3D)_localAxisZ != (Point3D)value) {
                    _localAxisZ = value;
                    OnPropertyChanged("LocalAxisZ");
                }
            }
        }

        /// <summary>
        /// 附件所在的牙槽，上牙合还是下牙合
        /// </summary>
        public DentalUpperLowerKind DentalLocation {
            get {
                // A null or empty TargetNum throws, so the attachment must be tied to a tooth
                // before this property is read.
                if (string.IsNullOrEmpty(TargetNum)) {
                    throw new Exception("附件挂接对象为空");
                }
                // Only the number matters here: 16 and below is upper, anything above is lower.
                if (TargetNum.ToInt32() > 16)
                    return DentalUpperLowerKind.Lower;
                else
                    return DentalUpperLowerKind.Upper;
            }
        }

        /// <summary>
        /// 以世界坐标为原点和轴的变换矩阵
        /// </summary>
        public new Transformation Transformation {
            get { return base.Transformation; }
            set {
                // The current matrix is copied before inverting, so base.Transformation itself is
                // not altered.
                Transformation transSelf = new Transformation(base.Transformation.MatrixAsVectorByRow, true);
                transSelf.Invert();
                // The relative transform is new * inverse(old), the step that carries the old
                // placement to the new one. It must be computed before base.Transformation is
                // replaced.
                RelativeTranformation = value * transSelf;
                // This runs after the relative step has moved the local frame. An identity target
                // then resets the frame to the world axes and origin.
                ResetLocalFrameIfIdentity(value);
                base.Transformation = value;
            }
        }

        /// <summary>
        /// 坐标系
        /// </summary>
        public Transformation RelativeTranformation {
            get {
                // If no relative transform has been set yet, an identity is created lazily, so the
                // getter never returns null.
                if (_relTranformation == null)
                    _relTranformation = new Identity();
                return _relTranformation;
            }
            set {
                // Setting this moves the local frame by the given transform and raises
                // PositionChanged. Any assignment triggers it, even an identical one.
                _relTranformation = value;
                OnPositionChanged(value);
                OnPropertyChanged("RelativeTranformation");
            }
        }

        public new bool Visible {
            get {
                return (base.Visible);
            }
            set {
                // Setting the same value returns early, so neither VisibleChanged nor
                // PropertyChanged fires.
                if (base.Visible == value) return;
                base.Visible = value;
                OnVisibleChanged(value);
                OnPropertyChanged("Visible");
            }
        }

        /// <summary>
        /// 渲染颜色
        /// </summary>
        public Color RenderColor {
            get {
                return _renderColor;
            }
            set {
                if (_renderColor != value) {
                    _renderColor = value;
                    OnPropertyChanged("RenderColor");
                }
            }
        }

        /// <summary>
        /// 附件类型能挂载的牙齿类型
        /// </summary>
        public virtual ToothType TargetToothTypes {
            get { return _targetToothTypes; }
        }

        #endregion

        #region 额外属性

        /// <summary>
        /// 该对象是否选中
        /// </summary>
        public bool Selected {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// 切缘的自由度角度
        /// </summary>
        public virtual double FreeAngleCutGingivaSide {
            get { return _freeAngleCutGingivaSide; }
            set { _freeAngleCutGingivaSide = value; }
        }

        /// <summary>
        /// 牵引侧的自由度角
        /// </summary>
        public virtual double FreeAngleMesialDistalSide {
            get { return _freeAngleMesialDistalSide; }
            set { _freeAngleMesialDistalSide = value; }
        }

        /// <summary>
        /// 附件的移动范围
        /// </summary>
        public virtual double MoveRange {
            get { return _moveRange; }
            set { _moveRange = value; }
        }

        /// <summary>
        /// 附件定义的宽度
        /// </summary>
        public double Width {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// 附件的高度
        /// </summary>
        public double Height {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// 附件的偏移量
        /// </summary>
        public double Offet {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// 目标牙号（同 TargetNum）
        /// </summary>
        public string IDToothNum {
            get { return TargetNum; }
        }

        /// <summary>
        /// 目标牙位，对应牙的 Pos
        /// </summary>
        public string TargetPos {
            get { return TargetNum; }
        }

        /// <summary>
        /// 附件数据（步骤中保存的形式）
        /// </summary>
        public cyleLio.Core.Model.Attachment Attachment {
            get { return cyleLio.ViewModel.DentureEditorViewModel.SynchAttachmentBaseToAttachmentData(this); }
        }

        /// <summary>
        /// 显示附件的控制点（编辑栏显示时）；没有控制点的附件什么也不做
        /// </summary>
        public virtual void AttachControlPoint() {
        }

        /// <summary>
        /// 移除附件的控制点（编辑栏隐藏时）
        /// </summary>
        public virtual void RemoveControlPoint() {
        }

        /// <summary>
        /// 是否是唇侧面(用于唇侧对齐移动)
        /// </summary>
        public bool IsLabial {
            get { return _isLabial; }
            set { _isLabial = value; }
        }
        #endregion

        #region event handle organization

        private PropertyChangedEventHandler _propertyChangedEventHandler;

        private PositionChangedEventHandler _positionChangedEventHandler;

        private VisibleChangedEventHandler _visibleChangedEventHandler;

        /// <summary>
        /// 对象属性发生改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler Event = _propertyChangedEventHandler;
                PropertyChangedEventHandler Compare;
                // This lock-free loop retries until no other thread has swapped the handler list
                // in between, so concurrent subscriptions are never lost.
                do {
                    Compare = Event;
                    PropertyChangedEventHandler Value = (PropertyChangedEventHandler)Delegate.Combine(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
            remove {
                PropertyChangedEventHandler Event = _propertyChangedEventHandler;
                PropertyChangedEventHandler Compare;
                do {
                    Compare = Event;
                    // Removal uses the same compare-and-swap retry as add. Removing a handler that
                    // is not subscribed leaves the list unchanged.
                    PropertyChangedEventHandler Value = (PropertyChangedEventHandler)Delegate.Remove(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
        }

        /// <summary>
        /// 附件的Transformation属性发生改变
        /// </summary>
        public event PositionChangedEventHandler PositionChanged {
            add {
                PositionChangedEventHandler Event = _positionChangedEventHandler;
                PositionChangedEventHandler Compare;
                // This uses the same compare-and-swap retry as PropertyChanged.
                do {
                    Compare = Event;
                    PositionChangedEventHandler Value = (PositionChangedEventHandler)Delegate.Combine(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref _positionChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
            remove {
                PositionChangedEventHandler Event = _positionChangedEventHandler;
                PositionChangedEventHandler Compare;
                do {
                    Compare = Event;
                    PositionChangedEventHandler Value = (PositionChangedEventHandler)Delegate.Remove(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref _positionChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
        }
        /// <summary>
        /// 附件的显示属性发生改变
        /// </summary>
        public event VisibleChangedEventHandler VisibleChanged {
            add {
                VisibleChangedEventHandler Event = _visibleChangedEventHandler;
                VisibleChangedEventHandler Compare;
                // This uses the same compare-and-swap retry as PropertyChanged.
                do {
                    Compare = Event;
                    VisibleChangedEventHandler Value = (VisibleChangedEventHandler)Delegate.Combine(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<VisibleChangedEventHandler>(ref _visibleChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
            remove {
                VisibleChangedEventHandler Event = _visibleChangedEventHandler;
                VisibleChangedEventHandler Compare;
                do {
                    Compare = Event;
                    VisibleChangedEventHandler Value = (VisibleChangedEventHandler)Delegate.Remove(Compare, value);
                    Event = System.Threading.Interlocked.CompareExchange<VisibleChangedEventHandler>(ref _visibleChangedEventHandler, Value, Compare);
                } while (Event != Compare);
            }
        }

        /// <summary>
        /// 发生任何属性改变，触发PropertyChanged
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void OnPropertyChanged(string propertyName) {
            if (_propertyChangedEventHandler != null)
                _propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 附件的相对于世界坐标系的变换矩阵发生改变时，触发PositionChanged
        /// </summary>
        protected void OnPositionChanged(Transformation relativeTransformation) {
            // Tooth numbers of 16 or less count as the upper arch in the event arguments. This
            // matches DentalLocation, which treats numbers above 16 as lower.
            int toothNum = _targetNum.ToInt32();
            // The local frame is moved before handlers run, so subscribers see the updated origin
            // and axes.
            DoRelativeTranformation(relativeTransformation);
            // The handler is copied to a local first, so an unsubscription between the null check
            // and the call cannot cause a null invocation.
            PositionChangedEventHandler handler = _positionChangedEventHandler;
            if (handler != null)
                handler(this, new PositionChangedEventArgs(relativeTransformation, toothNum <= 16));
        }

        /// <summary>
        /// 附件的显示属性发生改变时候，触发VisibleChanged
        /// </summary>
        protected void OnVisibleChanged(bool visibleState) {
            if (_visibleChangedEventHandler != null) {
                _visibleChangedEventHandler(this, new VisibleChangedEventArgs(visibleState));
            }
        }
        #endregion

        #region 功能代码

        private void ResetLocalFrameIfIdentity(Transformation transformation) {
            // The reset applies only for an exact identity. Any other matrix leaves the frame as
            // it was moved by the relative step.
            if (transformation.Compare(new Identity())) {
                _localAxisX = Vector3D.AxisX;
                _localAxisY = Vector3D.AxisY;
                _localAxisZ = Vector3D.AxisZ;
                _localOrigian = Point3D.Origin;
            }
        }

        /// <summary>
        /// Name and TargetNum are copied as references. The frame is deep-cloned, so later in-place
        /// transforms of the new attachment do not move the old one.
        /// </summary>
        public virtual void SyncCommonData(AttachmentBaseBlockRef attachNew, AttachmentBaseBlockRef attachOld) {
            attachNew.Name = attachOld.Name;
            attachNew.TargetNum = attachOld.TargetNum;
            attachNew.LocalOriginal = attachOld.LocalOriginal.DeepClone();
            attachNew.LocalAxisX = attachOld.LocalAxisX.DeepClone();
            attachNew.LocalAxisY = attachOld.LocalAxisY.DeepClone();
            attachNew.LocalAxisZ = attachOld.LocalAxisZ.DeepClone();
        }

        /// <summary>
        /// 对附件进行变换，并更新相对变换矩阵
        /// </summary>
        /// <param name="transform"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TransformBy(Transformation transform) {
            // The geometry is transformed first. The same incremental transform then moves the
            // local frame and notifies listeners.
            base.TransformBy(transform);
            // This treats the argument as the step from the current placement, not as an absolute
            // placement.
            this.RelativeTranformation = transform;
        }

        public void ShowAxis(devDept.Eyeshot.ViewportLayout viewportLayout) {
        }

        public void DismissAxis(devDept.Eyeshot.ViewportLayout viewportLayout) {
        }

        /// <summary>
        /// 将局部坐标系的原点和三个轴随变换矩阵一起变换
        /// </summary>
        /// <param name="transformation"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoRelativeTranformation(Transformation transformation) {
            // The origin and the three axes are moved in place by the same transform, so they stay
            // consistent with one another.
            LocalOriginal.TransformBy(transformation);
            LocalAxisX.TransformBy(transformation);
            LocalAxisY.TransformBy(transformation);
            LocalAxisZ.TransformBy(transformation);
        }

        /// <summary>
        /// 根据牙齿网格，牙齿坐标系得到牙齿的长度
        /// </summary>
        /// <param name="teethMesh"></param>
        /// <param name="teethAxis"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static double GetTeethLength(Mesh teethMesh, Axis teethAxis) {
            //找到牙冠表面的最高点和牙颈环的最低点
            try {
                int idxMax = -1; int idxMin = -1;
                double LocalMaxZ = double.MinValue;
                double LocalMinZ = double.MaxValue; // 网格单元局部坐标系的Z轴最小值
                // Shifting the reference point 100 units back along AxisZ moves every projected
                // value by the same amount, so the difference computed below does not change.
                Point3D ptCsOriginOnWorld = teethAxis.Origin - 100 * teethAxis.AxisZ;
                // The vertices must be non-empty. With no vertices both indices stay -1 and the
                // final indexing throws.
                for (int i = 0; i < teethMesh.Vertices.Length; i++) {
                    double LocalZ = Vector3D.Dot(new Vector3D(ptCsOriginOnWorld, teethMesh.Vertices[i]), teethAxis.AxisZ);
                    // Despite the names, idxMin ends up on the vertex with the largest Z
                    // projection and idxMax on the one with the smallest.
                    if (LocalZ > LocalMaxZ) {
                        LocalMaxZ = LocalZ;
                        idxMin = i;
                    }
                    if (LocalZ < LocalMinZ) {
                        LocalMinZ = LocalZ;
                        idxMax = i;
                    }
                }
                // The vector runs from the lowest vertex to the highest along AxisZ, so the result
                // is maxZ minus minZ and is never negative. For example, projections of 3.0 and
                // 12.5 give 9.5.
                return Vector3D.Dot(new Vector3D(teethMesh.Vertices[idxMax], teethMesh.Vertices[idxMin]), teethAxis.AxisZ);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 根据牙齿网格，牙齿坐标系得到牙齿的宽度
        /// </summary>
        /// <param name="teethMesh"></param>
        /// <param name="teethAxis"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static double GetTeethWidth(Mesh teethMesh, Axis teethAxis) {
            try {
                int idxMax = -1; int idxMin = -1;
                double LocalMaxY = double.MinValue;
                double LocalMinY = double.MaxValue; // 网格单元局部坐标系的Y轴最小值
                // This is the same scheme as GetTeethLength, measured along AxisY. The 100-unit
                // shift cancels out in the difference.
                Point3D ptCsOriginOnWorld = teethAxis.Origin - 100 * teethAxis.AxisY;
                for (int i = 0; i < teethMesh.Vertices.Length; i++) {
                    double LocalY = Vector3D.Dot(new Vector3D(ptCsOriginOnWorld, teethMesh.Vertices[i]), teethAxis.AxisY);
                    if (LocalY > LocalMaxY) {
                        LocalMaxY = LocalY;
                        idxMin = i;
                    }
                    if (LocalY < LocalMinY) {
                        LocalMinY = LocalY;
                        idxMax = i;
                    }
                }
                // The result is maxY minus minY along AxisY, so it is never negative. An empty
                // mesh throws here, because the indices are still -1.
                return Vector3D.Dot(new Vector3D(teethMesh.Vertices[idxMax], teethMesh.Vertices[idxMin]), teethAxis.AxisY);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 将点投影到面上
        /// </summary>
        /// <param name="point"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Point3D ProjectToPlane(Point3D point, Plane plane) {
            try {
                Point3D intersectionP;
                // The projection casts a line through the point along the plane normal and
                // intersects it with the plane. For example, (1,2,5) onto the plane z=0 gives
                // (1,2,0).
                var b = Utility.LinePlaneIntersection(point, point + plane.AxisZ, plane.Equation, out intersectionP);
                // When the library reports no intersection, the method returns null instead of a
                // point.
                if (b) {
                    return intersectionP;
                } else {
                    return null;
                }
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 投影向量
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Vector3D ProjectToPlane(Vector3D vec, Point3D start, Plane plane, bool isNormalize = true) {
            try {
                Point3D end = start + vec;

                // Both ends are projected separately, so the vector's direction within the plane
                // is kept and its normal component is dropped.
                Point3D startMoved = ProjectToPlane(start, plane);
                Point3D endMoved = ProjectToPlane(end, plane);
                Vector3D v = new Vector3D(startMoved, endMoved);
                // With isNormalize set, only the direction survives. Pass false to keep the
                // projected length.
                if (isNormalize) {
                    v.Normalize();
                }
                return v;
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 检查指定点是否在某个三角面片内,包括边界
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static bool IsPointInsideTriangle(Triangle tri, Point3D pt) {
            try {
                // This is a barycentric test. v0 runs to vertex 2 and v1 to vertex 1, both
                // measured from vertex 0.
                Vector3D v0 = new Vector3D(tri.Vertices[0], tri.Vertices[2]);
                Vector3D v1 = new Vector3D(tri.Vertices[0], tri.Vertices[1]);
                Vector3D v2 = new Vector3D(tri.Vertices[0], pt);

                double a = Vector3D.Dot(v0, v0);
                double b = Vector3D.Dot(v0, v1);
                double dot00 = Vector3D.Dot(v1, v1);
                double dot01 = Vector3D.Dot(v1, v2);
                double dot02 = Vector3D.Dot(v0, v2);
                // A degenerate triangle with collinear vertices makes the denominator zero. u and
                // v then become infinite or NaN, and the comparisons below fail for NaN.
                double invDenom = 1.0 / (a * dot00 - b * b);
                double u = (dot00 * dot02 - b * dot01) * invDenom;
                double v = (a * dot01 - b * dot02) * invDenom;
                // The test is inclusive, so points on an edge or a vertex count as inside. u
                // weights vertex 2 and v weights vertex 1.
                return (u >= 0.0f) && (v >= 0.0f) && (u + v <= 1.0f);
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion

        #region 运行时状态
        /// <summary>
        /// 颜色
        /// </summary>
        private Color _renderColor;

        /// <summary>
        /// 挂载类型
        /// </summary>
        private readonly ToothType _targetToothTypes;

        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool _selected;

        /// <summary>
        /// 自由度角（切缘）
        /// </summary>
        private double _freeAngleCutGingivaSide;

        /// <summary>
        /// 自由度角（侧面）
        /// </summary>
        private double _freeAngleMesialDistalSide;

        /// <summary>
        /// 移动范围
        /// </summary>
        private double _moveRange;

        /// <summary>
        /// 附件的宽度
        /// </summary>
        private double _width;

        /// <summary>
        /// 附件的高度
        /// </summary>
        private double _height;

        /// <summary>
        /// 附件的偏移量
        /// </summary>
        private double _offset;

        /// <summary>
        /// 是否是唇侧（颊侧）的
        /// </summary>
        private bool _isLabial;

        /// <summary>
        /// 工作坐标系的线框显示
        /// </summary>
        private Axis _coordinateLine;

        #endregion
    }
}
