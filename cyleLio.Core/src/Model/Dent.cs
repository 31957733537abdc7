/*
 * Holds a full dental model: upper and lower Arch, upper and lower Gingiva, a local frame
 * (Position plus three axes), Wala points and widget records, and reads and writes all of it as
 * XML. Setting an arch or gingiva hooks its events, so changes inside it are raised again as Dent
 * events together with property-change notices. Teeth share one 0–31 index scale: an upper tooth's
 * index is its list position, and a lower tooth's index is its list position plus 16. The static
 * range tests split that scale into upper/lower and left/right quarters. There are two XML
 * readers: one walks an XElement and passes data to the arches' own ReadXml, the other follows the
 * IXmlSerializable contract and mirrors WriteXml.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.Core.Helpers;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// Besides its instance state, the class keeps four curve/UV strings in static fields, so every
    /// Dent reads and writes the same values.
    /// </summary>
    [Serializable]
    public class Dent : ModelBase, IDentalObject, IXmlSerializable, ICloneable, IIdObject, INamedObject
    {
        /// <summary>
        /// Fixed slot counts per arch. Lower indexes start at UpperCount whatever the actual number
        /// of upper teeth, so ToothCount is 32.
        /// </summary>
        public static readonly int UpperCount = 16;
        public static readonly int LowerCount = 16;
        public static readonly int ToothCount = UpperCount + LowerCount;

        #region 字段
        /// <summary>
        /// Created on the first read of WalaList, so the property getter never returns null.
        /// </summary>
        private List<Point3D> walaList;

        /// <summary>
        /// Readonly and initialised here, so WidgetInfos is never null and readers only ever add to
        /// it.
        /// </summary>
        private readonly IList<WidgetInfo> widgetInfos = new List<WidgetInfo>();

        private string id;
        private string name;
        private Arch upperMandible;
        private Arch lowerMandible;
        private Gingiva upperGingiva;
        private Gingiva lowerGingiva;
        private List<int> toothLackedIndexes;

        /// <summary>
        /// The defaults give an identity frame: origin and unit axes, which WriteXml writes out
        /// unless they are replaced.
        /// </summary>
        private Point3D position = Point3D.Origin;
        private Vector3D axisX = Vector3D.AxisX;
        private Vector3D axisY = Vector3D.AxisY;
        private Vector3D axisZ = Vector3D.AxisZ;

        #endregion
        #region 序列化相关
        /// <summary>
        /// No schema is provided; returning null is what IXmlSerializable expects.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the optional Widgets element written by WriteAppendedObjects and appends one
        /// WidgetInfo per Item. WidgetInfos is not cleared first, so reading twice into the same
        /// Dent adds the entries twice. If the current node is not Widgets, nothing is consumed.
        /// </summary>
        protected virtual void ReadAppendedObjects(XmlReader reader)
        {
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Widgets")
            {
                // An empty list comes out as <Widgets />, which has no end tag, so a single Read
                // consumes it.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }
                reader.ReadStartElement();
                while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Item")
                {
                    // All widget data sits in attributes; a missing Type or Id yields null.
                    var widgetInfo = new WidgetInfo(reader["Type"], reader["Id"], null);

                    // IsLower is written only when true, so a missing attribute leaves the default
                    // false. Boolean.Parse accepts the "True" the writer emits and throws on text
                    // it cannot parse.
                    if (reader["IsLower"] != null)
                    {
                        widgetInfo.IsLower = Boolean.Parse(reader["IsLower"]);
                    }

                    var transformation = reader["Transformation"];

                    if (transformation == null)
                    {
                        widgetInfo.Transformation = null;
                    }
                    else
                    {
                        // The values are split on ',' or '|' and parsed with the invariant culture;
                        // a 4x4 matrix from TransformationToString gives 16 values.
                        var elements = transformation.Split(new char[] { ',', '|' }).Select(s => Convert.ToDouble(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
                        widgetInfo.Transformation = new Transformation(elements);
                    }

                    WidgetInfos.Add(widgetInfo);
                    // Item carries no children, so one Read moves past it to the next Item or to
                    // the closing Widgets tag.
                    reader.Read();
                }
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Flattens the matrix row by row, walking each dimension from its lower bound to its
        /// inclusive upper bound (hence &lt;=). Values are joined with commas in the invariant
        /// culture, so the decimal separator is always '.'. A 4x4 identity gives "1,0,0,0,0,1,..."
        /// with 16 values, which ReadAppendedObjects splits and passes back to the Transformation
        /// constructor in the same order.
        /// </summary>
        public static string TransformationToString(Transformation transformation)
        {
            var list = new List<double>();
            double[,] matrix = transformation.Matrix;
            int length = matrix.GetUpperBound(0);
            int length2 = matrix.GetUpperBound(1);
            for (int i = matrix.GetLowerBound(0); i <= length; i++)
            {
                for (int j = matrix.GetLowerBound(1); j <= length2; j++)
                {
                    double item = matrix[i, j];
                    list.Add(item);
                }
            }

            return String.Join(",", list.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Writes Widgets after all other Dent content, one Item per WidgetInfo. Type and Id are
        /// always written; IsLower and Transformation are written only when set. WidgetInfos is
        /// never null, so the element is written even when empty, and XmlWriter then closes it as
        /// &lt;Widgets /&gt;.
        /// </summary>
        protected virtual void WriteAppendedObjects(XmlWriter writer)
        {
            if (WidgetInfos != null)
            {
                writer.WriteStartElement("Widgets");
                foreach (WidgetInfo widget in WidgetInfos)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Type", widget.Type);
                    writer.WriteAttributeString("Id", widget.Id);
                    if (widget.IsLower)
                    {
                        writer.WriteAttributeString("IsLower", true.ToString());
                    }
                    if (widget.Transformation != null)
                    {
                        writer.WriteAttributeString("Transformation", TransformationToString(widget.Transformation));
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Loads data from an already parsed tree. Only attributes that are present are applied, so
        /// absent ones keep their current values. Gingiva and widget data are not read by this
        /// overload, and a null element returns without any change.
        /// </summary>
        public void ReadXml(XElement element, bool isNewSurface = false)
        {
            if (element == null)
                return;

            if (element.HasAttributes)
            {
                var att = element.Attribute("Id");
                if (att != null)
                    Id = att.Value;
                att = element.Attribute("Name");
                if (att != null)
                    Name = att.Value;
                att = element.Attribute("Position");
                if (att != null)
                    Position = Point3DExtensions.Parse(att.Value);
                att = element.Attribute("AxisX");
                if (att != null)
                    AxisX = Vector3DExtensions.Parse(att.Value);
                att = element.Attribute("AxisY");
                if (att != null)
                    AxisY = Vector3DExtensions.Parse(att.Value);
                att = element.Attribute("AxisZ");
                if (att != null)
                    AxisZ = Vector3DExtensions.Parse(att.Value);
                att = element.Attribute("UpperArchCurve");
                if (att != null)
                    UpperArchCurve = att.Value;
                att = element.Attribute("LowerArchCurve");
                if (att != null)
                    LowerArchCurve = att.Value;
                att = element.Attribute("UpperGingivaUV");
                if (att != null)
                    UpperGingivaUV = att.Value;
                att = element.Attribute("LowerGingivaUV");
                if (att != null)
                    LowerGingivaUV = att.Value;
            }

            if (element.HasElements)
            {
                var item = element.Element("UpperMandible");
                if (item != null && item.HasElements)
                {
                    // The arch data is expected one level down, in an Arch element under the
                    // wrapper; without it the existing arch is left as it is.
                    var archElement = item.Element("Arch");
                    if (archElement != null)
                    {
                        // An existing arch is updated in place, so its event subscriptions stay. A
                        // new arch is created only when none is set, and the setter then hooks its
                        // events; isNewSurface is passed straight to Arch.ReadXml.
                        if (UpperMandible == null)
                            UpperMandible = new Arch();
                        UpperMandible.ReadXml(archElement, isNewSurface);
                    }
                }

                item = element.Element("LowerMandible");
                if (item != null && item.HasElements)
                {
                    var archElement = item.Element("Arch");
                    if (archElement != null)
                    {
                        if (LowerMandible == null)
                            LowerMandible = new Arch();
                        LowerMandible.ReadXml(archElement, isNewSurface);
                    }
                }

                // Points are appended to WalaList rather than replacing it, so earlier points
                // remain. Point3D elements without a Value attribute are skipped.
                item = element.Element("WalaList");
                if (item != null && item.HasElements)
                {
                    var elements = item.Elements("Point3D").Select(t => t);
                    if (elements != null)
                    {
                        if (WalaList == null)
                        {
                            WalaList = new List<Point3D>();
                        }
                        foreach (var xElement in elements)
                        {
                            var attribute = xElement.Attribute("Value");
                            if (attribute != null)
                            {
                                WalaList.Add(Point3DExtensions.Parse(attribute.Value));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the shape WriteXml produces. Child elements are checked one at a time in a fixed
        /// order (upper arch, lower arch, upper gum, lower gum, Wala points, widgets), so any other order leaves
        /// an element unread and the closing ReadEndElement throws.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // The root name must match what the helper returns for the runtime type; otherwise the
            // reader is not moved and nothing is read.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(GetType()))
            {
                // Attributes are read while the reader sits on the start tag, before
                // ReadStartElement moves past it.
                var att = reader["Id"];
                if (att != null)
                    Id = att;
                att = reader["Name"];
                if (att != null)
                    Name = att;
                att = reader["Position"];
                if (att != null)
                    Position = Point3DExtensions.Parse(att);
                att = reader["AxisX"];
                if (att != null)
                    AxisX = Vector3DExtensions.Parse(att);
                att = reader["AxisY"];
                if (att != null)
                    AxisY = Vector3DExtensions.Parse(att);
                att = reader["AxisZ"];
                if (att != null)
                    AxisZ = Vector3DExtensions.Parse(att);
                // These four assign static properties, so reading one Dent changes the values seen
                // by every other Dent.
                att = reader["UpperArchCurve"];
                if (att != null)
                    UpperArchCurve = att;
                att = reader["LowerArchCurve"];
                if (att != null)
                    LowerArchCurve = att;
                att = reader["UpperGingivaUV"];
                if (att != null)
                    UpperGingivaUV = att;
                att = reader["LowerGingivaUV"];
                if (att != null)
                    LowerGingivaUV = att;
                
                // A self-closing root has no children and no end tag, so Read consumes it and the
                // method ends.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }

                reader.ReadStartElement();

                XmlSerializer serializer = null;

                // Each section is a wrapper element around the serializer's own root element.
                // ReadStartElement enters the wrapper, Deserialize consumes the inner element, and
                // ReadEndElement closes the wrapper. Assigning through the property moves the
                // event subscriptions to the new object.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperMandible")
                {
                    serializer = new XmlSerializer(typeof(Arch));
                    reader.ReadStartElement();
                    UpperMandible = (Arch)serializer.Deserialize(reader);
                    reader.ReadEndElement();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerMandible")
                {
                    serializer = new XmlSerializer(typeof(Arch));
                    reader.ReadStartElement();
                    LowerMandible = (Arch)serializer.Deserialize(reader);
                    reader.ReadEndElement();
                }

                // The gingivae follow the same wrapper pattern, using a Gingiva serializer.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperGingiva")
                {
                    serializer = new XmlSerializer(typeof(Gingiva));
                    reader.ReadStartElement();
                    UpperGingiva = (Gingiva)serializer.Deserialize(reader);
                    reader.ReadEndElement();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerGingiva")
                {
                    serializer = new XmlSerializer(typeof(Gingiva));
                    reader.ReadStartElement();
                    LowerGingiva = (Gingiva)serializer.Deserialize(reader);
                    reader.ReadEndElement();
                }
                // XNode.ReadFrom consumes the whole WalaList subtree and leaves the reader on the
                // following node, so no separate end-tag read is needed.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "WalaList")
                {
                    // Points are appended as in ReadXml(XElement).
                    foreach (var point in ((XElement)XNode.ReadFrom(reader)).Elements("Point3D"))
                    {
                        var attribute = point.Attribute("Value");
                        if (attribute != null)
                            WalaList.Add(Point3DExtensions.Parse(attribute.Value));
                    }
                }
                // Widgets, if present, must come last; the final ReadEndElement then closes the
                // Dent element.
                ReadAppendedObjects(reader);
                reader.ReadEndElement();
            }
        }
        /// <summary>
        /// Writes only attributes and children; the enclosing element comes from the caller, as
        /// IXmlSerializable requires. All attributes must be written before the first child
        /// element, because an XmlWriter cannot add attributes once element content has started.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Id != null)
                writer.WriteAttributeString("Id", Id);
            if (Name != null)
                writer.WriteAttributeString("Name", Name);
            if (Position != null)
                writer.WriteAttributeString("Position", Point3DExtensions.ToString(Position));
            if (AxisX != null)
                writer.WriteAttributeString("AxisX", Vector3DExtensions.ToString(AxisX));
            if (AxisY != null)
                writer.WriteAttributeString("AxisY", Vector3DExtensions.ToString(AxisY));
            if (AxisZ != null)
                writer.WriteAttributeString("AxisZ", Vector3DExtensions.ToString(AxisZ));
            // Null or empty strings are skipped, so the statics' default empty value produces no
            // attribute.
            if (!string.IsNullOrEmpty(UpperArchCurve))
                writer.WriteAttributeString("UpperArchCurve", UpperArchCurve);
            if (!string.IsNullOrEmpty(LowerArchCurve))
                writer.WriteAttributeString("LowerArchCurve", LowerArchCurve);
            if (!string.IsNullOrEmpty(UpperGingivaUV))
                writer.WriteAttributeString("UpperGingivaUV", UpperGingivaUV);
            if (!string.IsNullOrEmpty(LowerGingivaUV))
                writer.WriteAttributeString("LowerGingivaUV", LowerGingivaUV);

            XmlSerializer serializer = null;

            // Each part that is set gets wrapped in a named element around the XmlSerializer
            // output, in the order ReadXml(XmlReader) expects: arches, gingivae, Wala points,
            // widgets.
            if (UpperMandible != null)
            {
                serializer = new XmlSerializer(typeof(Arch));
                writer.WriteStartElement("UpperMandible");
                serializer.Serialize(writer, UpperMandible);
                writer.WriteEndElement();
            }
            if (LowerMandible != null)
            {
                serializer = new XmlSerializer(typeof(Arch));
                writer.WriteStartElement("LowerMandible");
                serializer.Serialize(writer, LowerMandible);
                writer.WriteEndElement();
            }
            if (UpperGingiva != null)
            {
                serializer = new XmlSerializer(typeof(Gingiva));
                writer.WriteStartElement("UpperGingiva");
                serializer.Serialize(writer, UpperGingiva);
                writer.WriteEndElement();
            }
            if (LowerGingiva != null)
            {
                serializer = new XmlSerializer(typeof(Gingiva));
                writer.WriteStartElement("LowerGingiva");
                serializer.Serialize(writer, LowerGingiva);
                writer.WriteEndElement();
            }
            // An empty list writes nothing, and the reader treats that the same as a missing list.
            if (WalaList != null && WalaList.Count > 0)
            {
                writer.WriteStartElement("WalaList");
                foreach (var item in WalaList)
                {
                    writer.WriteStartElement("Point3D");
                    writer.WriteAttributeString("Value", "" + Point3DExtensions.ToString(item));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            WriteAppendedObjects(writer);

        }

        #endregion

        #region 事件

        /// <summary>
        /// These events are raised again from the arches and gingivae currently assigned; handlers
        /// receive this Dent as the sender, not the inner object.
        /// </summary>
        public event ArchModifiedEventHandler ArchModified;
        public event ToothAddedEventHandler ToothAdded;
        public event ToothRemovedEventHandler ToothRemoved;
        public event ToothModifiedEventHandler ToothModified;

        public event GingivaModifiedEventHandler GingivaModified;

        #endregion
        #region 属性
        /// <summary>
        /// Only this assembly or derived types can set the Id; the XML readers set it from the Id
        /// attribute. Unlike Name, a change raises no PropertyChanged.
        /// </summary>
        public string Id
        {
            get { return id; }
            protected internal set { id = value; }
        }

        /// <summary>
        /// PropertyChanged is raised only when the new value differs.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Replacing the arch first unhooks the three tooth events from the old arch, then hooks
        /// the new one, so a detached arch no longer raises events through this Dent. Assigning the
        /// same instance does nothing and raises no notice; assigning null only unhooks.
        /// </summary>
        public Arch UpperMandible
        {
            get { return upperMandible; }
            set
            {
                if (upperMandible != value)
                {
                    if (upperMandible != null)
                    {
                        upperMandible.ToothAdded -= arch_ToothAdded;
                        upperMandible.ToothRemoved -= arch_ToothRemoved;
                        upperMandible.ToothModified -= arch_ToothModified;
                    }

                    upperMandible = value;

                    if (upperMandible != null)
                    {
                        upperMandible.ToothAdded += arch_ToothAdded;
                        upperMandible.ToothRemoved += arch_ToothRemoved;
                        upperMandible.ToothModified += arch_ToothModified;
                    }

                    OnPropertyChanged("UpperMandible");
                }
            }
        }

        /// <summary>
        /// Same subscription swap as UpperMandible, with the same handlers, so handlers tell the
        /// two arches apart by the sender.
        /// </summary>
        public Arch LowerMandible
        {
            get { return lowerMandible; }
            set
            {
                if (lowerMandible != value)
                {
                    if (lowerMandible != null)
                    {
                        lowerMandible.ToothAdded -= arch_ToothAdded;
                        lowerMandible.ToothRemoved -= arch_ToothRemoved;
                        lowerMandible.ToothModified -= arch_ToothModified;
                    }

                    lowerMandible = value;

                    if (lowerMandible != null)
                    {
                        lowerMandible.ToothAdded += arch_ToothAdded;
                        lowerMandible.ToothRemoved += arch_ToothRemoved;
                        lowerMandible.ToothModified += arch_ToothModified;
                    }

                    OnPropertyChanged("LowerMandible");
                }
            }
        }

        /// <summary>
        /// Yields only the arches that are set: zero, one or two items, upper first.
        /// </summary>
        public virtual IEnumerable<Arch> Archs
        {
            get
            {
                if (UpperMandible != null)
                    yield return UpperMandible;
                if (LowerMandible != null)
                    yield return LowerMandible;
            }
        }

        /// <summary>
        /// Computed on every enumeration from both arches, upper teeth first. XmlIgnore keeps it
        /// out of XmlSerializer output, since the arches already carry the teeth.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<ToothBase> Teeth
        {
            get
            {
                if (UpperMandible != null && UpperMandible.Teeth != null)
                {
                    foreach (var tooth in UpperMandible.Teeth)
                    {
                        yield return tooth;
                    }
                }

                if (LowerMandible != null && LowerMandible.Teeth != null)
                {
                    foreach (var tooth in LowerMandible.Teeth)
                    {
                        yield return tooth;
                    }
                }
            }
        }

        /// <summary>
        /// The setter compares references, so changing the list in place raises no notice.
        /// </summary>
        public List<int> ToothLackedIndexes
        {
            get
            {
                return toothLackedIndexes;
            }
            set
            {
                if (toothLackedIndexes != value)
                {
                    toothLackedIndexes = value;
                    OnPropertyChanged("ToothLackedIndexes");
                }
            }
        }
        /// <summary>
        /// Same swap pattern as the arches, but only the Modified event is forwarded.
        /// </summary>
        public Gingiva UpperGingiva
        {
            get { return upperGingiva; }
            set
            {
                if (upperGingiva != value)
                {
                    if (upperGingiva != null)
                        upperGingiva.Modified -= gingiva_Modified;
                    upperGingiva = value;
                    if (upperGingiva != null)
                        upperGingiva.Modified += gingiva_Modified;

                    OnPropertyChanged("UpperGingiva");
                }
            }
        }

        public Gingiva LowerGingiva
        {
            get { return lowerGingiva; }
            set
            {
                if (lowerGingiva != value)
                {
                    if (lowerGingiva != null)
                        lowerGingiva.Modified -= gingiva_Modified;
                    lowerGingiva = value;
                    if (lowerGingiva != null)
                        lowerGingiva.Modified += gingiva_Modified;

                    OnPropertyChanged("LowerGingiva");
                }
            }
        }

        /// <summary>
        /// Get-only property: callers can add or remove items but cannot replace the list.
        /// </summary>
        public IList<WidgetInfo> WidgetInfos
        {
            get { return widgetInfos; }
        }
        #endregion
        #region 坐标系属性

        public Point3D Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        public Vector3D AxisX
        {
            get { return axisX; }
            set
            {
                if (axisX != value)
                {
                    axisX = value;
                    OnPropertyChanged("AxisX");
                }
            }
        }

        public Vector3D AxisY
        {
            get { return axisY; }
            set
            {
                if (axisY != value)
                {
                    axisY = value;
                    OnPropertyChanged("AxisY");
                }
            }
        }

        public Vector3D AxisZ
        {
            get { return axisZ; }
            set
            {
                if (axisZ != value)
                {
                    axisZ = value;
                    OnPropertyChanged("AxisZ");
                }
            }
        }

        /// <summary>
        /// The getter recreates the list after a null assignment, so callers never see null. The
        /// setter's notice fires only for a different list instance.
        /// </summary>
        public List<Point3D> WalaList
        {
            get
            {
                if (walaList == null)
                {
                    walaList = new List<Point3D>();
                }

                return walaList;
            }
            set
            {
                if (walaList != value)
                {
                    walaList = value;
                    OnPropertyChanged("WalaList");
                }
            }
        }

        /// <summary>
        /// Static backing fields hold one value per process, shared by all Dent instances. They
        /// default to empty, which makes WriteXml leave them out.
        /// </summary>
        private static string upperArchCurve = string.Empty;
        public static string UpperArchCurve
        {
            get { return upperArchCurve; }
            set
            {
                upperArchCurve = value;
            }
        }
        private static string lowerArchCurve = string.Empty;
        public static string LowerArchCurve
        {
            get { return lowerArchCurve; }
            set
            {
                lowerArchCurve = value;
            }
        }
        private static string upperGingivaUV = string.Empty;
        public static string UpperGingivaUV
        {
            get { return upperGingivaUV; }
            set
            {
                upperGingivaUV = value;
            }
        }
        private static string lowerGingivaUV = string.Empty;
        public static string LowerGingivaUV
        {
            get { return lowerGingivaUV; }
            set
            {
                lowerGingivaUV = value;
            }
        }
        #endregion
        #region 构造函数

        public Dent()
        {
        }

        #endregion
        #region 私有方法

        /// <summary>
        /// A forwarded tooth event raises the tooth-level event first, then ArchModified for the
        /// sending arch. The cast to Arch holds because only arch events are wired to these
        /// handlers.
        /// </summary>
        private void arch_ToothAdded(object sender, ToothAddedEventArgs args)
        {
            OnToothAdded(args.Tooth);
            OnArchModified((Arch)sender);
        }

        private void arch_ToothRemoved(object sender, ToothRemovedEventArgs args)
        {
            OnToothRemoved(args.Tooth);
            OnArchModified((Arch)sender);
        }

        private void arch_ToothModified(object sender, ToothModifiedEventArgs args)
        {
            OnToothModified(args.Tooth);
            OnArchModified((Arch)sender);
        }

        /// <summary>
        /// Gingiva changes are forwarded without an ArchModified.
        /// </summary>
        private void gingiva_Modified(object sender, DentalObjectModifiedEventArgs args)
        {
            OnGingivaModified((Gingiva)sender);
        }

        #endregion

        #region 受保护方法
        // Methods
        protected void OnArchModified(Arch arch)
        {
            if (ArchModified != null)
            {
                ArchModified(this, new ArchModifiedEventArgs(arch));
            }
        }

        /// <summary>
        /// Also raises PropertyChanged for Teeth, because that sequence is computed from the arches
        /// and changes when one of them gains or loses a tooth.
        /// </summary>
        protected void OnToothAdded(ToothBase tooth)
        {
            if (ToothAdded != null)
            {
                ToothAdded(this, new ToothAddedEventArgs(tooth));
            }
            OnPropertyChanged("Teeth");
        }

        protected void OnToothRemoved(ToothBase tooth)
        {
            if (ToothRemoved != null)
            {
                ToothRemoved(this, new ToothRemovedEventArgs(tooth));
            }
            OnPropertyChanged("Teeth");
        }

        /// <summary>
        /// Unlike add and remove, this raises no Teeth property notice.
        /// </summary>
        protected void OnToothModified(ToothBase tooth)
        {
            if (ToothModified != null)
            {
                ToothModified(this, new ToothModifiedEventArgs(tooth));
            }
        }

        protected void OnGingivaModified(Gingiva gingiva)
        {
            if (GingivaModified != null)
            {
                GingivaModified(this, new GingivaModifiedEventArgs(gingiva));
            }
        }

        #endregion

        #region 公用方法——Teeth

        /// <summary>
        /// Looks in the upper arch first and returns the list position if found. Otherwise it
        /// returns the lower position plus UpperCount, so the third lower tooth gives 2 + 16 = 18.
        /// Returns -1 when the tooth is in neither arch or both arches are missing.
        /// </summary>
        public int GetToothIndex(ToothBase tooth)
        {
            int index = -1;

            if (UpperMandible != null && UpperMandible.Teeth != null)
                index = UpperMandible.Teeth.IndexOf(tooth);

            if (index >= 0)
                return index;

            if (LowerMandible != null && LowerMandible.Teeth != null)
                index = LowerMandible.Teeth.IndexOf(tooth);
            if (index >= 0)
                return index + UpperCount;

            return index;
        }

        /// <summary>
        /// Uses the same numbering, matched by Id. The first match wins, null entries are skipped,
        /// and -1 means no tooth has that Id.
        /// </summary>
        public int GetToothIndex(String toothId)
        {
            if (UpperMandible != null && UpperMandible.Teeth != null)
            {
                for (int i = 0; i < UpperMandible.Teeth.Count; i++)
                {
                    var tooth = UpperMandible.Teeth[i];
                    if (tooth != null && tooth.Id == toothId)
                        return i;
                }
            }
            if (LowerMandible != null && LowerMandible.Teeth != null)
            {
                for (int i = 0; i < LowerMandible.Teeth.Count; i++)
                {
                    var tooth = LowerMandible.Teeth[i];
                    if (tooth != null && tooth.Id == toothId)
                        return i + UpperCount;
                }
            }
            return -1;
        }

        /// <summary>
        /// These lookups need the arch they touch and its Teeth list to be set; GetIsLeft and
        /// GetIsRight touch both arches.
        /// </summary>
        public bool GetIsUpper(ToothBase tooth)
        {
            return UpperMandible.Teeth.Contains(tooth);
        }
        public bool GetIsLower(ToothBase tooth)
        {
            return LowerMandible.Teeth.Contains(tooth);
        }
        /// <summary>
        /// Left means the first half of the upper arch or the second half of the lower arch, and
        /// right is the reverse. This agrees with the static ranges, where upper 0–7 and lower
        /// 24–31 count as left.
        /// </summary>
        public bool GetIsLeft(ToothBase tooth)
        {
            return (UpperMandible.Teeth.Contains(tooth) && UpperMandible.GetIsInFirstHalf(tooth)) || (LowerMandible.Teeth.Contains(tooth) && !LowerMandible.GetIsInFirstHalf(tooth));
        }
        public bool GetIsRight(ToothBase tooth)
        {
            return (UpperMandible.Teeth.Contains(tooth) && !UpperMandible.GetIsInFirstHalf(tooth)) || (LowerMandible.Teeth.Contains(tooth) && LowerMandible.GetIsInFirstHalf(tooth));
        }

        /// <summary>
        /// Finds the tooth by Id among all teeth. No match throws Exception, and more than one
        /// tooth with that Id makes SingleOrDefault throw InvalidOperationException.
        /// </summary>
        public bool GetToothIsUpper(String toothId)
        {
            var tooth = Teeth.SingleOrDefault(t => t.Id == toothId);

            if (tooth == null)
                throw new Exception("Tooth is not in this Dent!");

            return GetIsUpper(tooth);
        }

        public bool GetToothIsLower(String toothId)
        {
            var tooth = Teeth.SingleOrDefault(t => t.Id == toothId);

            if (tooth == null)
                throw new Exception("Tooth is not in this Dent!");

            return GetIsLower(tooth);
        }

        public bool GetToothIsLeft(String toothId)
        {
            var tooth = Teeth.SingleOrDefault(t => t.Id == toothId);

            if (tooth == null)
                throw new Exception("Tooth is not in this Dent!");

            return GetIsLeft(tooth);
        }

        public bool GetToothIsRight(String toothId)
        {
            var tooth = Teeth.SingleOrDefault(t => t.Id == toothId);

            if (tooth == null)
                throw new Exception("Tooth is not in this Dent!");

            return GetIsRight(tooth);
        }

        /// <summary>
        /// Static tests on the 0–31 scale: upper left is 0–7, upper right 8–15, lower right 16–23
        /// and lower left 24–31. For example, 18 is both lower and right, and values outside 0–31
        /// are neither upper nor lower.
        /// </summary>
        public static bool GetToothIsUpperLeft(int index)
        {
            return index >= 0 && index < 8;
        }
        public static bool GetToothIsUpperRight(int index)
        {
            return index >= 8 && index < 16;
        }
        public static bool GetToothIsLowerLeft(int index)
        {
            return index >= 24 && index < 32;
        }
        public static bool GetToothIsLowerRight(int index)
        {
            return index >= 16 && index < 24;
        }
        public static bool GetToothIsUpper(int index)
        {
            return index >= 0 && index < UpperCount;
        }
        public static bool GetToothIsLower(int index)
        {
            return index >= UpperCount && index < ToothCount;
        }
        public static bool GetToothIsLeft(int index)
        {
            return GetToothIsUpperLeft(index) || GetToothIsLowerLeft(index);
        }
        public static bool GetToothIsRight(int index)
        {
            return GetToothIsUpperRight(index) || GetToothIsLowerRight(index);
        }
        #endregion

        #region ICloneable 成员

        /// <summary>
        /// Builds a new Dent with the same Name and with clones of the arches, gingivae, position
        /// and axes; the clone's setters hook events on the cloned parts. Id, Wala points, widgets
        /// and ToothLackedIndexes are not copied, so the clone starts with their defaults. The
        /// static strings are shared in any case.
        /// </summary>
        public virtual object Clone()
        {
            var ret = new Dent()
            {
                Name = this.Name,
            };

            if (UpperMandible != null)
                ret.UpperMandible = (Arch)UpperMandible.Clone();
            if (LowerMandible != null)
                ret.LowerMandible = (Arch)LowerMandible.Clone();
            if (UpperGingiva != null)
                ret.UpperGingiva = (Gingiva)UpperGingiva.Clone();
            if (LowerGingiva != null)
                ret.LowerGingiva = (Gingiva)LowerGingiva.Clone();

            if (this.Position != null)
                ret.Position = (Point3D)this.Position.Clone();
            if (this.AxisX != null)
                ret.AxisX = (Vector3D)this.AxisX.Clone();
            if (this.AxisY != null)
                ret.AxisY = (Vector3D)this.AxisY.Clone();
            if (this.AxisZ != null)
                ret.AxisZ = (Vector3D)this.AxisZ.Clone();

            return ret;
        }

        #endregion
    }

    /// <summary>
    /// Holds one widget record: Type and Id, an optional Transformation and the IsLower flag. Dent
    /// writes each one as an Item element made only of attributes.
    /// </summary>
    [Serializable]
    public class WidgetInfo
    {
        public string Type
        {
            get;
            set;
        }
        public string Id
        {
            get;
            set;
        }
        public Transformation Transformation
        {
            get;
            set;
        }
        public bool IsLower
        {
            get;
            set;
        }
        public WidgetInfo()
        {
        }

        /// <summary>
        /// Transformation may be left null; then no Transformation attribute is written, and the
        /// reader restores null.
        /// </summary>
        public WidgetInfo(string type, string id, Transformation transformation = null)
        {
            this.Type = type;
            this.Id = id;
            this.Transformation = transformation;
        }
    }
}
