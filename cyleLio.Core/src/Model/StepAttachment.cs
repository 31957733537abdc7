/*
 * Describes one attachment: its id, name, block name, integer size and type codes, a cutout centre
 * point, a target number, a transformation and an added-step id. The XML methods keep these as
 * attributes on a single element. WriteXml always writes size and type and writes the other values
 * only when they are non-null, and both ReadXml overloads set only the properties whose attribute
 * is present. StepMoved, a map from integer keys to transformations, and NewAttachment are held in
 * memory only. Clone returns a copy with its own point and transformation objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;

namespace cyleLio.Core.Model
{
    public class StepAttachment : IXmlSerializable, ICloneable
    {

        /// <summary>
        /// Created lazily by the StepMoved getter, so reads never return null; assigning null just
        /// makes the next read create a new empty dictionary.
        /// </summary>
        private Dictionary<int, Transformation> stepMoved;

        public string Id { get; set; }
        public string Name { get; set;}

        public string BlockName { get; set; }

        /// <summary>
        /// Size and type are ints, so they default to 0 and are always serialized, unlike the
        /// reference-typed properties.
        /// </summary>
        public int AttachmentSize { get; set; }

        public int AttachmentType { get; set; }

        public Point3D CutoutCenter { get; set; }

        public string TargetNum { get; set; }

        public Transformation Transformation { get; set; }

        public Dictionary<int, Transformation> StepMoved
        {
            get
            {
                if (stepMoved == null)
                {
                    stepMoved = new Dictionary<int, Transformation>();
                }
                return stepMoved;
            }
            set
            {
                stepMoved = value;
            }
        }

        public string AddedStepId { get; set; }

        public bool NewAttachment { get; set; }
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Returns on null. Size and type go through Convert.ToInt32, which throws on text that is
        /// not an integer or lies outside the Int32 range. The transformation and point text must
        /// match what the extension ToString helpers in WriteXml produce.
        /// </summary>
        public void ReadXml(XElement element)
        {
            if (element == null)
            {
                return;
            }
            if (element.HasAttributes)
            {
                var atribute = element.Attribute("Id");
                if (atribute != null)
                {
                    this.Id = atribute.Value;
                }
                atribute = element.Attribute("Name");
                if (atribute != null)
                {
                    this.Name = atribute.Value;
                }

                atribute = element.Attribute("BlockName");
                if (atribute != null)
                {
                    this.BlockName = atribute.Value;
                }

                atribute = element.Attribute("AttachmentSize");
                if (atribute != null)
                {
                    this.AttachmentSize = Convert.ToInt32(atribute.Value);
                }

                atribute = element.Attribute("AttachmentType");
                if (atribute != null)
                {
                    this.AttachmentType = Convert.ToInt32(atribute.Value);
                }

                atribute = element.Attribute("TargetNum");
                if (atribute != null)
                {
                    this.TargetNum = atribute.Value;
                }
                atribute = element.Attribute("Transformation");
                if (atribute != null)
                {
                    this.Transformation = TransformationExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("CutoutCenter");
                if (atribute != null)
                {
                    this.CutoutCenter = Point3DExtensions.Parse(atribute.Value);
                }

                atribute = element.Attribute("AddedStepId");
                if (atribute != null)
                {
                    this.AddedStepId = atribute.Value;
                }
            }
            if (element.HasElements)
            {
            }
        }

        public void ReadXml(XmlReader reader)
        {
            // Proceeds only when the element's name matches the XML root that GetXmlRoot gives for
            // the runtime type; otherwise nothing is read and the properties keep their values.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(this.GetType()))
            {

                string value = reader["Id"];
                if (value != null)
                    this.Id = value;
                value = reader["Name"];
                if (value != null)
                    this.Name = value;

                value = reader["BlockName"];
                if (value != null)
                    this.BlockName = value;

                value = reader["AttachmentSize"];
                if (value != null)
                    this.AttachmentSize = Convert.ToInt32(value);

                value = reader["AttachmentType"];
                if (value != null)
                    this.AttachmentType = Convert.ToInt32(value);

                value = reader["TargetNum"];
                if (value != null)
                    this.TargetNum = value;

                value = reader["Transformation"];
                if (value != null)
                    this.Transformation = TransformationExtensions.Parse(value);

                value = reader["CutoutCenter"];
                if(value !=null)
                    this.CutoutCenter = Point3DExtensions.Parse(value);
                value = reader["AddedStepId"];
                if (value != null)
                    this.AddedStepId = value;
                // Consumes a self-closing element; an element with content is left with the reader
                // on its start tag.
                if (reader.IsEmptyElement)
                    reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (this.Id != null)
            {
                writer.WriteAttributeString("Id", this.Id);
            }
            if (this.Name != null)
            {
                writer.WriteAttributeString("Name", this.Name);
            }
            if (this.BlockName != null)
            {
                writer.WriteAttributeString("BlockName", this.BlockName);
            }
            // Written even when 0, so a round trip always restores these two values explicitly.
            writer.WriteAttributeString("AttachmentSize", this.AttachmentSize.ToString());
            writer.WriteAttributeString("AttachmentType", this.AttachmentType.ToString());
            if (this.TargetNum != null)
            {
                writer.WriteAttributeString("TargetNum", this.TargetNum);
            }
            if (this.CutoutCenter != null)
            {
                writer.WriteAttributeString("CutoutCenter", Point3DExtensions.ToString(this.CutoutCenter));
            }
            if (this.Transformation != null)
            {
                writer.WriteAttributeString("Transformation", TransformationExtensions.ToString(this.Transformation));
            }
            if (this.AddedStepId != null)
            {
                writer.WriteAttributeString("AddedStepId", this.AddedStepId);
            }
        }

        /// <summary>
        /// Strings are shared because they are immutable, and CutoutCenter is copied through
        /// Point3D.Clone. The transformation is rebuilt from its matrix values read by rows, so the
        /// clone holds its own Transformation object. A null transformation stays null.
        /// </summary>
        public object Clone()
        {
            return new StepAttachment()
            {
                Id = this.Id,
                Name=this.Name,
                BlockName = this.BlockName,
                AttachmentSize = this.AttachmentSize,
                AttachmentType = this.AttachmentType,
                CutoutCenter = this.CutoutCenter==null?null:this.CutoutCenter.Clone() as Point3D,
                TargetNum = this.TargetNum,
                Transformation=this.Transformation==null?Transformation:new Transformation(this.Transformation.MatrixAsVectorByRow,true),
                AddedStepId = this.AddedStepId,
                NewAttachment = this.NewAttachment,
            };
        }
    }
}
