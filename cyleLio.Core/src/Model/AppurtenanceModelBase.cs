/*
 * Gives a mesh entity a local coordinate frame (a position plus three axis vectors), a target
 * number and a transformation, and stores them all as XML attributes on the entity's own element.
 * WriteXml emits one attribute per non-null value. Either ReadXml overload reads the same
 * attribute names back and overwrites only the properties whose attribute is present, so absent
 * ones keep their current values or the defaults below. The read and write methods are virtual, so
 * derived types can call the base version first and then handle their own attributes.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;
using cymeTo.MethodAlgorithm;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Derived models such as Bracket extend ReadXml and WriteXml by calling these base versions
    /// before handling their own attributes.
    /// </summary>
    public  class AppurtenanceModelBase : Mesh, IXmlSerializable
    {

        public string TargetNum { get; set; }

        /// <summary>
        /// Built anew on every access from the current Position and the three axis properties and
        /// has no backing field, so change the frame through those properties.
        /// </summary>
        public LocalAxis LocalAxis
        {
            get
            {
                return new LocalAxis(Position, LocalAxisX, LocalAxisY, LocalAxisZ);
            }
        }

        /// <summary>
        /// These defaults give a frame aligned with the world axes at the origin with an identity
        /// transformation, which is what an object keeps when read from XML that lacks the matching
        /// attributes.
        /// </summary>
        public Vector3D LocalAxisX { get; set; } = Vector3D.AxisX;

        public Vector3D LocalAxisY { get; set; } = Vector3D.AxisY;

        public Vector3D LocalAxisZ { get; set; } = Vector3D.AxisZ;

        public Point3D Position { get; set; } = Point3D.Origin;

        public Transformation Transformation { get; set; } = new Identity();

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Returns at once on null. Each recognised attribute replaces one property. The vector,
        /// point and transformation text is parsed by the extension helpers whose ToString
        /// counterparts WriteXml uses, so the two must keep the same format. Example: an element
        /// that carries only Position moves the frame origin and leaves the axes as they were.
        /// </summary>
        public virtual void ReadXml(XElement element)
        {
            if (element == null)
            {
                return;
            }
            if (element.HasAttributes)
            {
                var atribute = element.Attribute("TargetNum");
                if (atribute != null)
                {
                    this.TargetNum = atribute.Value;
                }

                atribute = element.Attribute("LocalAxisX");
                if (atribute != null)
                {
                    this.LocalAxisX = Vector3DExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("LocalAxisY");
                if (atribute != null)
                {
                    this.LocalAxisY = Vector3DExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("LocalAxisZ");
                if (atribute != null)
                {
                    this.LocalAxisZ = Vector3DExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("Position");
                if (atribute != null)
                {
                    this.Position = Point3DExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("Transformation");
                if (atribute != null)
                {
                    this.Transformation = TransformationExtensions.Parse(atribute.Value);
                }
            }
            if (element.HasElements)
            {
            }
        }

        [Obsolete("Using the 'ReadXml(XElement) intead.'")]
        public virtual void ReadXml(XmlReader reader)
        {
            // Reads only when the element the reader lands on has the name GetXmlRoot gives for
            // the runtime type, so a derived object expects its own root name; on a mismatch
            // nothing is read.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(this.GetType()))
            {
                string value = reader["TargetNum"];

                if (value != null)
                {
                    this.TargetNum = value;
                }

                value = reader["LocalAxisX"];
                if (value != null)
                {
                    this.LocalAxisX = Vector3DExtensions.Parse(value);
                }
                value = reader["LocalAxisY"];
                if (value != null)
                {
                    this.LocalAxisY = Vector3DExtensions.Parse(value);
                }

                value = reader["LocalAxisZ"];
                if (value != null)
                {
                    this.LocalAxisZ = Vector3DExtensions.Parse(value);
                }

                value = reader["Position"];
                if (value != null)
                {
                    this.Position = Point3DExtensions.Parse(value);
                }
                value = reader["Transformation"];
                if (value != null)
                {
                    this.Transformation = TransformationExtensions.Parse(value);
                }

                // A self-closing element is consumed here; an element with content is left with
                // the reader on its start tag.
                if (reader.IsEmptyElement)
                    reader.Read();
            }

        }

        /// <summary>
        /// Writes attributes only, into the element that is already open on the writer. Null values
        /// are omitted, and on reading they leave the property at its current value.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {

            if (this.TargetNum != null)
            {
                writer.WriteAttributeString("TargetNum", this.TargetNum);
            }

            if (this.LocalAxisX != null)
            {
                writer.WriteAttributeString("LocalAxisX", Vector3DExtensions.ToString(this.LocalAxisX));
            }
            if (this.LocalAxisY != null)
            {
                writer.WriteAttributeString("LocalAxisY", Vector3DExtensions.ToString(this.LocalAxisY));
            }
            if (this.LocalAxisZ != null)
            {
                writer.WriteAttributeString("LocalAxisZ", Vector3DExtensions.ToString(this.LocalAxisZ));
            }
            if (this.Position != null)
            {
                writer.WriteAttributeString("Position", Point3DExtensions.ToString(this.Position));
            }
            if (this.Transformation != null)
            {
                writer.WriteAttributeString("Transformation", TransformationExtensions.ToString(this.Transformation));
            }
        }
    }

}
