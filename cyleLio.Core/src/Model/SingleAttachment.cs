/*
 * Describes one attachment as a local frame: a Position, three axis vectors, an optional alignment
 * plane and the number of the tooth it points to. Each geometric setter raises PropertyChanged
 * only when the value differs. ReadProperties and WriteProperties store the values as attributes
 * in the text form of the extension Parse and ToString helpers, so the two must stay in step.
 * GetCoordinationTransformation turns the frame into a transformation from the world axes,
 * TransformBy moves the frame in place, and Clone copies the geometry objects so clone and
 * original do not share them.
 */
using System;
using devDept.Geometry;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    [Serializable]
    /// <summary>
    /// 牵引附件
    /// </summary>
    public class SingleAttachment : AttachmentBase
    {
        #region 属性和变量

        /// <summary>
        /// 指向的虚拟牙（膺冠）的号码
        /// </summary>
        private string targetToothNum;
        /// <summary>
        /// Plain setter: unlike the other properties, it raises no PropertyChanged.
        /// </summary>
        public string TargetToothNum
        {
            get { return this.targetToothNum; }
            set
            {
                this.targetToothNum = value;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        private Point3D position = Point3D.Origin;
        /// <summary>
        /// Starts at the world origin, with the axes at the world axes, so an attachment read
        /// without these attributes keeps the identity frame.
        /// </summary>
        public Point3D Position
        {
            get { return this.position; }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// X轴向量
        /// </summary>
        private Vector3D axisX = Vector3D.AxisX;
        public Vector3D AxisX
        {
            get { return this.axisX; }
            set
            {
                if (this.axisX != value)
                {
                    this.axisX = value;
                    OnPropertyChanged("AxisX");
                }
            }
        }
        /// <summary>
        /// Y轴向量
        /// </summary>
        private Vector3D axisY = Vector3D.AxisY;
        public Vector3D AxisY
        {
            get { return this.axisY; }
            set
            {
                if (this.axisY != value)
                {
                    this.axisY = value;
                    OnPropertyChanged("AxisY");
                }
            }
        }
        /// <summary>
        /// Z轴向量
        /// </summary>
        private Vector3D axisZ = Vector3D.AxisZ;
        public Vector3D AxisZ
        {
            get { return this.axisZ; }
            set
            {
                if (this.axisZ != value)
                {
                    this.axisZ = value;
                    OnPropertyChanged("AxisZ");
                }
            }
        }

        /// <summary>
        /// 粘结前对齐的平面
        /// </summary>
        private Plane alignPlane;
        /// <summary>
        /// Starts null and stays null unless set or read from the AlignPlane attribute; no
        /// attribute is written while it is null.
        /// </summary>
        public Plane AlignPlane
        {
            get { return this.alignPlane; }
            set
            {
                if (this.alignPlane != value)
                {
                    this.alignPlane = value;
                    OnPropertyChanged("AlignPlane");
                }
            }
        } 
        #endregion

        #region 构造函数
        public SingleAttachment()
        {
        }

        #region 重载虚方法
        /// <summary>
        /// Absent attributes leave the current values, so the defaults from the field initialisers
        /// stay in place.
        /// </summary>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);

            var value = reader["TargetToothNum"];
            if (value != null)
                this.TargetToothNum = value;

            value = reader["Position"];
            if(value != null)
                this.Position = Point3DExtensions.Parse(value);

            value = reader["AxisX"];
            if (value != null)
                this.AxisX = Vector3DExtensions.Parse(value);

            value = reader["AxisY"];
            if (value != null)
                this.AxisY = Vector3DExtensions.Parse(value);

            value = reader["AxisZ"];
            if (value != null)
                this.AxisZ = Vector3DExtensions.Parse(value);

            value = reader["AlignPlane"];
            if (value != null)
                this.AlignPlane = PlaneExtensions.Parse(value);
        }

        /// <summary>
        /// Calls the base first so its attributes come before these; each value is written as one
        /// attribute in the format its Parse counterpart reads back.
        /// </summary>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);

            if(this.TargetToothNum != null)
                writer.WriteAttributeString("TargetToothNum", this.TargetToothNum);

            if(this.Position != null)
                writer.WriteAttributeString("Position", Point3DExtensions.ToString(this.Position));

            if(this.AxisX != null)
                writer.WriteAttributeString("AxisX", Vector3DExtensions.ToString(this.AxisX));
            if(this.AxisY != null)
                writer.WriteAttributeString("AxisY", Vector3DExtensions.ToString(this.AxisY));
            if(this.AxisZ != null)
                writer.WriteAttributeString("AxisZ", Vector3DExtensions.ToString(this.AxisZ));

            if(this.AlignPlane != null)
                writer.WriteAttributeString("AlignPlane", PlaneExtensions.ToString(this.AlignPlane));
        } 
        #endregion
        #endregion

        //牵拉牙框数据不再依赖Eyeshot的coordinationSystem
        /// <summary>
        /// 规范化坐标系(把坐标系设置为标准单一坐标系，维护此标准坐标系下无需进行变换，只是把Position, AxisX, AxisY, AxisZ设置为标准值)
        /// </summary>
        public void NormalizeCoordination()
        {
            //规范化 Position
            this.Position = Point3D.Origin;

            //规范化 Axes
            this.AxisX = Vector3D.AxisX;
            // Each setter raises PropertyChanged only for properties that actually change.
            this.AxisY = Vector3D.AxisY;
            this.AxisZ = Vector3D.AxisZ;
        }

        /// <summary>
        /// Places the frame with a translation followed by two rotations. Both rotations pivot at
        /// Position, so the origin stays there once translated. The first turns world X onto AxisX
        /// about their cross product. World Y is carried along, and the second turns it onto AxisY,
        /// which also places Z when the axes form a right-handed orthonormal set. Example: Position
        /// (1,2,3) with default axes gives zero angles and a pure translation by (1,2,3).
        /// </summary>
        public Transformation GetCoordinationTransformation()
        {
            Transformation t = new Translation(this.Position.X, this.Position.Y, this.Position.Z);
            var axis = Vector3D.Cross(Vector3D.AxisX, this.AxisX);
            var r = new Rotation(Vector3D.AngleBetween(Vector3D.AxisX, this.AxisX), axis, this.Position);
            // r * t applies t first, then r.
            t = r * t;
            var vec = Vector3D.AxisY;
            vec.TransformBy(r);
            axis = Vector3D.Cross(vec, this.AxisY);
            r = new Rotation(Vector3D.AngleBetween(vec, this.AxisY), axis, this.Position);
            t = r * t;

            return t;
        }

        #region 重载虚方法
        #region 操作符

        /// <summary>
        /// Moves the frame by mutating the existing Point3D and Vector3D objects in place. The
        /// setters do not run, so change notifications are raised explicitly afterwards.
        /// </summary>
        public override void TransformBy(Transformation transform)
        {
            base.TransformBy(transform);

            //attr: Position, Vector3D, vector3d
            this.Position.TransformBy(transform);
            this.AxisX.TransformBy(transform);
            this.AxisY.TransformBy(transform);
            this.AxisZ.TransformBy(transform);

            OnPropertyChanged("Position");
            OnPropertyChanged("AxisX");
            OnPropertyChanged("AxisY");
            OnPropertyChanged("AxisZ");
        }

        #endregion

        /// <summary>
        /// Geometry is cloned because TransformBy mutates these objects in place; shared instances
        /// would move the original along with the clone.
        /// </summary>
        public override object Clone()
        {
            var clone = (SingleAttachment)base.Clone();

            clone.TargetToothNum = this.TargetToothNum;

            if (this.Position != null)
                clone.Position = (Point3D) this.Position.Clone();

            if (this.AxisX != null)
                clone.AxisX = (Vector3D)this.AxisX.Clone();

            if (this.AxisY != null)
                clone.AxisY = (Vector3D)this.AxisY.Clone();

            if (this.AxisZ != null)
                clone.AxisZ = (Vector3D)this.AxisZ.Clone();

            return clone;
        }
        #endregion
    }
}
