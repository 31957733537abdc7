using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// Attachment mesh with its size, type, cutout centre, dimensions and a start/end pair. Base
    /// attributes are read and written first.
    /// </summary>
    public  sealed class Attachment : AppurtenanceModelBase
    {
        /// <summary>
        /// Last character of a TYPE_B optimized attachment's block name: proximal or distal base.
        /// </summary>
        public const char BASE_PROXIMAL_CODE = 'P';
        public const char BASE_DISTAL_CODE = 'D';

        public string Id { get; set; }

        public string BlockName { get; set; }

        public string Name { get; set; }

        public int AttachmentSize { get; set; }

        public int AttachmentType { get; set; }

        public Point3D CutoutCenter { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Offet { get; set; }


        public Point3D Start { get; set; }

        public Point3D End { get; set; }

        public double Proportion { get; set; } = 1.0;

        public bool IsLabial { get; set; } = true;

        public override void ReadXml(XElement element)
        {
            // The base reads the shared frame attributes. This override adds attachment-specific
            // ones to the same element.
            base.ReadXml(element);
            if (element != null && element.HasAttributes)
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


                    atribute = element.Attribute("CutoutCenter");
                    if (atribute != null)
                    {
                        this.CutoutCenter = Point3DExtensions.Parse(atribute.Value);
                    }

                    atribute = element.Attribute("Offet");
                    if (atribute != null)
                    {
                        // Numbers are written in the invariant culture and read in it first, then in the
                        // current one, so files written before in the current culture still read.
                        this.Offet = atribute.Value.ToDouble();
                    }

                    atribute = element.Attribute("Width");
                    if (atribute != null)
                    {
                        this.Width = atribute.Value.ToDouble();
                    }

                    atribute = element.Attribute("Height");
                    if (atribute != null)
                    {
                        this.Height = atribute.Value.ToDouble();
                    }

                    atribute = element.Attribute("IsLabial");
                    if (atribute != null)
                    {
                        // Defaults to true when the attribute is missing.
                        this.IsLabial = bool.Parse(atribute.Value);
                    }

                    atribute = element.Attribute("Proportion");
                    if (atribute != null)
                    {
                        // Defaults to 1.0 when the attribute is missing.
                        this.Proportion = atribute.Value.ToDouble();
                    }

                    atribute = element.Attribute("Start");
                    if (atribute != null)
                    {
                        this.Start = Point3DExtensions.Parse(atribute.Value);
                    }
                    atribute = element.Attribute("End");
                    if (atribute != null)
                    {
                        this.End = Point3DExtensions.Parse(atribute.Value);
                    }
                }
                if (element.HasElements)
                {
                }
            }
        }

        /// <summary>
        /// Numeric and boolean fields are always written. Point-valued fields are written only when
        /// set.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            if (this.Id != null)
            {
                writer.WriteAttributeString("Id", this.Id);
            }
            if (this.BlockName != null)
            {
                writer.WriteAttributeString("BlockName", this.BlockName);
            }

            if (this.Name != null)
            {
                writer.WriteAttributeString("Name", this.Name);
            }

            writer.WriteAttributeString("AttachmentSize", this.AttachmentSize.ToString());
            writer.WriteAttributeString("AttachmentType", this.AttachmentType.ToString());
          
            if (this.CutoutCenter != null)
            {
                writer.WriteAttributeString("CutoutCenter", Point3DExtensions.ToString(this.CutoutCenter));
            }
            // The attribute name "Offet" must match the reader exactly.
            writer.WriteAttributeString("Offet",this.Offet.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", this.Width.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Height", this.Height.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("IsLabial", this.IsLabial.ToString());
            writer.WriteAttributeString("Proportion", this.Proportion.ToString(CultureInfo.InvariantCulture));

            if (this.Start != null)
            {
                writer.WriteAttributeString("Start", Point3DExtensions.ToString(this.Start));
            }
            if (this.End != null)
            {
                writer.WriteAttributeString("End", Point3DExtensions.ToString(this.End));
            }
        }

        /// <summary>
        /// Copies geometry arrays and frame values into a new Attachment so the clone's arrays can
        /// be replaced independently. Array elements are copied by reference.
        /// </summary>
        public object DeepClone()
        {
            try
            {
                Attachment retData = new Attachment();
                retData.Proportion = this.Proportion;
                retData.AttachmentSize = this.AttachmentSize;
                retData.AttachmentType = this.AttachmentType;

                retData.BlockName = this.BlockName == null ? null : (this.BlockName.Clone() as String);
                retData.Color = Color;
                retData.ColorMethod = ColorMethod;
                retData.Compiling = Compiling;
                retData.CutoutCenter = this.CutoutCenter == null ? null : this.CutoutCenter.DeepClone();
                if (this.Start != null)
                    retData.Start = this.Start.DeepClone();
                if (this.End != null)
                    retData.End = this.End.DeepClone();
                if (Edges != null)
                {
                    var retEdges = new IndexLine[Edges.Length];
                    Edges.CopyTo(retEdges, 0);
                    retData.Edges = retEdges;
                }
                retData.EdgeStyle = EdgeStyle;
                retData.EntityData = this.EntityData == null ? null : this.EntityData;
                // Faces and EntityData are shared with the source, not copied.
                retData.Faces = Faces == null ? Faces : Faces;
                retData.GroupIndex = GroupIndex;
                retData.Id = this.Id == null ? null : (this.Id.Clone() as string);
                retData.LayerIndex = LayerIndex;
                retData.LightWeight = LightWeight;
                retData.LineTypeMethod = LineTypeMethod;
                if (LineTypePattern != null)
                {
                    var retLineTypePattern = new float[LineTypePattern.Length];
                    LineTypePattern.CopyTo(retLineTypePattern, 0);
                    retData.LineTypePattern = retLineTypePattern;
                }
                retData.LineWeight = LineWeight;
                retData.LineWeightMethod = LineWeightMethod;

                retData.LocalAxisX = this.LocalAxisX == null ? null : this.LocalAxisX.DeepClone();
                retData.LocalAxisY = this.LocalAxisY == null ? null : this.LocalAxisY.DeepClone();
                retData.LocalAxisZ = this.LocalAxisZ == null ? null : this.LocalAxisZ.DeepClone();
                retData.MaterialName = this.MaterialName == null ? null : (this.MaterialName.Clone() as String);
                retData.Name = this.Name == null ? null : (this.Name.Clone() as String);
                // Copies nature from the Mesh base, which keeps the same mesh kind.
                retData.nature = nature;
                retData.NormalAveragingMode = NormalAveragingMode;
                if (Normals != null)
                {
                    var retNormals = new Vector3D[Normals.Length];
                    Normals.CopyTo(retNormals, 0);
                    retData.Normals = retNormals;
                }
                retData.Position = this.Position == null ? null : this.Position.DeepClone();
                retData.RegenMode = RegenMode;
                retData.Selectable = Selectable;
                retData.Selected = Selected;
                retData.SelectionMode = SelectionMode;
                retData.SmoothingAngle = SmoothingAngle;
                retData.TargetNum = this.TargetNum == null ? null : TargetNum;
                if (TextureCoords != null)
                {
                    var retTextureCoords = new System.Drawing.PointF[TextureCoords.Length];
                    TextureCoords.CopyTo(retTextureCoords, 0);
                    retData.TextureCoords = retTextureCoords;
                }
                retData.Transformation = this.Transformation == null ? null : this.Transformation.Clone() as Transformation;
                if (Triangles != null)
                {
                    var retTriangles = new IndexTriangle[Triangles.Length];
                    Triangles.CopyTo(retTriangles, 0);
                    retData.Triangles = retTriangles;
                }
                if (Vertices != null)
                {
                    var retVertices = new Point3D[Vertices.Length];
                    Vertices.CopyTo(retVertices, 0);
                    retData.Vertices = retVertices;
                }
                retData.Visible = Visible;
                if (XData != null)
                {
                    // New list, but the stored objects are shared.
                    retData.XData = new List<KeyValuePair<short, object>>(XData);
                }
                retData.Width = this.Width;
                retData.Height = this.Height;
                retData.Offet = this.Offet;
                retData.IsLabial = this.IsLabial;
                return retData;
            }
            catch (Exception err)
            {
                // Breaks into an attached debugger before rethrowing. Rethrowing with "throw err"
                // resets the stack trace.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw err;
            }
        }
    }
}
