/*
 * Holds a cut value, two distances and a Vector3D for a pair of teeth named by ToothNum and
 * ToothNextNum, and reads and writes them as attributes of a single XML element. XmlSerializer
 * calls ReadXml(XmlReader), which loads the whole element and hands it to ReadXml(XElement).
 * WriteXml writes the same six attribute names back. DeepClone gives a copy whose vector can be
 * changed without touching the original.
 */
using cymeTo.Core.Extensions;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    public class RemovalAmountModel : IXmlSerializable
    {
        private string toothNum;

        public string ToothNum
        {
            get { return toothNum; }
            set
            {
                // Setters only store the value; no change notification is raised by this class.
                if (toothNum != value)
                {
                    toothNum = value;
                }
            }
        }
        private string toothNextNum;

        public string ToothNextNum
        {
            get { return toothNextNum; }
            set
            {
                if (toothNextNum != value)
                {
                    toothNextNum = value;
                }
            }
        }
        private double cutValue;

        public double CutValue
        {
            get { return cutValue; }
            set
            {
                if (cutValue != value)
                {
                    cutValue = value;
                }
            }
        }
        private double distance;

        public double Distance
        {
            get { return distance; }
            set
            {
                if (distance != value)
                {
                    distance = value;
                }
            }
        }
        private double distanceNext;

        public double DistanceNext
        {
            get { return distanceNext; }
            set
            {
                if (distanceNext != value)
                {
                    distanceNext = value;
                }
            }
        }
        private Vector3D vec;

        public Vector3D Vec
        {
            get { return vec; }
            set
            {
                if (vec != value)
                {
                    vec = value;
                }
            }
        }
        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(XmlReader reader)
        {
            // Moves past whitespace and declarations to the element. XNode.ReadFrom then reads the
            // whole element, children included, and leaves the reader after it, as XmlSerializer
            // expects of ReadXml.
            reader.MoveToContent();
            ReadXml((XElement)XNode.ReadFrom(reader));
        }
        public void ReadXml(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // Each attribute is applied only when present; a missing one leaves the current value.
            if (element.HasAttributes)
            {
                XAttribute att = element.Attribute("ToothNum");
                if (att != null)
                {
                    ToothNum = att.Value;
                }

                att = element.Attribute("ToothNextNum");
                if (att != null)
                {
                    ToothNextNum = att.Value;
                }

                att = element.Attribute("CutValue");
                if (att != null)
                {
                    CutValue = att.Value.ToDouble();
                }

                att = element.Attribute("Distance");
                if (att != null)
                {
                    Distance = att.Value.ToDouble();
                }

                att = element.Attribute("DistanceNext");
                if (att != null)
                {
                    DistanceNext = att.Value.ToDouble();
                }

                att = element.Attribute("Vec");
                if (att != null)
                {
                    // Read with the parser that matches Vector3DExtensions.ToString in WriteXml.
                    Vec = Vector3DExtensions.Parse(att.Value);
                }
            }
        }
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("ToothNum", ToothNum);
            writer.WriteAttributeString("ToothNextNum", ToothNextNum);
            // Numbers use the invariant culture, so 1.5 is written as '1.5' even on a machine
            // whose culture uses a comma as decimal separator.
            writer.WriteAttributeString("CutValue", CutValue.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Distance", Distance.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("DistanceNext", DistanceNext.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Vec", Vector3DExtensions.ToString(Vec));
        }

        #endregion
        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <returns></returns>
        public RemovalAmountModel DeepClone()
        {
            // ToothNum, ToothNextNum and Vec must be non-null, since members are called on each of
            // them. string.Clone returns the same immutable string, while Vec is rebuilt from its
            // components so the copy gets its own vector object.
            return new RemovalAmountModel()
            {
                ToothNum = ToothNum.Clone() as string,
                ToothNextNum = ToothNextNum.Clone() as string,
                CutValue = CutValue,
                Distance = Distance,
                DistanceNext = DistanceNext,
                Vec = new Vector3D(Vec.X, Vec.Y, Vec.Z)
            };

        }
    }
}
