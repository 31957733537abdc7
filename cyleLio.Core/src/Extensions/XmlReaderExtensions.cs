/*
 * Rebuilds Eyeshot geometry and meshes from XML, one element per call, and most readers first call
 * MoveToContent to skip whitespace and comments. If the current element has another name, a reader
 * consumes nothing and returns a fallback such as null, Point3D.Origin, PointF.Empty, a default
 * Interval or an empty Mesh. Leaf readers for points, vectors, intervals and triangles take all
 * values from attributes and advance with one Read, so they pass a whole element only when it is
 * written empty. Composite readers read their attributes, step past an empty element or enter it,
 * read children in a fixed order, then call ReadEndElement.
 */
using System.Drawing;
using System.Linq;
using System.Xml;
using cymeTo.Core.Extensions;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Core.Extensions
{
	public static class XmlReaderExtensions
	{
		/// <summary>
		/// Every attribute is optional, and a missing one leaves the entity's current value in
		/// place. The writer formats numbers in the invariant culture; they are read with a decimal
		/// point first, then with the current culture, so files written before in the current
		/// culture still read back.
		/// </summary>
		public static void ReadCommonProperties(this XmlReader reader, Entity entity)
		{
			// Enum.Parse takes a member name or its number; a name colorMethodType lacks throws,
			// so one bad attribute stops the whole read.
			var colorMethod = reader["ColorMethod"];
			if (colorMethod != null)
				entity.ColorMethod = (colorMethodType)System.Enum.Parse(typeof(colorMethodType), colorMethod);

			var color = reader["Color"];
			// FromHtml accepts hex forms such as #FF0000 and known color names.
			if (color != null) entity.Color = ColorTranslator.FromHtml(color);

			var lineWeight = reader["LineWeight"];
			if (lineWeight != null) entity.LineWeight = lineWeight.ToFloat();

			var visible = reader["Visible"];
			if (visible != null) entity.Visible = bool.Parse(visible);

			var lineTypePattern = reader["LineTypePattern"];
			// A pattern written as 5|-2 splits into two pieces and becomes a two-element float
			// array.
			if (lineTypePattern != null)
				entity.LineTypePattern = lineTypePattern.Split('|').Select(lp => lp.ToFloat()).ToArray();

			var lineTypeMethod = reader["LineTypeMethod"];
			if (lineTypeMethod != null)
				entity.LineTypeMethod = (colorMethodType)System.Enum.Parse(typeof(colorMethodType), lineTypeMethod);
		}

		/// <summary>
		/// Reads the value inside a wrapper element (StartPoint, EndPoint, Center, Origin, VectorX,
		/// VectorY, Domain), as XmlWriterExtensions writes them, and steps past the wrapper.
		/// </summary>
		private static T ReadChild<T>(this XmlReader reader, System.Func<XmlReader, T> read)
		{
			// An empty wrapper such as <Center/> holds no value: one Read steps past it and
			// default(T) comes back, which callers using ?? replace with their own fallback.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return default(T);
			}
			// Enter the wrapper, let the delegate consume the single inner element, then require
			// the wrapper's end tag; a second child inside the wrapper makes ReadEndElement throw
			// an XmlException.
			reader.ReadStartElement();
			T value = read(reader);
			reader.ReadEndElement();
			return value;
		}

		public static Point3D ReadPoint3D(this XmlReader reader)
		{
			// On another element or an end tag nothing is consumed and the origin is returned.
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Point3D")
			{
				// Missing coordinates stay zero, so <Point3D X="1" Z="2"/> gives (1, 0, 2).
				double x = 0, y = 0, z = 0;
				var xAttribute = reader["X"];
				if (xAttribute != null) x = xAttribute.ToDouble();

				var yAttribute = reader["Y"];
				if (yAttribute != null) y = yAttribute.ToDouble();

				var zAttribute = reader["Z"];
				if (zAttribute != null) z = zAttribute.ToDouble();

				reader.Read();
				return new Point3D(x, y, z);
			}
			return Point3D.Origin;
		}

		public static Vector3D ReadVector3D(this XmlReader reader)
		{
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Vector3D")
			{
				double x = 0, y = 0, z = 0;
				var xAttribute = reader["X"];
				if (xAttribute != null) x = xAttribute.ToDouble();

				var yAttribute = reader["Y"];
				if (yAttribute != null) y = yAttribute.ToDouble();

				var zAttribute = reader["Z"];
				if (zAttribute != null) z = zAttribute.ToDouble();

				reader.Read();
				return new Vector3D(x, y, z);
			}
			// Unlike ReadPoint3D the fallback is null; ReadPlane turns a missing axis into
			// Vector3D.AxisX or AxisY.
			return null;
		}

		public static PointF ReadPointF(this XmlReader reader)
		{
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "PointF")
			{
				float x = 0, y = 0;
				string xAttribute = reader["X"];
				if (xAttribute != null) x = xAttribute.ToFloat();

				string yAttribute = reader["Y"];
				if (yAttribute != null) y = yAttribute.ToFloat();

				reader.Read();
				return new PointF(x, y);
			}
			return PointF.Empty;
		}

		public static Line ReadLine(this XmlReader reader)
		{
			Line line = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Line")
			{
				// An empty Line element is consumed but yields null, not a zero-length line.
				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();

					Point3D startPoint = null;
					Point3D endPoint = null;

					// Children match only in this order: if EndPoint comes before StartPoint,
					// StartPoint is never checked again and the leftover element makes
					// ReadEndElement throw. A missing point becomes the origin.
					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "StartPoint")
						startPoint = reader.ReadChild(r => r.ReadPoint3D());

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "EndPoint")
						endPoint = reader.ReadChild(r => r.ReadPoint3D());

					line = new Line(startPoint ?? Point3D.Origin, endPoint ?? Point3D.Origin);

					reader.ReadEndElement();
				}
			}
			return line;
		}

		public static Circle ReadCircle(this XmlReader reader)
		{
			Circle circle = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Circle")
			{
				double radius = 0;
				var radiusAttr = reader["Radius"];
				// The radius passes through a float, so "0.1" is stored as about 0.100000001490116
				// once widened to double.
				if (radiusAttr != null) radius = radiusAttr.ToFloat();

				// An empty Circle element returns null even though Radius was read.
				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();

					Point3D center = null;
					Plane plane = null;

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Center")
						center = reader.ReadChild(r => r.ReadPoint3D());

					// Plane has no wrapper element and is read in place; without it the circle
					// lies in Plane.XY.
					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Plane")
						plane = reader.ReadPlane();

					circle = new Circle(plane ?? Plane.XY, center ?? Point3D.Origin, radius);

					reader.ReadEndElement();
				}
			}
			return circle;
		}

		public static Arc ReadArc(this XmlReader reader)
		{
			Arc arc = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Arc")
			{
				double radius = 0;
				var radiusAttr = reader["Radius"];
				if (radiusAttr != null) radius = radiusAttr.ToFloat();

				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();

					Point3D center = null;
					Plane plane = null;
					// Without a Domain child the arc's start and end come from a
					// default-constructed Interval.
					Interval domain = new Interval();

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Center")
						center = reader.ReadChild(r => r.ReadPoint3D());

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Plane")
						plane = reader.ReadPlane();

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Domain")
						domain = reader.ReadChild(r => r.ReadInterval());

					// The interval's t0 and t1 become the arc's start and end parameters.
					arc = new Arc(plane ?? Plane.XY, center ?? Point3D.Origin, radius, domain.t0, domain.t1);

					reader.ReadEndElement();
				}
			}
			return arc;
		}

		public static Plane ReadPlane(this XmlReader reader)
		{
			Plane plane = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Plane")
			{
				// An empty Plane yields null here, which ReadCircle and ReadArc replace with
				// Plane.XY.
				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();

					Point3D origin = null;
					Vector3D axisX = null;
					Vector3D axisY = null;

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Origin")
						origin = reader.ReadChild(r => r.ReadPoint3D());

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "VectorX")
						axisX = reader.ReadChild(r => r.ReadVector3D());

					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "VectorY")
						axisY = reader.ReadChild(r => r.ReadVector3D());

					// Each absent part falls back on its own: origin, X axis, Y axis.
					plane = new Plane(origin ?? Point3D.Origin, axisX ?? Vector3D.AxisX, axisY ?? Vector3D.AxisY);

					reader.ReadEndElement();
				}
			}
			return plane;
		}

		public static Interval ReadInterval(this XmlReader reader)
		{
			// With no Interval element the default-constructed Interval is returned; a missing t0
			// or t1 reads as zero.
			Interval dom = new Interval();
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Interval")
			{
				double x = 0, y = 0;
				var t0Attribute = reader["t0"];
				if (t0Attribute != null) x = t0Attribute.ToDouble();

				var t1Attribute = reader["t1"];
				if (t1Attribute != null) y = t1Attribute.ToDouble();

				dom = new Interval(x, y);
				reader.Read();
			}
			return dom;
		}

		public static Point3D[] ReadVertices(this XmlReader reader)
		{
			Point3D[] vertices = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Vertices")
			{
				var length = reader["Length"];
				// Length fixes the array size and the loop reads exactly that many Point3D
				// elements. If fewer are written, ReadPoint3D meets the end tag, consumes nothing
				// and fills the rest with Point3D.Origin: Length="3" with two points gives a third
				// point at the origin.
				if (length != null) vertices = new Point3D[int.Parse(length)];

				// An empty element still allocates Length slots, all left null, so <Vertices
				// Length="2"/> gives two nulls.
				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();
					for (int i = 0; i < vertices.Length; i++)
					{
						vertices[i] = reader.ReadPoint3D();
					}
					reader.ReadEndElement();
				}
			}
			return vertices;
		}

		public static IndexTriangle ReadTriangle(this XmlReader reader, Mesh.natureType natureType)
		{
			IndexTriangle triangle = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Triangle")
			{
				// The mesh nature picks the triangle class and the attributes it needs.
				// Convert.ToInt32 turns a missing V1, V2 or V3 into 0, while byte.Parse and
				// int.Parse throw on a missing R, G, B, T or N attribute; byte.Parse also throws
				// on values above 255.
				switch (natureType)
				{
					case Mesh.natureType.TrianglesColorMap:
						triangle = new ColorTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
							R = byte.Parse(reader["R"]),
							G = byte.Parse(reader["G"]),
							B = byte.Parse(reader["B"]),
						};
						break;
					case Mesh.natureType.TrianglesRichMap:
						triangle = new RichTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
							T1 = byte.Parse(reader["T1"]),
							T2 = byte.Parse(reader["T2"]),
							T3 = byte.Parse(reader["T3"]),
						};
						break;
					case Mesh.natureType.Smooth:
					// Both smooth natures build the same SmoothTriangle.
					case Mesh.natureType.TransparentSmooth:
						triangle = new SmoothTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
							N1 = int.Parse(reader["N1"]),
							N2 = int.Parse(reader["N2"]),
							N3 = int.Parse(reader["N3"])
						};
						break;
					case Mesh.natureType.SmoothColorMap:
						triangle = new ColorSmoothTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
							R = byte.Parse(reader["R"]),
							G = byte.Parse(reader["G"]),
							B = byte.Parse(reader["B"]),
							N1 = int.Parse(reader["N1"]),
							N2 = int.Parse(reader["N2"]),
							N3 = int.Parse(reader["N3"])
						};
						break;
					case Mesh.natureType.SmoothRichMap:
						triangle = new RichSmoothTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
							T1 = byte.Parse(reader["T1"]),
							T2 = byte.Parse(reader["T2"]),
							T3 = byte.Parse(reader["T3"]),
							N1 = int.Parse(reader["N1"]),
							N2 = int.Parse(reader["N2"]),
							N3 = int.Parse(reader["N3"])
						};
						break;
					default:
						triangle = new IndexTriangle
						{
							V1 = System.Convert.ToInt32(reader["V1"]),
							V2 = System.Convert.ToInt32(reader["V2"]),
							V3 = System.Convert.ToInt32(reader["V3"]),
						};
						break;
				}

				reader.Read();
			}
			return triangle;
		}

		public static IndexTriangle[] ReadTriangles(this XmlReader reader, Mesh.natureType natureType)
		{
			IndexTriangle[] triangles = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Triangles")
			{
				var length = reader["Length"];
				// Same Length-driven pattern as ReadVertices; every triangle is read with the one
				// nature passed in, so all triangles here share one class.
				if (length != null) triangles = new IndexTriangle[int.Parse(length)];

				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();
					for (int i = 0; i < triangles.Length; i++)
					{
						triangles[i] = reader.ReadTriangle(natureType);
					}
					reader.ReadEndElement();
				}
			}
			return triangles;
		}

		public static PointF[] ReadTextureCoords(this XmlReader reader)
		{
			PointF[] textureCoordinates = null;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "TextureCoordinates")
			{
				var length = reader["Length"];
				// Same Length-driven pattern; entries not written come back as PointF.Empty, which
				// is (0, 0).
				if (length != null) textureCoordinates = new PointF[int.Parse(length)];

				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();
					for (int i = 0; i < textureCoordinates.Length; i++)
					{
						textureCoordinates[i] = reader.ReadPointF();
					}
					reader.ReadEndElement();
				}
			}
			return textureCoordinates;
		}

		public static Mesh ReadMesh(this XmlReader reader)
		{
			// With no Mesh element an empty Mesh comes back, not null.
			var mesh = new Mesh();
			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Mesh")
			{
				// Absent attributes leave these enums at their zero value.
				Mesh.natureType meshNature = default(Mesh.natureType);
				Mesh.edgeStyleType edgeStyle = default(Mesh.edgeStyleType);


				var meshNatureA = reader["MeshNature"];
				if (meshNatureA != null)
					meshNature = (Mesh.natureType)System.Enum.Parse(typeof(Mesh.natureType), meshNatureA);

				var edgeStyleA = reader["EdgeStyle"];
				if (edgeStyleA != null)
					edgeStyle = (Mesh.edgeStyleType)System.Enum.Parse(typeof(Mesh.edgeStyleType), edgeStyleA);

				// The mesh is rebuilt with the parsed nature and edge style before
				// ReadCommonProperties runs, so the common attributes land on the returned
				// instance.
				mesh = new Mesh(meshNature, edgeStyle);
				reader.ReadCommonProperties(mesh);

				if (reader.IsEmptyElement)
					reader.Read();
				else
				{
					reader.ReadStartElement();

					// Vertices then Triangles are read without checking names; if either is
					// missing its reader returns null and leaves the reader in place. Triangles
					// are read with the MeshNature value, so their attributes must match it.
					mesh.Vertices = reader.ReadVertices();
					mesh.Triangles = reader.ReadTriangles(meshNature);

					// Texture coordinates are optional and must come after the triangles.
					if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "TextureCoordinates")
						mesh.TextureCoords = reader.ReadTextureCoords();

					reader.ReadEndElement();
				}
			}
			return mesh;
		}
	}
}
