/*
 * Wraps an Eyeshot Mesh as an identified, named object that reports its changes and round-trips
 * through XML. ReadXml checks the element name, reads the attributes, then vertices, triangles and
 * optional texture coordinates, and passes any other child elements to ReadProperties(XElement)
 * inside one wrapper element. WriteXml writes only attributes, ending with WriteProperties.
 * TransformBy keeps a running product of applied transforms and marks the object modified through
 * OnModified. Clone and Create build an instance of a runtime type and deep-copy its geometry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Linq;
using System.Xml.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Helpers;
using cyleLio.Core.Extensions;

namespace cyleLio.Core.Model
{
    public abstract class DentalObjectBase : Mesh, IDentalObject, IXmlSerializable, ICloneable, IIdObject, INamedObject, INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// Set to true by BeginEdit and OnModified, and cleared by CancelEdit, EndEdit and the end
        /// of ReadXml(XmlReader).
        /// </summary>
        private bool isModified = false;

        #region Serialization

        /// <summary>
        /// An attribute that is absent leaves its value unchanged, so an object read without an Id
        /// attribute keeps the Guid it got in the constructor.
        /// </summary>
        protected virtual void ReadProperties(XElement element) 
        {
            if (element == null) return;
            if (element.HasAttributes)
            {
                var idAttr = element.Attribute("Id");
                if (idAttr != null) Id = idAttr.Value;
                var nameAttr = element.Attribute("Name");
                if (nameAttr != null) Name = nameAttr.Value;
            }
        }

        /// <summary>
        /// The reader must still be on the start element, because the indexer reads that element's
        /// attributes.
        /// </summary>
        protected virtual void ReadProperties(XmlReader reader) 
        {
            var id = reader["Id"];
            if (id != null) Id = id;
            var name = reader["Name"];
            if (name != null) Name = name;
        }

        /// <summary>
        /// The flag is dropped here, so subclasses that care about it override this overload, which
        /// ReadXml(XElement) calls.
        /// </summary>
        protected virtual void ReadProperties(XElement element, bool isNewSurface = false) => ReadProperties(element);

        /// <summary>
        /// XmlWriter rejects attributes once element content has been written, so an override that
        /// adds child elements has to call this base method first.
        /// </summary>
        protected virtual void WriteProperties(XmlWriter writer) 
        {
            if (Id != null) writer.WriteAttributeString("Id", Id);
            if (Name != null) writer.WriteAttributeString("Name", Name);
        }

        public XmlSchema GetSchema() => null;

        public virtual void ReadXml(XElement element, bool isNewSurface = false)
        {
            if (element == null) return;
            // An element with no attributes is skipped completely, even if it has children.
            if (element.HasAttributes)
                ReadProperties(element, isNewSurface);
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // When the name does not match the root name for the runtime type, nothing is consumed
            // and only IsModified is reset.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == cymeTo.SkullMeasurements.Common.Helper.GetXmlRoot(GetType()))
            {
                natureType meshNature = natureType.Plain;
                // The mesh nature defaults to Plain when the attribute is absent. Enum.Parse is
                // case-sensitive and throws on a name it does not know.
                if (reader["MeshNature"] != null) meshNature = (natureType)Enum.Parse(typeof(natureType), reader["MeshNature"]);
                reader.ReadCommonProperties(this);
                ReadProperties(reader);
                // A self-closing element carries no geometry, and Read moves past it.
                if (reader.IsEmptyElement)
                    reader.Read();
                else
                {
                    // Vertices must be read before triangles, and triangles before the optional
                    // TextureCoordinates element, so the child elements have to appear in that
                    // order.
                    reader.ReadStartElement();
                    Vertices = reader.ReadVertices();
                    Triangles = reader.ReadTriangles(meshNature);
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "TextureCoordinates")
                        TextureCoords = reader.ReadTextureCoords();
                    // Child elements a subclass writes in WriteProperties (a tooth's Surface and
                    // BoundPoints) are read by its ReadProperties(XElement).
                    var children = new XElement("Children");
                    // XNode.ReadFrom moves the reader past each child it takes, so the loop stops
                    // on the parent's end tag, which ReadEndElement then consumes.
                    while (reader.MoveToContent() == XmlNodeType.Element)
                        children.Add(XNode.ReadFrom(reader));
                    // The base ReadProperties(XElement) finds no attributes on this wrapper and
                    // does nothing, so only overrides use these children.
                    if (children.HasElements)
                        ReadProperties(children);
                    reader.ReadEndElement();
                }
            }
            IsModified = false;
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("MeshNature", MeshNature.ToString());
            writer.WriteAttributeString("EdgeStyle", EdgeStyle.ToString());
            writer.WriteCommonProperties(this);
            WriteProperties(writer);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises one event per name, in the given order. An empty array raises none.
        /// </summary>
        protected void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
                OnPropertyChanged(propertyName);
        }

        #endregion

        #region IEditableObject

        public bool IsModified { get => isModified; set => isModified = value; }
        public void BeginEdit() => IsModified = true;
        public void CancelEdit() => IsModified = false;
        public void EndEdit() => IsModified = false;
        #endregion

        #region IIdObject

        private string id;
        public string Id { get => id; set => id = value; }
        #endregion

        #region INamedObject

        private string name;
        public string Name
        {
            get => name;
            set
            {
                // Assigning the same value raises no event. The Id setter never raises one.
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        #region VisibleChanged event

        [XmlIgnore]
        public override bool Visible
        {
            get => base.Visible;
            set
            {
                if (base.Visible != value)
                {
                    base.Visible = value;
                    // VisibleChanged is raised before PropertyChanged.
                    OnVisibleChanged(value);
                    OnPropertyChanged("Visible");
                }
            }
        }
        #endregion

        #region TransformRelativeToOrigin internal setter

        [XmlIgnore]
        public Transformation TransformRelativeToOrigin
        {
            get => transformRelativeToOrigin;
            internal set => transformRelativeToOrigin = value;
        }

        private Transformation transformRelativeToOrigin = new Identity();
        #endregion

        public DentalObjectBase()
        {
            Id = Guid.NewGuid().ToString();
        }

        #region Modified event

        public event DentalObjectModifiedEventHandler Modified;
        public virtual void OnModified()
        {
            IsModified = true;
            Modified?.Invoke(this, new DentalObjectModifiedEventArgs());
        }
        #endregion

        #region VisibleChanged event

        public event DentalObjectVisibleChangedEventHandler VisibleChanged;
        private void OnVisibleChanged(bool visible)
        {
            VisibleChanged?.Invoke(this, new DentalObjectVisibleChangedEventArgs(visible));
        }
        #endregion

        public override void TransformBy(Transformation transform)
        {
            base.TransformBy(transform);
            // The new transform is multiplied on the left, so after applying A and then B the
            // stored value is B * A * Identity.
            TransformRelativeToOrigin = transform * transformRelativeToOrigin;
            OnModified();
        }

        public override object Clone()
        {
            // The runtime type needs a public parameterless constructor. The Guid that the
            // constructor assigns is then replaced with this object's Id.
            var clone = (DentalObjectBase)Activator.CreateInstance(GetType());
            clone.Id = Id;
            clone.Name = Name;
            clone.CopyCommonPropertiesFrom(this);
            if (EntityData is ICloneable cloneableEntityData) clone.EntityData = cloneableEntityData.Clone();
            if (Vertices != null) clone.Vertices = Vertices.Select(p => (Point3D)p.Clone()).ToArray();
            if (Triangles != null) clone.Triangles = Triangles.Select(t => (IndexTriangle)t.Clone()).ToArray();
            if (TextureCoords != null) clone.TextureCoords = TextureCoords.Select(tc => new System.Drawing.PointF(tc.X, tc.Y)).ToArray();
            return clone;
        }

        #region Creation factory

        public static object Create(Mesh mesh, Type type)
        {
            // Create throws when given a type that does not derive from this class.
            if (!typeof(DentalObjectBase).IsAssignableFrom(type)) throw new ArgumentException("'type' is not of type 'DentalObjectBase'!");
            var dentalObject = (DentalObjectBase)Activator.CreateInstance(type);
            // Create sets no Id, so the new object keeps the Guid from its constructor.
            dentalObject.CopyCommonPropertiesFrom(mesh);
            if (mesh.EntityData is ICloneable cloneableEntityData) dentalObject.EntityData = cloneableEntityData.Clone();
            dentalObject.Vertices = mesh.Vertices.Select(p => (Point3D)p.Clone()).ToArray();
            dentalObject.Triangles = mesh.Triangles.Select(t => (IndexTriangle)t.Clone()).ToArray();
            if (mesh.TextureCoords != null) dentalObject.TextureCoords = mesh.TextureCoords.Select(tc => new System.Drawing.PointF(tc.X, tc.Y)).ToArray();
            return dentalObject;
        }

        public static T Create<T>(Mesh mesh) where T : DentalObjectBase
        {
            // Create has already built an instance of typeof(T), so the as cast does not return
            // null.
            return Create(mesh, typeof(T)) as T;
        }
        #endregion
    }
}
