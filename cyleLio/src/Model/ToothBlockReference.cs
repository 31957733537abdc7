using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model.Attachments;
using cyleLio.ViewModel;
using cymeTo.Core.Extensions;
using cymeTo.DynamicGingival.GenerateGingiva;
using cymeTo.MethodAlgorithm;
using cyleLio.Core.Model;
using ToothAxis = cyleLio.Core.Model.NumberBlockReference.TeethAxis;

namespace cyleLio.Model
{
    /// <summary>
    /// 牙代基类
    /// </summary>
    [Serializable]
    public partial class ToothBlockReference : ToothBaseBlockReference
    {
        #region 属性
        /// <summary>
        /// 显示视图
        /// </summary>
        public ViewportLayout Viewportlayout { get; set; }

        /// <summary>
        /// 牙面数据
        /// </summary>
        private Mesh _rootTooth;

        /// <summary>
        /// 拔除状态
        /// </summary>
        bool _isExelcymosis;

        /// <summary>
        /// 是否拔除
        /// </summary>
        public bool IsExelcymosis
        {
            get {  return _isExelcymosis; }
            set { _isExelcymosis = value; }
        }

        /// <summary>
        /// 牙坐标
        /// </summary>
        private TeethAxis _toothAxix;

        /// <summary>
        /// 牙 XYZ 轴
        /// </summary>
        public TeethAxis ToothAxix { get { return _toothAxix; } set { _toothAxix = value; } }

        /// <summary>
        /// 牙面数据
        /// </summary>
        public Mesh RootTooth
        {
            get { return _rootTooth; }
            set
            {
                if (_rootTooth != value)
                {
                    _rootTooth = value;
                    OnPropertyChanged("RootTooth");
                }
            }
        }

        /// <summary>
        /// 根挠角
        /// </summary>
        private double _traverseAngle;

        /// <summary>
        /// 凹陷位置数据
        /// </summary>
        private Mesh _vacuolesMesh;

        /// <summary>
        /// 牙脚原始数据
        /// </summary>
        private Mesh _absMesh;

        /// <summary>
        /// 牙号编码对象
        /// </summary>
        private Text _numTooth;

        /// <summary>
        /// 牙号位置
        /// </summary>
        private DentalUpperLowerKind _location;

        /// <summary>
        /// 牙号侧位
        /// </summary>
        private DentalLeftRightKind _side;

        /// <summary>
        /// 是否被锁
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// 是否不允许移动
        /// </summary>
        private bool _isUnmovable;

        /// <summary>
        /// 是否修改
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// 图形变化记录
        /// </summary>
        private Transformation updateTransformBuffer;

        /// <summary>
        /// 最近一次设置的完整变换副本
        /// </summary>
        private Transformation _lastTransformation;

        /// <summary>
        /// 变换前的牙局部坐标系
        /// </summary>
        private LocalAxis _localAxis;

        /// <summary>
        /// 变化属性
        /// </summary>
        public Transformation TransformationEnhance
        {
            get { return this.Transformation; }
            set
            {
                // A locked or unmovable tooth ignores the assignment completely: no relative step,
                // no attachment update and no change notification.
                if (IsLocked || IsUnmovable)
                    return;

                if (this.Transformation == value)
                    return;

                // Keep a copy of the full target before the current matrix is inverted in place
                // below. The LastRelativeTransformation setter sees this copy and rebuilds the
                // tooth from its axis instead of applying the relative step.
                _lastTransformation = value.Clone() as Transformation;

                // Invert works in place, so the stored transformation is the inverse until the
                // next line but one replaces it. The product is new * inverse(old), the step that
                // takes the old pose to the new one.
                this.Transformation.Invert();
                // This must run after _lastTransformation is set and before Transformation is
                // replaced. The setter reads both the pending copy and the current axes.
                LastRelativeTransformation = value * this.Transformation;
                this.Transformation = value;

                // Setting the identity marks the tooth as unmodified again. Any other non-null
                // value marks it as modified.
                if (value != null && value.IsIdentity())
                    IsModified = false;
                else if (value != null)
                    IsModified = true;
                else
                    IsModified = false;

                OnPropertyChanged("TransformationEnhance");
            }
        }

        /// <summary>
        /// 变化属性  兼容4.8之后的命令
        /// </summary>
        public Transformation SuperTransformation
        {
            // Replaces the transformation directly, without the lock check, relative step or
            // attachment update done by TransformationEnhance.
            get { return this.Transformation; }
            set
            {
                if (this.Transformation != value)
                {
                    this.Transformation = value;
                    OnPropertyChanged("SuperTransformation");
                }
            }
        }

        private Transformation _lastRelativeTransformation;

        /// <summary>
        /// 最近一次相对变换
        /// </summary>
        public Transformation LastRelativeTransformation
        {
            get { return _lastRelativeTransformation; }
            set
            {
                _lastRelativeTransformation = value;

                // Take a snapshot of the axes before UpdateAttachments copies the new feature
                // points and axes from the entity. Attachments are carried from this old frame
                // into the new one.
                _localAxis = new LocalAxis(Position.DeepClone(), BuccalVectorAxisX.DeepClone(), DistalVectorAxisY.DeepClone(), ExtrusionVectorAxisZ.DeepClone());

                // When a full transformation is pending, the mesh, the surface copy and AbsMesh
                // are rebuilt from the tooth axis. Otherwise the relative step is applied to each
                // of them. The pending copy is used only once.
                if (_lastTransformation != null)
                {
                    AlignToToothAxis(_lastTransformation);
                    _lastTransformation = null;
                }
                else
                {
                    EntityRefed.TransformBy(value);

                    if (BeautifySurfaceToothCopy != null)
                        BeautifySurfaceToothCopy.TransformBy(value);

                    if (AbsMesh != null)
                        AbsMesh.TransformBy(value);
                }

                // This runs after the meshes have moved, because it re-reads Position and the axes
                // from EntityRefed.
                UpdateAttachments(value);

                // The second argument is true only for upper-jaw teeth.
                OnPositionChanged(value, Location == DentalUpperLowerKind.Upper);

                OnPropertyChanged("LastRelativeTransformation");
            }
        }

        /// <summary>
        /// 获取指定点所在三角面片的法向量
        /// </summary>
        /// <param name="specifiedPoint"></param>
        /// <param name="closedPoint"></param>
        /// <returns></returns>
        public Vector3D GetNormal(Point3D specifiedPoint, out Point3D closedPoint)
        {
            // Needs a mesh with at least one vertex. With none, index stays −1 and the vertex
            // lookup below fails.
            var mesh = new ComputableMesh((Mesh)EntityRefed);

            // 取最近的顶点
            int index = -1;
            double min = double.MaxValue;
            for (int i = 0; i < mesh.Vertices.Length; ++i)
            {
                if (mesh.Vertices[i].DistanceTo(specifiedPoint) < min)
                {
                    index = i;
                    min = mesh.Vertices[i].DistanceTo(specifiedPoint);
                }
            }

            closedPoint = mesh.Vertices[index];

            // 取包含该点的三角面片
            Triangle closedTriangle = null;
            // Only triangles that share the nearest vertex are tested. If the point falls in none
            // of them, the method returns null, although closedPoint is still set.
            for (int i = 0; i < mesh.p2Tri[index].Count; ++i)
            {
                var indexTriangle = mesh.p2Tri[index][i];
                var triangle = new Triangle(mesh.Vertices[indexTriangle.V1], mesh.Vertices[indexTriangle.V2], mesh.Vertices[indexTriangle.V3]);
                if (IsPointInTriangle(triangle, specifiedPoint))
                {
                    closedTriangle = triangle;
                    break;
                }
            }

            if (closedTriangle == null)
                return null;

            // The normal follows the winding V1→V2→V3 of the matched triangle. Normalising the
            // edges first changes only the length, which is normalised again below.
            var v1 = new Vector3D(closedTriangle.Vertices[0], closedTriangle.Vertices[1]);
            var v2 = new Vector3D(closedTriangle.Vertices[0], closedTriangle.Vertices[2]);
            v1.Normalize();
            v2.Normalize();

            // 叉积
            var normal = Vector3D.Cross(v1, v2);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// 牙编码名称
        /// </summary>
        public Text NumTooth { get { return _numTooth; } set { if (value != _numTooth) { _numTooth = value;  OnPropertyChanged("NumTooth"); } } }

        /// <summary>
        /// 牙位置
        /// </summary>
        public DentalUpperLowerKind Location { get { return _location; } set { if (_location != value) { _location = value;  OnPropertyChanged("Location"); } } }

        /// <summary>
        /// 牙位侧面
        /// </summary>
        public DentalLeftRightKind Side { get { return _side; } set { if (_side != value) { _side = value;  OnPropertyChanged("Side"); } } }

        /// <summary>
        /// 牙是否被锁定不允许任何移动
        /// </summary>
        public bool IsLocked { get { return _isLocked; } set { if (_isLocked != value) { _isLocked = value;  OnPropertyChanged("IsLocked"); } } }

        /// <summary>
        /// 托槽数据
        /// </summary>
        private Mesh _bracket;

        /// <summary>
        /// 是否不允许移动
        /// </summary>
        public bool IsUnmovable { get { return _isUnmovable; } set { if (_isUnmovable != value) { _isUnmovable = value; if (value) { updateTransformBuffer = this.Transformation; this.Transformation = new Identity(); } else this.Transformation = updateTransformBuffer; OnPropertyChanged("IsUnmovable"); } } }

        /// <summary>
        /// 是否修改
        /// </summary>
        public bool IsModified { get { return _isModified; } set { if (_isModified != value) { _isModified = value;  OnPropertyChanged("IsModified"); } } }

        /// <summary>
        /// 牙ID（牙数据的 Id）
        /// </summary>
        public string ID { get { return EntityRefed?.Id; } }

        /// <summary>
        /// 牙ID（同 ID）
        /// </summary>
        public string ToothId { get { return ID; } }

        /// <summary>
        /// 牙号（整数）
        /// </summary>
        public int tbrNumber { get { return Num.ToInt32(); } }

        /// <summary>
        /// 牙位（牙号，附件以 TargetPos 对应）
        /// </summary>
        public string Pos { get { return Num; } }

        /// <summary>
        /// 牙位置（同 Location）
        /// </summary>
        public DentalUpperLowerKind ToothBlockLocationKind { get { return Location; } }

        /// <summary>
        /// 是否上颌牙
        /// </summary>
        public bool IsUp { get { return Location == DentalUpperLowerKind.Upper; } }

        /// <summary>
        /// 是否牙列之外（已拔除）
        /// </summary>
        public bool IsExternal { get { return IsExelcymosis; } }

        /// <summary>
        /// 牙类型
        /// </summary>
        public ToothType Type
        {
            get
            {
                // Index 1–8 and 17–24 count down (8 − offset); 9–16 and 25–32 count up (offset +
                // 1). For example, Num 11 gives offset 2 in an even block, so the result is 3; Num
                // 1 gives 8.
                int index = Num.ToInt32(); int toothPosition = ((index - 1) / 8 + 1) % 2 == 0 ? (index - 1) % 8 + 1 : 8 - (index - 1) % 8;
                // Subtraction binds tighter than the shift, so this is 1 << (toothPosition − 1). Num 11
                // yields flag 4 and Num 1 yields flag 128.
                return (ToothType)(1 << toothPosition - 1);
            }
        }

        /// <summary>
        /// 托槽模型
        /// </summary>
        public Mesh Bracket
        {
            get
            {
                return _bracket;
            }
            set
            {
                _bracket = value;
            }
        }

        /// <summary>
        /// 附件集合
        /// </summary>
        List<AttachmentBaseBlockRef> _attachmentSet;
        /// <summary>
        /// 附件集合
        /// </summary>
        public List<AttachmentBaseBlockRef> AttachmentSet
        {
            get
            {
                // Created on first read, so callers never get null unless null is assigned
                // explicitly.
                if (_attachmentSet == null)
                {
                    _attachmentSet = new List<AttachmentBaseBlockRef>();
                }
                return _attachmentSet;
            }
            set
            {
                if (_attachmentSet != value)
                {
                    _attachmentSet = value;
                    OnPropertyChanged("AttachmentSet");
                }
            }
        }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool VisibleEnhance
        {
            get
            {
                return this.Visible;
            }
            set
            {
                if (this.Visible == value)
                    return;

                // The assignment happens first, so listeners receive the new value. Setting the
                // same value raises nothing.
                OnVisibleChanged(this.Visible = value);

                OnPropertyChanged("VisibleEnhance");
            }
        }

        /// <summary>
        /// 是难度的数据
        /// </summary>
        private bool _isDifficulty;

        /// <summary>
        /// 前端用
        /// </summary>
        public bool IsDifficulty { get { return _isDifficulty; } set { if (_isDifficulty != value) { _isDifficulty = value; OnPropertyChanged("IsDifficulty"); } } }

        /// <summary>
        /// 深难度的数据
        /// </summary>
        private bool _deeperDifficult;

        /// <summary>
        /// 深难度
        /// </summary>
        public bool DeeperDifficult { get { return _deeperDifficult; } set { if (_deeperDifficult != value) { _deeperDifficult = value; OnPropertyChanged("DeeperDifficult"); } } }

        /// <summary>
        /// 近远中垂直向量
        /// </summary>
        public double MesialDelta { get { return _mesialDelta; } set { _mesialDelta = value;
                OnPropertyChanged("MesialDelta");
            }
        }
        double _mesialDelta;

        /// <summary>
        /// 垂直偏差向量
        /// </summary>
        public double ExtrusionDelta { get { return _extrusionDelta; } set { _extrusionDelta = value;
                OnPropertyChanged("ExtrusionDelta");
            }
        }
        double _extrusionDelta;

        /// <summary>
        /// 牙冠倾斜角
        /// </summary>
        public double CrownTipAngle { get { return _crownTipAngle; } set { _crownTipAngle = value;  OnPropertyChanged("CrownTipAngle"); } }
        double _crownTipAngle;

        /// <summary>
        /// 牙根扭转角
        /// </summary>
        public double RootTorqueAngle { get { return _rootTorqueAngle; } set { _rootTorqueAngle = value;  OnPropertyChanged("RootTorqueAngle"); } }
        double _rootTorqueAngle;

        /// <summary>
        /// 根牙轴
        /// </summary>
        public double TraverseAngle { get { return _traverseAngle; } set { _traverseAngle = value;  OnPropertyChanged("TraverseAngle"); } }

        /// <summary>
        /// 根尖图形
        /// </summary>
        public Mesh VacuolesMesh
        {
            get
            {
                return _vacuolesMesh;
            }

            set
            {
                _vacuolesMesh = value;
            }
        }

        /// <summary>
        /// 原始模型数据
        /// </summary>
        public Mesh AbsMesh
        {
            get
            {
                return _absMesh;
            }

            set
            {
                _absMesh = value;
            }
        }

        #endregion

        #region ToothBlockReference.ToothConstructor

        /// <summary>
        /// 初始牙 
        /// </summary>
        public ToothBlockReference() { }

        /// <summary>
        /// 牙块引用：块名与显示视图
        /// </summary>
        public ToothBlockReference(Transformation transformation, string blockName, ViewportLayout viewportLayout) : base(transformation, blockName)
        {
            Viewportlayout = viewportLayout;

            // The surfaces and the number label drawn in the block, which the material and number
            // refreshes change; the block must be in the viewport's Blocks already.
            SurTooth = GetTeethSurfaceByType1;
            BeautifySurfaceTooth = GetTeethSurfaceByType2();
            NumTooth = GetTeethConfigForText;
        }

        #endregion

        #region ToothBlockReference.Method 牙基类方法

        /// <summary>
        /// 平移Pan
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        public override void Translate(double dx, double dy, double dz)
        {
            // The block, the referenced entity and RootTooth are moved by the same offset so that
            // they stay together. AbsMesh and attachments are not moved here.
            base.Translate(dx, dy, dz);

            //轴调整
            EntityRefed.Translate(dx, dy, dz);

            if (RootTooth != null)
            {
                RootTooth.Translate(dx, dy, dz);
            }
        }

        /// <summary>
        /// 平移Pan
        /// </summary>
        /// <param name="vector3d"></param>
        public void Translate(Vector3D vector3d)
        {
            Translate(vector3d.X, vector3d.Y, vector3d.Z);
        }

        /// <summary>
        /// 自由变换
        /// </summary>
        /// <param name="trans"></param>
        public override void TransformBy(Transformation trans)
        {
            // Only the lock is checked here. IsUnmovable blocks TransformationEnhance but not this
            // path.
            if (IsLocked)
                return;

            base.TransformBy(trans);

            // The base call has already moved the block. This assignment moves the entity,
            // surfaces and attachments by the same step.
            LastRelativeTransformation = trans;
        }

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angleInRadians"></param>
        /// <param name="axis"></param>
        /// <param name="center"></param>
        public override void Rotate(double angleInRadians, Vector3D axis, Point3D center)
        {
            // As with Translate, the block, the entity and RootTooth rotate about the same centre.
            base.Rotate(angleInRadians, axis, center);

            this.EntityRefed.Rotate(angleInRadians, axis, center);

            if (RootTooth != null)
            {
                this.RootTooth.Rotate(angleInRadians, axis, center);
            }
        }

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angleInRadians"></param>
        /// <param name="axisStart"></param>
        /// <param name="axisEnd"></param>
        public void Rotate(double angleInRadians, Point3D axisStart, Point3D axisEnd)
        {
            // Rotates about the line from axisStart towards axisEnd. Equal points give a zero
            // axis.
            Rotate(angleInRadians, axisEnd - axisStart, axisStart);
        }

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angleInRadians"></param>
        /// <param name="axis"></param>
        public void Rotate(double angleInRadians, Vector3D axis)
        {
            // Rotates about an axis through the world origin, not through the tooth.
            Rotate(angleInRadians, axis, Point3D.Origin);
        }

        /// <summary>
        /// 按比换大
        /// </summary>
        /// <param name="fixedPoint"></param>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        public override void Scale(Point3D fixedPoint, double sx, double sy, double sz)
        {
            base.Scale(fixedPoint, sx, sy, sz);
        }

        /// <summary>
        /// 根据坐标比大
        /// </summary>
        /// <param name="sv"></param>
        public void Scale(Vector3D sv)
        {
            // Each component of the vector is a scale factor about the world origin.
            Scale(Point3D.Origin, sv.X, sv.Y, sv.Z);
        }

        /// <summary>
        /// 按比换大
        /// </summary>
        /// <param name="fixedPoint"></param>
        /// <param name="factor"></param>
        public void Scale(Point3D fixedPoint, double factor)
        {
            Scale(fixedPoint, factor, factor, factor);
        }

        /// <summary>
        /// 按比换大
        /// </summary>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        public void Scale(double sx, double sy, double sz)
        {
            Scale(Point3D.Origin, sx, sy, sz);
        }

        /// <summary>
        /// 按比缩放
        /// </summary>
        /// <param name="factor"></param>
        public void ScaleWithCenterPoint(double factor)
        {
            // Scales about the bounding-box centre of the entity, not about the world origin.
            var center = (this.EntityRefed.BoxMax + this.EntityRefed.BoxMin) / 2;
            Scale(center, factor);
        }

        /// <summary>
        /// 图像号缩放
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type">0:颊向 1:远中 2:高</param>
        /// <param name="model">选择单双面调整</param>
        public void UpdateEntityRefedScale(double value, int type, ExtendMode model = ExtendMode.BothSide)
        {
            Mesh mesh;
            try
            {
                var cuV = DistalVectorAxisY.DeepClone();

                mesh = EntityRefed;

                switch (type)
                {
                    // Any type other than 0–2 keeps the distal axis set above.
                    case 0:
                        cuV = BuccalVectorAxisX.DeepClone();
                        break;
                    case 1:
                        cuV = DistalVectorAxisY.DeepClone();
                        break;
                    case 2:
                        cuV = ExtrusionVectorAxisZ.DeepClone();
                        break;
                }

                // The first surface of the list takes precedence over the single SurfaceTooth.
                // Without either, the tooth frame and the gingiva edge centre are used.
                if (EntityRefed.ToothSurList != null)
                    RepairTeen(ref mesh, EntityRefed.SurfaceToothList[0], cuV, value, model);
                else if (EntityRefed.SurfaceTooth != null)
                    RepairTeen(ref mesh, EntityRefed.SurfaceTooth, cuV, value, model);
                else
                    R_PT(ref mesh, new LocalAxis(Position, BuccalVectorAxisX, DistalVectorAxisY, ExtrusionVectorAxisZ), GingivaEdgeCenterPoint, cuV, value, model);

                // Only vertex positions are written back. Triangles and other mesh data stay as
                // they were.
                EntityRefed.Vertices = mesh.Vertices;
            }
            catch (Exception ex)
            {
                // The debugger break happens before the exception is thrown again, and only when a
                // debugger is attached.
                if (Debugger.IsAttached)
                    if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// 依据牙平面的Surface建立牙轴并沿轴放大缩小
        /// </summary>
        /// <param name="mesh">输入输出的Mesh</param>
        /// <param name="surface">牙平面的Surface</param>
        /// <param name="outerAxis">外部输入的牙轴</param>
        /// <param name="value">重构的量</param>
        /// <returns>修复后的Surface</returns>
        private static Surface R_PT(ref Mesh mesh, object surface, object outerAxis, double value)
        {
            var controlPoints = ((Surface)surface).ControlPoints;
            var i = controlPoints.GetLowerBound(0);
            var rangeLower = controlPoints.GetLowerBound(1);
            var rangeUpper = controlPoints.GetUpperBound(1);

            // 轴的依据点
            var pLower = controlPoints[i, rangeLower];
            var basePoint = new Point3D(pLower.X, pLower.Y, pLower.Z);
            var pUpper = controlPoints[i, rangeUpper];

            // 求牙轴坐标
            var zAxis = new Vector3D(new Point3D(pUpper.X, pUpper.Y, pUpper.Z), basePoint);
            zAxis.Normalize();
            var xAxis = Vector3D.Cross((Vector3D)outerAxis, zAxis);
            var yAxis = Vector3D.Cross(zAxis, xAxis);

            #region 获取Mesh的质心

            Point3D S = new Point3D();
            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                S += mesh.Vertices[k];
            }
            S /= mesh.Vertices.Length;

            #endregion

            var axis = new LocalAxis(S, xAxis, yAxis, zAxis);

            return R_PT_Axis(ref mesh, axis, basePoint, outerAxis, value);
        }

        /// <summary>
        /// 沿外部轴方向放大缩小Mesh并修复牙面
        /// </summary>
        /// <param name="mesh">输入输出的Mesh</param>
        /// <param name="axis">牙局部坐标系</param>
        /// <param name="basePoint">依据点</param>
        /// <param name="outerAxis">外部输入的牙轴</param>
        /// <param name="value">重构的量</param>
        /// <returns>修复后的Surface</returns>
        private static Surface R_PT_Axis(ref Mesh mesh, object axis, object basePoint, object outerAxis, double value)
        {
            var mp = new ComputableMesh(mesh);
            if (mp.Bound == null || mp.Bound.Length == 0)
                return null;

            // 取依据点最近的顶点
            var index = -1;
            var min = double.MaxValue;
            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                var dist = ((Point3D)basePoint).DistanceTo(mesh.Vertices[k]);
                if (min > dist)
                {
                    min = dist;
                    index = k;
                }
            }

            if (index == -1)
                return null;

            var localAxis = (LocalAxis)axis;
            var X2 = Vector3D.Cross((Vector3D)outerAxis, localAxis.zAxis);
            var Z2 = Vector3D.Cross(X2, (Vector3D)outerAxis);
            var rayDir = new LocalAxis(localAxis.O, X2, (Vector3D)outerAxis, Z2);//轴向射线方向 

            var w = new Plane(rayDir.O, rayDir.xAxis, rayDir.yAxis);
            var wmax = new Plane(rayDir.O, rayDir.yAxis);

            // 边界上最接近Y轴方向的点到基准面的距离
            var xmin = 0d;
            double ymin = double.MaxValue;
            for (int i1 = 0; i1 < mp.Bound.Length; i1++)
            {
                var wpoint = w.PointAt(w.Project(mp.Vertices[mp.Bound[i1]]));
                var zw = new Vector3D(w.Origin, wpoint);
                zw.Normalize();
                var angl = Vector3D.AngleBetween(zw, w.AxisY);
                if (ymin > angl)
                {
                    ymin = angl;
                    xmin = Math.Abs(wpoint.DistanceTo(wmax));
                }
            }

            // xmin is the divisor above, so a zero reference distance ends the method before any
            // vertex moves.
            if (xmin == 0)
                return null;

            // If value would pull the reference point to or past the plane, the crown would
            // collapse or flip, so nothing is changed.
            if (xmin + value <= 0)
                return null;

            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                // The shift grows linearly with distance from the plane through O normal to the
                // axis. The boundary point nearest the axis direction moves by exactly value. For
                // example, with xmin = 4 and value = 1, a vertex 2 away moves by 0.5.
                var deepValue = mesh.Vertices[k].DistanceTo(wmax) * value / xmin;
                mesh.Vertices[k] = mesh.Vertices[k] + rayDir.yAxis * deepValue;
            }

            var toothAxis = default(ToothAxis);
            toothAxis.OriginalPoint = localAxis.O;
            toothAxis.AxisX = localAxis.xAxis;
            toothAxis.AxisY = localAxis.yAxis;
            toothAxis.AxisZ = localAxis.zAxis;

            // The repair starts from the vertex nearest the base point, and this vertex index was
            // found before the vertices moved.
            return RepairTooth.Repair(mesh, toothAxis, mesh.Vertices[index], 0.5);
        }

        /// <summary>
        /// 依据牙平面的Surface建立牙轴并按单双面放大缩小
        /// </summary>
        /// <param name="mesh">输入输出的Mesh</param>
        /// <param name="surface">牙平面的Surface</param>
        /// <param name="outerAxis">外部输入的牙轴</param>
        /// <param name="value">重构的量</param>
        /// <param name="model">单双面调整</param>
        private static void RepairTeen(ref Mesh mesh, object surface, object outerAxis, double value, ExtendMode model)
        {
            var controlPoints = ((Surface)surface).ControlPoints;
            var i = controlPoints.GetLowerBound(0);
            var rangeLower = controlPoints.GetLowerBound(1);
            var rangeUpper = controlPoints.GetUpperBound(1);

            // 轴的依据点
            var pLower = controlPoints[i, rangeLower];
            var basePoint = new Point3D(pLower.X, pLower.Y, pLower.Z);
            var pUpper = controlPoints[i, rangeUpper];

            // 求牙轴坐标
            var zAxis = new Vector3D(new Point3D(pUpper.X, pUpper.Y, pUpper.Z), basePoint);
            zAxis.Normalize();
            // Both x and y depend on the chosen stretch axis. If that axis is parallel to the
            // control-point line, the cross product is zero and the frame degenerates.
            var xAxis = Vector3D.Cross((Vector3D)outerAxis, zAxis);
            var yAxis = Vector3D.Cross(zAxis, xAxis);

            #region 获取Mesh的质心

            Point3D S = new Point3D();
            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                S += mesh.Vertices[k];
            }
            // The frame origin is the vertex mean. The stretch plane passes through this mean, not
            // through the base point.
            S /= mesh.Vertices.Length;

            #endregion

            var axis = new LocalAxis(S, xAxis, yAxis, zAxis);

            R_PT(ref mesh, axis, basePoint, outerAxis, value, model);
        }

        /// <summary>
        /// 沿外部轴方向按单双面放大缩小Mesh
        /// </summary>
        /// <param name="mesh">输入输出的Mesh</param>
        /// <param name="axis">牙局部坐标系</param>
        /// <param name="basePoint">依据点</param>
        /// <param name="outerAxis">外部输入的牙轴</param>
        /// <param name="value">重构的量</param>
        /// <param name="model">单双面调整</param>
        private static void R_PT(ref Mesh mesh, object axis, object basePoint, object outerAxis, double value, ExtendMode model)
        {
            // The scale factor is 1 + value. Anything below −1 would mirror vertices through the
            // plane. −1 flattens the mesh onto it, and 0.5 makes every distance 1.5 times larger.
            if (value < -1)
                return;

            var mp = new ComputableMesh(mesh);
            if (mp.Bound == null || mp.Bound.Length == 0)
            {
                // When the computed boundary is empty, fall back to the entity's stored boundary
                // points. This cast needs the mesh to be a ToothBase.
                mp.SetBound((mesh as ToothBase).BoundPoints);

                if (mp.Bound == null || mp.Bound.Length == 0)
                    return;
            }

            // 取依据点最近的顶点
            var index = -1;
            var min = double.MaxValue;
            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                var dist = ((Point3D)basePoint).DistanceTo(mesh.Vertices[k]);
                if (min > dist)
                {
                    min = dist;
                    index = k;
                }
            }

            if (index == -1)
                return;

            var localAxis = (LocalAxis)axis;
            var X2 = Vector3D.Cross((Vector3D)outerAxis, localAxis.zAxis);
            var Z2 = Vector3D.Cross(X2, (Vector3D)outerAxis);
            var rayDir = new LocalAxis(localAxis.O, X2, (Vector3D)outerAxis, Z2);//轴向射线方向 

            var wmax = new Plane(rayDir.O, rayDir.yAxis);

            // 单面调整时将基准面移到最近的顶点处
            if (model == ExtendMode.OneSide)
            {
                var minDist = double.MaxValue;
                for (var k = 0; k < mesh.Vertices.Length; k++)
                {
                    if (mesh.Vertices[k].DistanceTo(wmax) < minDist)
                        minDist = mesh.Vertices[k].DistanceTo(wmax);
                }

                wmax.Translate(wmax.AxisZ * minDist);
            }

            for (var k = 0; k < mesh.Vertices.Length; k++)
            {
                var direction = new Vector3D(wmax.PointAt(wmax.Project(mesh.Vertices[k])), mesh.Vertices[k]);
                var length = direction.Length;
                direction.Normalize();

                // Each vertex is re-placed at its foot on the plane plus the old offset times (1 +
                // value). A vertex on the plane has zero length and stays where it is.
                mesh.Vertices[k] = wmax.PointAt(wmax.Project(mesh.Vertices[k])) + direction * (1 + value) * length;
            }
        }

        /// <summary>
        /// 判断点是否在三角面片内
        /// </summary>
        /// <param name="a">三角面片</param>
        /// <param name="b">点</param>
        /// <returns></returns>
        private static bool IsPointInTriangle(object a, object b)
        {
            try
            {
                var v0 = new Vector3D((a as Triangle).Vertices[0], (a as Triangle).Vertices[2]);
                var v1 = new Vector3D((a as Triangle).Vertices[0], (a as Triangle).Vertices[1]);
                var v2 = new Vector3D((a as Triangle).Vertices[0], (Point3D)b);

                double dot00 = Vector3D.Dot(v0, v0);
                double dot01 = Vector3D.Dot(v0, v1);
                double dot02 = Vector3D.Dot(v0, v2);
                double dot11 = Vector3D.Dot(v1, v1);
                double dot12 = Vector3D.Dot(v1, v2);

                // Barycentric test. u weights the edge to vertex 2 and v the edge to vertex 1. A
                // point off the triangle's plane is judged by its projection. A degenerate
                // triangle makes the denominator zero, giving infinite or NaN weights that fail
                // the test.
                double invDenom = 1d / (dot00 * dot11 - dot01 * dot01);
                double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
                double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

                if (u >= 0 && v >= 0 && u + v <= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取平面牙表面数据
        /// </summary>
        private Mesh GetTeethSurfaceByType
        {
            get
            {
                Mesh en = null;

                foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
                {
                    if (entity is Mesh m)
                    {
                        // Returns the first mesh whose EntityData text matches the root marker, or
                        // null.
                        if (m.EntityData != null &&
                            m.EntityData.ToString() == Common.Helper.EntityDataRoot)
                        {
                            en = m;
                            break;
                        }
                    }
                }

                if (en == null) return null;

                return en;
            }
        }

        /// <summary>
        /// 获取平面牙表面数据
        /// </summary>
        private Surface GetTeethSurfaceByType1
        {
            get
            {
                Surface en = null;

                foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
                {
                    if (entity is Surface m)
                    {
                        // The first surface found is switched to layer colouring as a side effect
                        // of the lookup.
                        m.ColorMethod = colorMethodType.byLayer;
                        en = m;
                        break;
                    }
                    else continue;
                }

                if (en == null) return null;

                return en;
            }
        }

        /// <summary>
        /// 获取全部平面牙表面数据
        /// </summary>
        /// <returns></returns>
        private List<Surface> GetTeethSurfaceByType2()
        {
            List<Surface> ens = new List<Surface>();
            foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
            {

                if (entity is Surface m)
                {
                    m.ColorMethod = colorMethodType.byLayer;
                    ens.Add(m);
                }
            }

            return ens;
        }

        /// <summary>
        /// 获取平面牙符号数据
        /// </summary>
        private Text GetTeethConfigForText
        {
            get
            {
                Text en = null;

                foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
                {
                    if (entity is Text m)
                    {
                        en = m;
                        break;
                    }
                    else continue;
                }

                if (en == null) return null;

                return en;
            }
        }

        /// <summary>
        /// 获取护牙胶面牙图形
        /// </summary>
        public void GetVacuolesMesh()
        {
            ToothBase pt = null;
            foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
            {
                var m = entity as Mesh;
                if (m == null || m.EntityData != null)
                    continue;

                // Every plain mesh without EntityData overwrites VacuolesMesh, so the last one in
                // the block wins. Vertices and triangles come from the ToothBase.
                pt = m as ToothBase;

                VacuolesMesh = new Mesh(pt.Vertices, pt.Triangles);
                VacuolesMesh.Visible = true;
                VacuolesMesh.ColorMethod = colorMethodType.byParent;
            }
        }

        /// <summary>
        /// 获取原始牙图形并按曲面状态设置可见性
        /// </summary>
        private ToothBase GetOriginalTeethAuthenticMesh
        {
            get
            {
                foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
                {
                    var m = entity as Mesh;
                    if (m == null || m.EntityData != null)
                        continue;

                    var en = m as ToothBase;
                    Surface surface;

                    if (en.IsNewSurface)
                    {
                        // Reading this property has side effects. For a new-style surface it
                        // clears SurTooth, and it hides the mesh whenever a surface will be shown
                        // instead.
                        SurTooth = null;
                        surface = BeautifySurfaceTooth.Count > 0 ? BeautifySurfaceTooth[0] : null;
                    }
                    else
                    {
                        surface = SurTooth;
                    }

                    en.Visible = surface == null;

                    return en;
                }

                return null;
            }
        }

        /// <summary>
        /// 根据牙实体同步牙轴与位置
        /// </summary>
        internal void CopyAxesFromEntity()
        {
            if (EntityRefed == null)
                return;

            //点变化
            if (EntityRefed.Position != null)
            {
                // Values are cloned so that later entity transforms do not move these stored
                // points and axes.
                Position = CloneObject(EntityRefed.Position) as Point3D;
            }

            //轴变化
            if (EntityRefed.ExtrusionVector != null)
            {
                ExtrusionVectorAxisZ = CloneObject(EntityRefed.ExtrusionVector) as Vector3D;
            }

            //轴变化
            if (EntityRefed.BuccalVector != null)
            {
                BuccalVectorAxisX = CloneObject(EntityRefed.BuccalVector) as Vector3D;
            }

            //轴变化
            if (EntityRefed.DistalVector != null)
            {
                DistalVectorAxisY = CloneObject(EntityRefed.DistalVector) as Vector3D;
            }

            Viewportlayout.Invalidate();
        }

        /// <summary>
        /// 获取牙平移平面数据
        /// </summary>
        private Mesh GetTranslationMesh
        {
            get
            {
                foreach (var entity in Viewportlayout.Blocks[this.BlockName].Entities)
                {
                    var m = entity as Mesh;
                    if (m == null || m.EntityData == null)
                        continue;

                    if (m.EntityData.ToString() != "Translation")
                        continue;

                    // Reading this property also hides the mesh it returns.
                    m.Visible = false;
                    return m;
                }

                return null;
            }
        }

        /// <summary>
        /// 复制牙实体的特征点
        /// </summary>
        /// <param name="en"></param>
        private void CopyFeaturePoints(ToothBase en)
        {
            if (en.MesialPoint != null) MesialPoint = CloneObject(en.MesialPoint) as Point3D;

            if (en.DistalPoint != null) DistalPoint = CloneObject(en.DistalPoint) as Point3D;

            if (en.FacialAxisPoint != null) FacialAxisPoint = CloneObject(en.FacialAxisPoint) as Point3D;

            if (en.CutEdgeCenterPoint != null) CutEdgeCenterPoint = CloneObject(en.CutEdgeCenterPoint) as Point3D;

            if (en.GingivaEdgeCenterPoint != null) GingivaEdgeCenterPoint = CloneObject(en.GingivaEdgeCenterPoint) as Point3D;
            if (en.RootResistanceCenter != null) RootResistanceCenter = CloneObject(en.RootResistanceCenter) as Point3D;

            CopyAxesFromEntity();
        }

        /// <summary>
        /// 按变换后的牙轴重新定位牙实体
        /// </summary>
        /// <param name="transformation"></param>
        private void AlignToToothAxis(Transformation transformation)
        {
            // Build a copy so that ToothAxix itself is not transformed by the calls below.
            var axis = new TeethAxis(
                new Point3D(ToothAxix.OriginalPoint.X, ToothAxix.OriginalPoint.Y, ToothAxix.OriginalPoint.Z),
                new Vector3D(ToothAxix.AxisX.X, ToothAxix.AxisX.Y, ToothAxix.AxisX.Z),
                new Vector3D(ToothAxix.AxisY.X, ToothAxix.AxisY.Y, ToothAxix.AxisY.Z),
                new Vector3D(ToothAxix.AxisZ.X, ToothAxix.AxisZ.Y, ToothAxix.AxisZ.Z));

            axis.OriginalPoint.TransformBy(transformation);
            axis.AxisX.TransformBy(transformation);
            axis.AxisY.TransformBy(transformation);
            axis.AxisZ.TransformBy(transformation);

            // 平移到牙轴原点
            var trans = new Transformation();
            // The order is translate, then align Z, then rotate about the new Z to align X. Each
            // rotation reads the entity's current vectors, so changing the order leaves the axes
            // misaligned.
            trans.Translation(new Vector3D(EntityRefed.Position, axis.OriginalPoint));

            EntityRefed.TransformBy(trans);
            if (BeautifySurfaceToothCopy != null)
                BeautifySurfaceToothCopy.TransformBy(trans);
            if (AbsMesh != null)
                AbsMesh.TransformBy(trans);

            // Z轴方向调整
            trans = new Transformation();
            trans.Rotation(EntityRefed.ExtrusionVector, axis.AxisZ, axis.OriginalPoint);

            EntityRefed.TransformBy(trans);
            if (BeautifySurfaceToothCopy != null)
                BeautifySurfaceToothCopy.TransformBy(trans);
            if (AbsMesh != null)
                AbsMesh.TransformBy(trans);

            // X轴方向调整
            trans = new Transformation();
            trans.Rotation(EntityRefed.BuccalVector, axis.AxisX, axis.OriginalPoint);

            EntityRefed.TransformBy(trans);
            if (BeautifySurfaceToothCopy != null)
                BeautifySurfaceToothCopy.TransformBy(trans);
            if (AbsMesh != null)
                AbsMesh.TransformBy(trans);
        }

        /// <summary>
        /// 附件跟随牙轴变化
        /// </summary>
        /// <param name="transformation"></param>
        private void UpdateAttachments(Transformation transformation)
        {
            if (transformation != null)
            {
                var en = EntityRefed;
                if (en == null)
                    return;

                // A null transformation skips re-reading the feature points and axes but still
                // realigns the attachments.
                CopyFeaturePoints(en);
            }

            var axis = new LocalAxis(Position.DeepClone(), BuccalVectorAxisX.DeepClone(), DistalVectorAxisY.DeepClone(), ExtrusionVectorAxisZ.DeepClone());

            if (AttachmentSet.Count <= 0)
                return;

            foreach (var attachment in AttachmentSet)
            {
                var attachmentAxis = new LocalAxis(attachment.LocalOriginal.DeepClone(), attachment.LocalAxisX.DeepClone(), attachment.LocalAxisY.DeepClone(), attachment.LocalAxisZ.DeepClone());
                // Expresses the attachment in the tooth frame captured before the move, then
                // places it in the tooth frame after the move. The attachment keeps its pose
                // relative to the tooth.
                var relativeAxis = _localAxis.GlobalToLocal(attachmentAxis);
                var targetAxis = axis.LocalToGlobal(relativeAxis);

                // 平移
                Transformation trans = new Translation(new Vector3D(attachmentAxis.O, targetAxis.O));
                attachment.TransformBy(trans);
                attachmentAxis.TransformBy(trans);

                // Z轴对齐
                trans = new Transformation();
                trans.Rotation(attachmentAxis.zAxis, targetAxis.zAxis, targetAxis.O);
                attachment.TransformBy(trans);
                attachmentAxis.TransformBy(trans);

                // X轴对齐
                trans = new Transformation();
                trans.Rotation(attachmentAxis.xAxis, targetAxis.xAxis, targetAxis.O);
                attachment.TransformBy(trans);
                attachmentAxis.TransformBy(trans);
            }
        }

        #endregion

        #region ToothAndSubBlocks.MakeVisible 图形元素可见性进行调整

        /// <summary>
        /// 图像元素可见性
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="visibleLocation">数据可见标记</param>
        public virtual void MakeVisible(object sender, DentalUpperLowerKind visibleLocation)
        {
            // Pontics depend on the global pontic switch. In single-jaw mode they are left
            // unchanged while the switch is off.
            var viewModel = Common.Helper.GetMainWindow().VM.DentureViewerVM;
            ToothBase en = EntityRefed;

            if (en == null)
                return;

            if (visibleLocation == DentalUpperLowerKind.Both)
            {
                // Extracted teeth stay hidden whichever jaw is shown.
                if (en is Core.Model.Tooth || en is Core.Model.Teen)
                    VisibleEnhance = !IsExelcymosis;

                if (en is Core.Model.Pontic)
                    VisibleEnhance = viewModel.IsPonticOn;
            }
            else
            {
                if (en is Core.Model.Tooth || en is Core.Model.Teen)
                    VisibleEnhance = this.Location == visibleLocation && !this.IsExelcymosis;

                if (en is Core.Model.Pontic && viewModel.IsPonticOn)
                    VisibleEnhance = this.Location == visibleLocation;
            }
        }

        #endregion

        #region 拔牙

        /// <summary>
        /// 牙位可见性
        /// </summary>
        /// <param name="visible"></param>
        protected void OnVisibleChanged(bool visible)
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, new VisibleChangedEventArgs(visible));
            }
        }

        // 声明 VisibleChanged 事件
        public event VisibleChangedEventHandler VisibleChanged;

        #endregion
    }
}
