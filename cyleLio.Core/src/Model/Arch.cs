/*
 * Holds an ordered arch of teeth, where null entries keep empty positions, plus an optional list
 * of arc points, and answers position queries over that order. Changes to the Teeth collection
 * become ToothAdded and ToothRemoved events, and while a tooth is in the collection its Modified
 * event is relayed as ToothModified. There are two read paths. ReadXml(XElement) picks the tooth
 * class from the child element name, while ReadXml(XmlReader) reads the layout WriteXml produces,
 * where each Item carries the concrete type's assembly-qualified name and is handed to an
 * XmlSerializer for that type. Both read methods append to the existing Teeth and ArcPoints rather
 * than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    /// <summary>
    ///  牙弓 - 能唯一标识虚拟牙（膺冠）的数量和顺序，　示例：No.1 No.2 ... No.32　No.33 No.34 ... No.２
    /// </summary>
    [Serializable]
    public class Arch : ModelBase, IDentalObject, IXmlSerializable, ICloneable, IIdObject, INamedObject
    {
        #region IXmlSerializable 成员

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is supplied; the layout is defined by WriteXml and the two ReadXml
            // methods.
            return null;
        }

        /// <summary>
        /// Reads the element-based layout: Id and Name attributes, then Item children in order,
        /// then an ArcPoints element. Missing attributes leave the current values, so a new Arch
        /// keeps its constructor-generated Id when the element has none.
        /// </summary>
        public void ReadXml(XElement element, bool isNewSurface = false)
        {
            if (element == null)
                return;

            if (element.HasAttributes)
            {
                var attr = element.Attribute("Id");
                if (attr != null)
                    this.Id = attr.Value;

                attr = element.Attribute("Name");
                if (attr != null)
                    this.Name = attr.Value;
            }

            if (element.HasElements)
            {
                var elements = element.Elements("Item").Select(t => t);
                if (elements != null)
                {
                    foreach (var ele in elements)
                    {
                        if (ele.HasAttributes)
                        {
                            var attr = ele.Attribute("IsNull");
                            // An Item marked IsNull adds a null slot so later teeth keep their
                            // positions; bool.Parse accepts True or False in any letter case and
                            // throws on other text.
                            if (attr != null && bool.Parse(attr.Value))
                            {
                                this.Teeth.Add(null);
                                continue;
                            }
                        }

                        if (ele.HasElements)
                        {
                            var tEle = ele.Element("Teen");
                            var pEle = ele.Element("Pontic");
                            var oEle = ele.Element("Tooth");

                            // Only one child is used, checked in the order Teen, Pontic, Tooth,
                            // and only Tooth receives isNewSurface. An Item with none of these
                            // children adds nothing, which shifts the positions of the teeth after
                            // it.
                            if (tEle != null)
                            {
                                var tt = new Teen();
                                tt.ReadXml(tEle, false);
                                this.Teeth.Add(tt);
                            }
                            else if (pEle != null)
                            {
                                var pp = new Pontic();
                                pp.ReadXml(pEle, false);
                                this.Teeth.Add(pp);
                            }
                            else if (oEle != null)
                            {
                                var tt = new Tooth();
                                tt.ReadXml(oEle, isNewSurface);
                                this.Teeth.Add(tt);
                            }
                        }
                    }
                }

                var arcPointsEle = element.Element("ArcPoints");
                if (arcPointsEle != null)
                {
                    if (arcPointsEle.HasElements)
                    {
                        elements = arcPointsEle.Elements("Point3D").Select(t => t);
                        if (elements != null)
                        {
                            // The list is created lazily, so ArcPoints stays null when the element
                            // has no Point3D children.
                            if (this.ArcPoints == null)
                                this.ArcPoints = new List<Point3D>();

                            foreach (var ele in elements)
                            {
                                var attr = ele.Attribute("Value");
                                if (attr != null)
                                    this.ArcPoints.Add(Point3DExtensions.Parse(attr.Value));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the layout WriteXml emits. If the reader is not on an element whose name is the
        /// root the helper gives for Arch, nothing is consumed; otherwise the reader ends just past
        /// the closing Arch tag.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (reader.MoveToContent() == System.Xml.XmlNodeType.Element && (reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(typeof(Arch))))
            {
                //读取Arch元素的属性
                var attr = reader["Id"];
                if(attr != null)
                    this.Id = attr;
                attr = reader["Name"];
                if (attr != null)
                    this.Name = attr;

                //读取Item元素
                if (reader.IsEmptyElement)
                {
                    // An empty Arch element has no children and no end tag, so one Read moves past
                    // it and ArcPoints is left untouched.
                    reader.Read(); // Advance the reader
                    return;
                }
                else
                {
                    // Moves inside the Arch element; MoveToContent in the loop skips whitespace
                    // and comments before each Item.
                    reader.ReadStartElement();
                    while (reader.MoveToContent() == System.Xml.XmlNodeType.Element && (reader.LocalName == "Item"))
                    {
                        // WriteXml emits null slots as empty Item elements carrying only IsNull,
                        // so a single Read passes the whole Item.
                        if (reader["IsNull"] != null && bool.Parse(reader["IsNull"]))
                        {
                            this.Teeth.Add(null);
                            reader.Read();
                            continue;
                        }

                        ToothBase tooth;
                        // The concrete class comes from the AssemblyQualifiedName attribute and
                        // must derive from ToothBase; an unresolvable or unrelated type stops the
                        // read with an XmlException.
                        var toothType = Type.GetType(reader["AssemblyQualifiedName"]);
                        if (toothType == null || !typeof(ToothBase).IsAssignableFrom(toothType))
                            throw new System.Xml.XmlException("Item type is not a tooth type.");
                        XmlSerializer xs = new XmlSerializer(toothType);
                        // Now read the inner xml of the element into an xml serializer
                        
                        reader.ReadStartElement();
                        tooth = (ToothBase)xs.Deserialize(reader);
                        reader.ReadEndElement();

                        this.Teeth.Add((ToothBase)tooth);
                    }

                }
                //读取弓底线各点
                if (reader.MoveToContent() == System.Xml.XmlNodeType.Element && (reader.LocalName == "ArcPoints"))
                {
                    // An empty ArcPoints element leaves ArcPoints as it was, so a list written
                    // with no points reads back as null on a new Arch.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }else{
                        reader.ReadStartElement();
                        while (reader.MoveToContent() == System.Xml.XmlNodeType.Element && (reader.LocalName == "Point3D"))
                        {
                            if (this.ArcPoints == null)
                                this.ArcPoints = new List<Point3D>();

                            attr = reader["Value"];
                            if (attr != null)
                                this.ArcPoints.Add(Point3DExtensions.Parse(attr));

                            // WriteXml writes each Point3D as an empty element holding only its
                            // Value attribute, so one Read consumes it.
                            if (reader.IsEmptyElement)
                            {
                                reader.Read(); // Advance the reader
                            }
                        }
                        reader.ReadEndElement();
                    }
                }
                // Consumes the closing Arch tag.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes only attributes and children; the caller, such as XmlSerializer, writes the
        /// enclosing element. Attributes must come before the first child element, so Id and Name
        /// are written first.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            if (this.Id != null)
                writer.WriteAttributeString("Id", this.Id);

            if(this.Name != null)
                writer.WriteAttributeString("Name", this.Name);

            foreach (var t in Teeth)
            {
                writer.WriteStartElement("Item");

                if (t == null)
                {
                    // Null slots are kept as IsNull items so positions survive a round trip
                    // through ReadXml.
                    writer.WriteAttributeString("IsNull", true.ToString());
                }
                else
                {
                    var type = t.GetType();
                    // The concrete type name lets ReadXml(XmlReader) rebuild the right subclass;
                    // renaming or moving a tooth class stops files already written from being
                    // read.
                    writer.WriteAttributeString("AssemblyQualifiedName", type.AssemblyQualifiedName);
                    var xs = new XmlSerializer(type);

                    xs.Serialize(writer, t);
                }

                writer.WriteEndElement();
            }

            // ArcPoints is written only when the list exists, even if it is empty.
            if (this.ArcPoints != null)
            {
                writer.WriteStartElement("ArcPoints");
                foreach (var pt in this.ArcPoints)
                {
                    writer.WriteStartElement("Point3D");
                    writer.WriteAttributeString("Value", Point3DExtensions.ToString(pt));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        #endregion
         
        #region 属性和变量
        private string id;
        /// <summary>
        /// Set by the constructor to a new GUID string and replaced only from XML or by code in the
        /// same assembly or in derived classes.
        /// </summary>
        public string Id
        {
            get { return this.id; }
            protected internal set { this.id = value; }
        }

        private string name;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Read-only so that the CollectionChanged subscription made in the constructor cannot be
        /// lost by swapping the collection. Entries may be null to mark empty positions.
        /// </summary>
        private readonly ObservableCollection<ToothBase> teeth = new ObservableCollection<ToothBase>();
        public ObservableCollection<ToothBase> Teeth
        {
            get { return teeth; }
        }

        private List<Point3D> arcPoints { get; set; }
        /// <summary>
        /// The setter compares list references, so points added or removed in place raise no
        /// notification.
        /// </summary>
        public List<Point3D> ArcPoints
        {
            get { return this.arcPoints; }
            set
            {
                if (this.arcPoints != value)
                {
                    this.arcPoints = value;
                    OnPropertyChanged("ArcPoints"); 
                }
            }
        } 
        #endregion

        #region 构造函数

        public Arch()
        {
            // Every new Arch, clones included, gets a fresh Id. The subscription makes each later
            // change to Teeth raise the tooth events.
            this.Id = Guid.NewGuid().ToString(); teeth.CollectionChanged += teeth_CollectionChanged;
        }

        /// <summary>
        /// Old items are handled before new ones, so on a Replace the outgoing tooth is detached
        /// and reported before the incoming one. Actions that carry no item lists, such as the
        /// Reset raised by Clear, report nothing.
        /// </summary>
        void teeth_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ToothBase oldItem in e.OldItems)
                {
                    OnToothRemoved(oldItem);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ToothBase newItem in e.NewItems)
                {
                    OnToothAdded(newItem);
                }
            }
        }


        #endregion

        #region 索引

        /// <summary>
        /// Read-only shortcut to Teeth; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ToothBase this[int index]
        {
            get
            {
                return Teeth[index];
            }
        } 
        #endregion

        #region 牙挎事件部分

        public event ToothAddedEventHandler ToothAdded;
        protected void OnToothAdded(ToothBase tooth)
        {
            if (ToothAdded != null)
            {
                ToothAdded(this, new ToothAddedEventArgs(tooth));
            }

            // The Modified handler is attached whether or not ToothAdded has subscribers, so
            // every tooth in the arch raises ToothModified.
            if(tooth != null) tooth.Modified += tooth_Modified;
        }

        public event ToothRemovedEventHandler ToothRemoved;
        protected void OnToothRemoved(ToothBase tooth)
        {
            if (ToothRemoved != null)
            {
                ToothRemoved(this, new ToothRemovedEventArgs(tooth));
            }
            // Likewise detached whether or not ToothRemoved has subscribers.
            if(tooth != null) tooth.Modified -= tooth_Modified;
        }

        /// <summary>
        /// The sender is the tooth whose Modified fired; it is cast back to ToothBase and forwarded
        /// with this arch as sender.
        /// </summary>
        void tooth_Modified(object sender, DentalObjectModifiedEventArgs args)
        {
            OnToothModified((ToothBase)sender);
        }

        public event ToothModifiedEventHandler ToothModified;
        protected void OnToothModified(ToothBase tooth)
        {
            if (ToothModified != null)
                ToothModified(this, new ToothModifiedEventArgs(tooth));
        }
        #endregion

        /// <summary>
        /// Finds the tooth by Id rather than by reference, so a copy carrying the same Id gives the
        /// position of the arch's own entry. SingleOrDefault throws if two entries share that Id.
        /// </summary>
        public int GetIndex(ToothBase tooth)
        {
            var item = (Tooth)this.Teeth.SingleOrDefault (teeth => teeth != null && teeth.Id.Equals (tooth.Id));
            return this.Teeth.IndexOf (item);
        } 

        public bool GetIsInFirstHalf(ToothBase tooth)
        {
            var item = (Tooth)this.Teeth.SingleOrDefault (teeth => teeth != null && teeth.Id.Equals (tooth.Id));
            var index = this.Teeth.IndexOf (item);
            if(index < 0) throw new Exception("Tooth is not in arch!");
				
            // Integer division splits the arch. With 32 entries, indexes 0 to 15 are in the first
            // half. With 5 entries only 0 and 1 are, and the middle index 2 is not.
            return index < this.Teeth.Count / 2;
        }

        public double GetDistalIndex(ToothBase tooth)
        {
            var item = (Tooth)this.Teeth.SingleOrDefault (teeth => teeth != null && teeth.Id.Equals (tooth.Id));
            var index = this.Teeth.IndexOf (item);
            if(index < 0) throw new Exception("Tooth is not in arch!");
            // Signed offset from the middle, using integer division. With 32 entries (32-1)/2 =
            // 15, so index 0 gives 15, index 15 gives 0, index 16 gives -1 and index 31 gives -16.
            // The value is always whole, though the return type is double.
            return (this.Teeth.Count - 1) / 2 - index;
        }

        #region ICloneable
        /// <summary>
        /// Builds a new Arch with a fresh Id and the same Name. Each non-null tooth is cloned
        /// through Entity.Clone and null slots are kept. Adding to the clone's Teeth subscribes the
        /// clone to the cloned teeth's Modified events.
        /// </summary>
        public object Clone()
        {
            var clone = new Arch()
            {
                Name = this.Name
            };

            foreach (var tooth in this.Teeth)
            {
                clone.Teeth.Add(tooth == null ? null : (ToothBase)((Entity)tooth).Clone());
            }

            return clone;
        } 
        #endregion
    }

    /// <summary>
    /// 牙弓更改事件的参数
    /// </summary>
    public class ArchModifiedEventArgs : EventArgs
    {
        /// <summary>
        /// The arch that changed, passed to handlers.
        /// </summary>
        public Arch Arch { get; set; }

        public ArchModifiedEventArgs(Arch arch)
        {
            this.Arch = arch;
        }
    }
}
