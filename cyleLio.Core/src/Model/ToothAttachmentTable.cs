/*
 * Holds one tooth's serial and FDI numbers, an IsConsider flag and a list of attachment step
 * tables. In XML the numbers and the flag are attributes and each table is its own
 * AttachmentStepTable child element. WriteXml opens and closes that child around each table's
 * WriteXml, and ReadXml hands each such child to a fresh table's ReadXml, so both sides must use
 * the same element name. Setters call OnPropertyChanged only when the value changes by reference.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace cyleLio.Core.Model
{
    [Serializable()]
    public class ToothAttachmentTable : ModelBase, IXmlSerializable
    {
        private string toothNum;

        private string toothFDINum;

        private System.Collections.Generic.List<AttachmentStepTable> attachmentStepTable;

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
        }

        public void ReadXml(XElement element)
        {
            if (element == null)
            {
                return;
            }
            if (element.HasAttributes)
            {
                var atribute = element.Attribute("ToothNum");
                if (atribute != null)
                {
                    this.ToothNum = atribute.Value;
                }

                atribute = element.Attribute("ToothFDINum");
                if (atribute != null)
                {
                    this.ToothFDINum = atribute.Value;
                }

                atribute = element.Attribute("IsConsider");
                if (atribute != null)
                {
                    // bool.Parse accepts "true" or "false" in any letter case and throws on
                    // anything else. When the attribute is absent the flag keeps its current
                    // value, which matters because WriteXml omits it when false.
                    this.IsConsider = bool.Parse(atribute.Value);
                }
            }
            // The list is replaced only when the element has children; with no children an
            // existing list is kept. Children with other names are ignored, so an element holding
            // only such children reads back as an empty list.
            if (element.HasElements)
            {
                var elements = element.Elements("AttachmentStepTable");
                this.AttachmentStepTable = new List<AttachmentStepTable>();
                foreach (var item in elements)
                {
                    var data = new AttachmentStepTable();
                    data.ReadXml(item);
                    this.AttachmentStepTable.Add(data);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (this.ToothNum != null)
            {
                writer.WriteAttributeString("ToothNum", this.ToothNum);
            }
            if (this.ToothFDINum != null)
            {
                writer.WriteAttributeString("ToothFDINum", this.ToothFDINum);
            }
            // Only true is written. A false flag leaves no attribute, and a new object reading
            // that element keeps its default of false.
            if (this.IsConsider)
            {
                writer.WriteAttributeString("IsConsider", "true");
            }
            if (this.AttachmentStepTable != null)
            {
                for (int i = 0; i < this.AttachmentStepTable.Count; i++)
                {
                    writer.WriteStartElement("AttachmentStepTable");
                    this.AttachmentStepTable[i].WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Whether the table's steps limit when the tooth's attachments show.
        /// </summary>
        public bool IsConsider { get; set; }

        /// <summary>
        /// 牙齿序列号
        /// </summary>
        public string ToothNum
        {
            get
            {
                return toothNum;
            }
            set
            {
                if (toothNum != value)
                {
                    toothNum = value;
                    OnPropertyChanged("ToothNum");
                }
            }
        }

        /// <summary>
        /// FDI序列号
        /// </summary>
        public string ToothFDINum
        {
            get
            {
                return toothFDINum;
            }
            set
            {
                if (toothFDINum != value)
                {
                    toothFDINum = value;
                    OnPropertyChanged("ToothFDINum");
                }
            }
        }

        /// <summary>
        /// 当前牙齿的附件及步骤分配表
        /// </summary>
        public List<AttachmentStepTable> AttachmentStepTable
        {
            get
            {
                return attachmentStepTable;
            }
            set
            {
                if (attachmentStepTable != value)
                {
                    attachmentStepTable = value;
                    OnPropertyChanged("AttachmentStepTable");
                }
            }
        }

        public object DeepClone()
        {
            var retData = new ToothAttachmentTable();
            retData.ToothNum = this.ToothNum.Clone() as string;
            retData.ToothFDINum = this.ToothFDINum.Clone() as string;
            // A new list is made, but it holds the same AttachmentStepTable instances as the
            // source rather than copies from their DeepClone, so an edit to an entry shows through
            // both tables.
            retData.AttachmentStepTable = this.attachmentStepTable == null ? null : new List<AttachmentStepTable>(this.attachmentStepTable);
            return retData;
        }
    }
}
