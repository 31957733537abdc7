/*
 * Holds a coordinate frame as an origin point and three axis vectors, which start as the world
 * origin and unit axes. Constructors set any subset, and those given only two axes derive Z as X ×
 * Y. Translate and the Rotate overloads each build an Eyeshot Transformation and pass it to
 * TransformBy. The IXmlSerializable members write each member as an attribute only when it differs
 * from its default, and ReadXml parses such attributes through ParsePoint3D and ParseVector3D.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using devDept.Geometry;
using cymeTo.Core.Helpers;

namespace cymeTo.Algorithm3D
{
    /// <summary>
    /// 定义三维坐标系
    /// </summary>
    [Serializable]
    public class CoordinateSystem : IEquatable<CoordinateSystem>, ICloneable, IXmlSerializable
    {
        #region 成员
        #region 工具
        #region 读取变换，根据XML文件中的信息，重新定义变换
        /// <summary>
        /// Expects exactly three comma-separated numbers such as "1, 2.5, -3", with whitespace
        /// around each trimmed. Null or empty text throws ArgumentNullException and any other part
        /// count throws ArgumentException. double.Parse throws FormatException on a non-number and
        /// follows the current culture's number format.
        /// </summary>
        private static Point3D ParsePoint3D(string strPoint)
        {
            if (string.IsNullOrEmpty(strPoint))
            {
                throw new ArgumentNullException(ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "strPoint"));
            }
            string[] parts = strPoint.Split(new Char[] { ',' });
            if (parts.Length != 3)
            {
                throw new ArgumentException(ExceptionInfoHelper.GetExceptionInfo("ArgumentException"));
            }
            return new Point3D
            {
                X = double.Parse(parts[0].Trim()),
                Y = double.Parse(parts[1].Trim()),
                Z = double.Parse(parts[2].Trim())
            };
        }

        /// <summary>
        /// Follows the same rules as ParsePoint3D but produces a Vector3D.
        /// </summary>
        private static Vector3D ParseVector3D(string strVector)
        {
            if (string.IsNullOrEmpty(strVector))
            {
                throw new ArgumentNullException(ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "strVector"));
            }
            string[] parts = strVector.Split(new Char[] { ',' });
            if (parts.Length != 3)
            {
                throw new ArgumentException(ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException"));
            }
            return new Vector3D
            {
                X = double.Parse(parts[0].Trim()),
                Y = double.Parse(parts[1].Trim()),
                Z = double.Parse(parts[2].Trim())
            };
        }
        #endregion
        #endregion
        #region 数据
        /// <summary>
        /// These are the defaults for any member that a constructor or ReadXml does not set;
        /// WriteXml leaves out members still equal to them.
        /// </summary>
        private Point3D origin = Point3D.Origin;
        private Vector3D axisX = Vector3D.AxisX;
        private Vector3D axisY = Vector3D.AxisY;
        private Vector3D axisZ = Vector3D.AxisZ;
        #endregion
        #endregion

        #region 方法
        #region Xml序列化与反序列化
        #region IXmlSerializable 接口
        /// <summary>
        /// Returning null follows the IXmlSerializable convention, so no schema comes from this
        /// class.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the current element whatever its name (the class name at the root, the property
        /// name inside another object). Each attribute is optional, and a missing one leaves the
        /// member as it was.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // MoveToContent skips whitespace, comments and declarations. If the reader is not then
            // on an element, nothing is read and the reader stays where MoveToContent left it.
            if (reader.MoveToContent() == XmlNodeType.Element)
            {
                var strOrigin = reader["Origin"];
                if (strOrigin != null)
                {
                    this.Origin = ParsePoint3D(strOrigin);
                }
                var strAxisX = reader["AxisX"];
                if (strAxisX != null)
                {
                    this.AxisX = ParseVector3D(strAxisX);
                }
                var strAxisY = reader["AxisY"];
                if (strAxisY != null)
                {
                    this.AxisY = ParseVector3D(strAxisY);
                }
                var strAxisZ = reader["AxisZ"];
                if (strAxisZ != null)
                {
                    this.AxisZ = ParseVector3D(strAxisZ);
                }
                // Advances past the start tag so the enclosing deserializer resumes at the next
                // node. WriteXml writes attributes only, so for its own output this one Read steps
                // over the whole element.
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Each member is written only when it is set and differs from its default. A default
            // frame therefore produces an element with no attributes, and reading it back keeps
            // the defaults.
            if (this.Origin != null && this.Origin != Point3D.Origin)
            {
                writer.WriteAttributeString("Origin", this.Origin.ToString());
            }
            if (this.AxisX != null && this.AxisX != Vector3D.AxisX)
            {
                writer.WriteAttributeString("AxisX", this.AxisX.ToString());
            }
            if (this.AxisY != null && this.AxisY != Vector3D.AxisY)
            {
                writer.WriteAttributeString("AxisY", this.AxisY.ToString());
            }
            if (this.AxisZ != null && this.AxisZ != Vector3D.AxisZ)
            {
                writer.WriteAttributeString("AxisZ", this.AxisZ.ToString());
            }
        }
        #endregion
        #endregion
        #region 克隆
        public object Clone()
        {
            // Builds new point and vector objects from the components, so transforming the clone
            // in place leaves this instance's members untouched.
            return new CoordinateSystem(
                new Point3D(Origin.X, Origin.Y, Origin.Z),
                new Vector3D(AxisX.X, AxisX.Y, AxisX.Z),
                new Vector3D(AxisY.X, AxisY.Y, AxisY.Z),
                new Vector3D(AxisZ.X, AxisZ.Y, AxisZ.Z)
               );
        }
        #endregion
        #region 比较
        /// <summary>
        /// 指示当前对象是否等于同一类型的另一个对象
        /// </summary>
        /// <param name="other">与此对象进行比较的对象</param>
        /// <returns>如果当前对象等于 other 参数，则为 true；否则为 false</returns>
        public bool Equals(CoordinateSystem other)
        {
            // All four members must match, and each is compared with its own type's Equals.
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return
                this.Origin.Equals(other.Origin) &&
                this.AxisX.Equals(other.AxisX) &&
                this.AxisY.Equals(other.AxisY) &&
                this.AxisZ.Equals(other.AxisZ);
        }
        #endregion
        #endregion

        #region 构造函数
        #region 1. 默认空函数
        /// <summary>
        /// Keeps the field defaults: the world origin and unit X, Y and Z axes.
        /// </summary>
        public CoordinateSystem()
        {
        }
        #endregion
        #region 任意四个参数，需详细指定
        /// <summary>
        /// The axes are stored as given, with no normalizing and no check that they are
        /// perpendicular.
        /// </summary>
        public CoordinateSystem(Point3D origin, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            this.Origin = origin;
            this.AxisX = axisX;
            this.AxisY = axisY;
            this.AxisZ = axisZ;
        }
        #endregion
        #region 只给定原点，使用默认轴
        /// <summary>
        /// 创建一个坐标系，并指定原点和默认轴
        /// </summary>
        /// <param name="origin">坐标系原点</param>
        public CoordinateSystem(Point3D origin)
        {
            this.Origin = origin;
        }
        #endregion
        #region 三个参数，三轴方向已知，使用默认原点
        /// <summary>
        /// The origin stays at the world-origin default.
        /// </summary>
        public CoordinateSystem(Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            this.AxisX = axisX;
            this.AxisY = axisY;
            this.AxisZ = axisZ;
        }
        #endregion
        #region 三个参数，两轴方向和原点已知
        /// <summary>
        /// Z is derived as X × Y. Example: X (1,0,0) and Y (0,1,0) give Z (0,0,1). For X (2,0,0)
        /// the result would be (0,0,2), since the cross product is not normalized.
        /// </summary>
        public CoordinateSystem(Point3D origin, Vector3D axisX, Vector3D axisY)
            : this(origin, axisX, axisY, Vector3D.Cross(axisX, axisY))
        {
        }
        #endregion
        #region 两个参数，两轴方向已知
        /// <summary>
        /// Uses the same Z derivation as above, with the origin left at its default.
        /// </summary>
        public CoordinateSystem(Vector3D axisX, Vector3D axisY)
            : this(axisX, axisY, Vector3D.Cross(axisX, axisY))
        {
        }
        #endregion
        #endregion
        #region 属性
        /// <summary>
        /// 获取或设置坐标系原点
        /// </summary>
        public Point3D Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// 获取或设置X轴
        /// </summary>
        public Vector3D AxisX
        {
            get { return axisX; }
            set { axisX = value; }
        }

        /// <summary>
        /// 获取或设置Y轴
        /// </summary>
        public Vector3D AxisY
        {
            get { return axisY; }
            set { axisY = value; }
        }

        /// <summary>
        /// 获取或设置Z轴
        /// </summary>
        public Vector3D AxisZ
        {
            get { return axisZ; }
            set { axisZ = value; }
        }
        #endregion

        #region 方法
        #region 变换
        /// <summary>
        /// 用给定的变换变换当前坐标系，是坐标系原点、轴，发生相应的变换
        /// </summary>
        /// <param name="trans">变换</param>
        public void TransformBy(Transformation trans)
        {
            // Each axis is cast to Point3D and transformed in place. TransformBy is virtual, so the
            // axes still take Vector3D's, which turns them and leaves out the translation.
            this.Origin.TransformBy(trans);
            ((Point3D)this.AxisX).TransformBy(trans);
            ((Point3D)this.AxisY).TransformBy(trans);
            ((Point3D)this.AxisZ).TransformBy(trans);
        }

        /// <summary>
        /// 对轴系进行平移
        /// </summary>
        /// <param name="dx">X方向的平移量</param>
        /// <param name="dy">Y方向的平移量</param>
        /// <param name="dz">Z方向的平移量</param>
        public void Translate(double dx, double dy, double dz)
        {
            // This is a pure translation, so TransformBy moves only the origin while the axes keep
            // their direction. Example: Translate(1, 0, 0) on the default frame puts the origin at
            // (1,0,0) and leaves unit axes.
            Transformation trans = new Transformation();
            trans.Translation(dx, dy, dz);
            this.TransformBy(trans);
        }

        /// <summary>
        /// 对轴系进行平移
        /// </summary>
        /// <param name="v">轴系平移的矢量</param>
        public void Translate(Vector3D v)
        {
            this.Translate(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// 以世界坐标系原点为旋转中心，对轴系进行旋转
        /// </summary>
        /// <param name="angleInRadians">轴系旋转的弧度系统，弧度正值表示逆时针转，弧度负值表示顺时针转</param>
        /// <param name="axis">轴系旋转的轴，按右手规则，即大拇指指的方向</param>
        public void Rotate(double angleInRadians, Vector3D axis)
        {
            // Rotates about an axis through the world origin, so an origin lying off that axis is
            // also carried around it.
            this.Rotate(angleInRadians, axis, Point3D.Origin);
        }

        /// <summary>
        /// 以旋转轴的起点为旋转中心，对轴系进行旋转
        /// </summary>
        /// <param name="angleInRadians">轴系旋转的弧度系统，弧度正值表示逆时针转，弧度负值表示顺时针转</param>
        /// <param name="axisStart">轴系旋转的轴的起点</param>
        /// <param name="axisEnd">轴系旋转的轴的终点</param>
        public void Rotate(double angleInRadians, Point3D axisStart, Point3D axisEnd)
        {
            // The direction is end minus start, and the axis passes through axisStart. Example:
            // start (1,0,0) and end (1,0,3) give direction (0,0,3) through (1,0,0). Coincident
            // points give a zero direction.
            Vector3D vector = Vector3D.Subtract(axisEnd, axisStart);
            this.Rotate(angleInRadians, vector, axisStart);
        }

        /// <summary>
        /// 对轴系进行旋转，指定旋转中心
        /// </summary>
        /// <param name="angleInRadians">轴系旋转的弧度系统，弧度正值表示逆时针转，弧度负值表示顺时针转</param>
        /// <param name="axis">轴系旋转的轴，按右手规则，即大拇指指的方向</param>
        /// <param name="center">轴系旋转中心</param>
        public virtual void Rotate(double angleInRadians, Vector3D axis, Point3D center)
        {
            // Every other Rotate overload ends here, and because this one is virtual, an override
            // changes all of them. The origin moves around center while the axes only turn.
            Transformation trans = new Transformation();
            trans.Rotation(angleInRadians, axis, center);
            this.TransformBy(trans);
        }
        #endregion
        #endregion
    }
}
