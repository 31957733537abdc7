using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Core.Extensions
{
	/// <summary>
	/// Writes entities in the element and attribute layout that XmlReaderExtensions reads back.
	/// </summary>
	public static class XmlWriterExtensions
	{
		/// <summary>
		/// Writes attributes only, so it must be called right after WriteStartElement and before
		/// any child element. LineTypePattern is left out when null, and the reader then keeps the
		/// entity's own pattern.
		/// </summary>
		public static void WriteCommonProperties(this XmlWriter writer, Entity entity)
		{
			writer.WriteAttributeString("ColorMethod", entity.ColorMethod.ToString());
			writer.WriteAttributeString("Color", ColorTranslator.ToHtml(entity.Color));
			// Numbers are written in the invariant culture, so the file reads back on a machine
			// with any decimal separator; the reading side still accepts files written before in
			// the current culture.
			writer.WriteAttributeString("LineWeight", entity.LineWeight.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Visible", entity.Visible.ToString());
			if (entity.LineTypePattern != null)
			{
				writer.WriteAttributeString("LineTypePattern", string.Join("|", entity.LineTypePattern.Select(p => p.ToString(CultureInfo.InvariantCulture))));
			}
			writer.WriteAttributeString("LineTypeMethod", entity.LineTypeMethod.ToString());
		}

		public static void WritePoint3D(this XmlWriter writer, Point3D point)
		{
			writer.WriteStartElement("Point3D");
			writer.WriteAttributeString("X", point.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Y", point.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Z", point.Z.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		public static void WriteVector3D(this XmlWriter writer, Vector3D vector)
		{
			writer.WriteStartElement("Vector3D");
			writer.WriteAttributeString("X", vector.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Y", vector.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Z", vector.Z.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		public static void WritePointF(this XmlWriter writer, PointF point)
		{
			writer.WriteStartElement("PointF");
			writer.WriteAttributeString("X", point.X.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Y", point.Y.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		public static void WriteLine(this XmlWriter writer, Line line)
		{
			writer.WriteStartElement("Line");
			writer.WriteCommonProperties(line);

			writer.WriteStartElement("StartPoint");
			writer.WritePoint3D(line.StartPoint);
			writer.WriteEndElement();

			writer.WriteStartElement("EndPoint");
			writer.WritePoint3D(line.EndPoint);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		public static void WriteCircle(this XmlWriter writer, Circle circle)
		{
			writer.WriteStartElement("Circle");
			writer.WriteCommonProperties(circle);

			// Radius is an attribute and must be written before the Center child element.
			writer.WriteAttributeString("Radius", circle.Radius.ToString(CultureInfo.InvariantCulture));

			writer.WriteStartElement("Center");
			writer.WritePoint3D(circle.Center);
			writer.WriteEndElement();

			writer.WritePlane(circle.Plane);

			writer.WriteEndElement();
		}

		public static void WriteArc(this XmlWriter writer, Arc arc)
		{
			writer.WriteStartElement("Arc");
			writer.WriteCommonProperties(arc);

			writer.WriteAttributeString("Radius", arc.Radius.ToString(CultureInfo.InvariantCulture));

			writer.WriteStartElement("Center");
			writer.WritePoint3D(arc.Center);
			writer.WriteEndElement();

			writer.WritePlane(arc.Plane);

			writer.WriteStartElement("Domain");
			writer.WriteInterval(arc.Domain);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		public static void WritePlane(this XmlWriter writer, Plane plane)
		{
			writer.WriteStartElement("Plane");
			{
				writer.WriteStartElement("Origin");
				writer.WritePoint3D(plane.Origin);
				writer.WriteEndElement();

				writer.WriteStartElement("VectorX");
				writer.WriteVector3D(plane.AxisX);
				writer.WriteEndElement();

				writer.WriteStartElement("VectorY");
				writer.WriteVector3D(plane.AxisY);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		public static void WriteInterval(this XmlWriter writer, Interval i)
		{
			writer.WriteStartElement("Interval");
			writer.WriteAttributeString("t0", i.t0.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("t1", i.t1.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		public static void WriteVertices(this XmlWriter writer, Point3D[] vertices)
		{
			writer.WriteStartElement("Vertices");
			writer.WriteAttributeString("Length", vertices.Length.ToString());

			for (int i = 0; i < vertices.Length; i++)
			{
				writer.WritePoint3D(vertices[i]);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// The attribute set per nature mirrors ReadTriangle. The cast throws InvalidCastException
		/// if a triangle's class does not match natureType.
		/// </summary>
		public static void WriteTriangle(this XmlWriter writer, IndexTriangle triangle, Mesh.natureType natureType)
		{
			writer.WriteStartElement("Triangle");
			writer.WriteAttributeString("V1", triangle.V1.ToString());
			writer.WriteAttributeString("V2", triangle.V2.ToString());
			writer.WriteAttributeString("V3", triangle.V3.ToString());

			switch (natureType)
			{
				case Mesh.natureType.TrianglesColorMap:
					var ct = (ColorTriangle)triangle;
					writer.WriteAttributeString("R", ct.R.ToString());
					writer.WriteAttributeString("G", ct.G.ToString());
					writer.WriteAttributeString("B", ct.B.ToString());
					break;
				case Mesh.natureType.TrianglesRichMap:
					var rt = (RichTriangle)triangle;
					writer.WriteAttributeString("T1", rt.T1.ToString());
					writer.WriteAttributeString("T2", rt.T2.ToString());
					writer.WriteAttributeString("T3", rt.T3.ToString());
					break;
				case Mesh.natureType.Smooth:
				case Mesh.natureType.TransparentSmooth:
					var st = (SmoothTriangle)triangle;
					writer.WriteAttributeString("N1", st.N1.ToString());
					writer.WriteAttributeString("N2", st.N2.ToString());
					writer.WriteAttributeString("N3", st.N3.ToString());
					break;
				case Mesh.natureType.SmoothColorMap:
					var cst = (ColorSmoothTriangle)triangle;
					writer.WriteAttributeString("R", cst.R.ToString());
					writer.WriteAttributeString("G", cst.G.ToString());
					writer.WriteAttributeString("B", cst.B.ToString());
					writer.WriteAttributeString("N1", cst.N1.ToString());
					writer.WriteAttributeString("N2", cst.N2.ToString());
					writer.WriteAttributeString("N3", cst.N3.ToString());
					break;
				case Mesh.natureType.SmoothRichMap:
					var rst = (RichSmoothTriangle)triangle;
					writer.WriteAttributeString("T1", rst.T1.ToString());
					writer.WriteAttributeString("T2", rst.T2.ToString());
					writer.WriteAttributeString("T3", rst.T3.ToString());
					writer.WriteAttributeString("N1", rst.N1.ToString());
					writer.WriteAttributeString("N2", rst.N2.ToString());
					writer.WriteAttributeString("N3", rst.N3.ToString());
					break;
			}

			writer.WriteEndElement();
		}

		public static void WriteTriangles(this XmlWriter writer, IndexTriangle[] triangles, Mesh.natureType natureType)
		{
			writer.WriteStartElement("Triangles");
			// Length is written first so the reader can size its array before reading the
			// children.
			writer.WriteAttributeString("Length", triangles.Length.ToString());

			for (int i = 0; i < triangles.Length; i++)
			{
				writer.WriteTriangle(triangles[i], natureType);
			}

			writer.WriteEndElement();
		}

		public static void WriteTextureCoords(this XmlWriter writer, PointF[] textureCoordinates)
		{
			writer.WriteStartElement("TextureCoordinates");
			writer.WriteAttributeString("Length", textureCoordinates.Length.ToString());

			for (int i = 0; i < textureCoordinates.Length; i++)
			{
				writer.WritePointF(textureCoordinates[i]);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes attributes and children into an element the caller has already started and must
		/// close itself. Texture coordinates are written only when present, matching the optional
		/// read.
		/// </summary>
		public static void WriteMesh(this XmlWriter writer, Mesh mesh)
		{
			writer.WriteCommonProperties(mesh);

			writer.WriteAttributeString("MeshNature", mesh.MeshNature.ToString());
			writer.WriteAttributeString("EdgeStyle", mesh.EdgeStyle.ToString());

			writer.WriteVertices(mesh.Vertices);
			writer.WriteTriangles(mesh.Triangles, mesh.MeshNature);

			if (mesh.TextureCoords != null)
				writer.WriteTextureCoords(mesh.TextureCoords);
		}
	}
}
