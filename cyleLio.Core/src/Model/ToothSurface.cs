/*
 * Holds a surface's control data (U and V degrees, knot vectors, grid bounds and a two-dimensional
 * array of weighted points) and converts it to and from XML attributes. Knot vectors are stored as
 * comma-joined numbers and points as semicolon-separated "row,col,x,y,z,w" records, all in the
 * invariant culture. Parsing Points sizes its grid from BoundX and BoundY, so both ReadXml
 * overloads read the bounds before Points. Clone deep-copies each array by formatting it to this
 * text and parsing it back.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using devDept.Eyeshot;

namespace cyleLio.Core.Model
{
    [Serializable]
    public class ToothSurface : IXmlSerializable, ICloneable
    {
        #region Interface Method

        /// <summary>
        /// 方法已过时
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// This overload reads the same attributes from an XElement. A null element, or one without
        /// attributes, leaves every property unchanged, and only attributes that are present
        /// overwrite.
        /// </summary>
        public void ReadXml(XElement element)
        {
            try
            {
                if (element == null) return;
                if (element.HasAttributes)
                {
                    var DegreeUAttribute = element.Attribute("DegreeU");
                    if (DegreeUAttribute != null) DegreeU = Convert.ToInt32(DegreeUAttribute.Value);
                    var DegreeVAttribute = element.Attribute("DegreeV");
                    if (DegreeVAttribute != null) DegreeV = Convert.ToInt32(DegreeVAttribute.Value);
                    var BoundXAttribute = element.Attribute("BoundX");
                    if (BoundXAttribute != null) BoundX = Convert.ToInt32(BoundXAttribute.Value);
                    var BoundYAttribute = element.Attribute("BoundY");
                    if (BoundYAttribute != null) BoundY = Convert.ToInt32(BoundYAttribute.Value);
                    var KnotVectorUAttribute = element.Attribute("KnotVectorU");
                    if (KnotVectorUAttribute != null)
                        KnotVectorU = StringCovertToDouble(KnotVectorUAttribute.Value);
                    var KnotVectorVAttribute = element.Attribute("KnotVectorV");
                    if (KnotVectorVAttribute != null)
                        KnotVectorV = StringCovertToDouble(KnotVectorVAttribute.Value);
                    var PointsAttribute = element.Attribute("Points");
                    if (PointsAttribute != null) Points = StringCovertToPoint4D(PointsAttribute.Value);
                }
            }
            catch (Exception e)
            {
                // An attached debugger breaks here before the rethrow, so malformed numbers or
                // out-of-range indices stop at the failing read.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw e;
            }
        }

        public void ReadXml(XmlReader reader)
        {
            try
            {
                // Attributes are read at the reader's current element.
                var DegreeUAttribute = reader["DegreeU"];
                if (DegreeUAttribute != null)
                    DegreeU = Convert.ToInt32(DegreeUAttribute);
                var DegreeVAttribute = reader["DegreeV"];
                if (DegreeVAttribute != null)
                    DegreeV = Convert.ToInt32(DegreeVAttribute);
                var BoundXAttribute = reader["BoundX"];
                if (BoundXAttribute != null)
                    BoundX = Convert.ToInt32(BoundXAttribute);
                var BoundYAttribute = reader["BoundY"];
                if (BoundYAttribute != null)
                    BoundY = Convert.ToInt32(BoundYAttribute);
                var KnotVectorUAttribute = reader["KnotVectorU"];
                if (KnotVectorUAttribute != null)
                    KnotVectorU = StringCovertToDouble(KnotVectorUAttribute);
                var KnotVectorVAttribute = reader["KnotVectorV"];
                if (KnotVectorVAttribute != null)
                    KnotVectorV = StringCovertToDouble(KnotVectorVAttribute);
                // Points is read last because StringCovertToPoint4D sizes its grid from the BoundX
                // and BoundY read above.
                var PointsAttribute = reader["Points"];
                if (PointsAttribute != null)
                    Points = StringCovertToPoint4D(PointsAttribute);

                // The element is then consumed so the reader ends up past it. An empty element
                // needs one Read. A non-empty one must hold no child elements, or ReadEndElement
                // throws XmlException.
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement();
                    reader.ReadEndElement();
                }
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw e;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            try
            {
                // Only attributes are written; the caller owns the start and end tags. Negative
                // degrees or bounds and null arrays are left out, so reading that output keeps
                // those properties at their previous values.
                if (DegreeU >= 0)
                    writer.WriteAttributeString("DegreeU", DegreeU.ToString());
                if (DegreeV >= 0)
                    writer.WriteAttributeString("DegreeV", DegreeV.ToString());
                if (BoundX >= 0)
                    writer.WriteAttributeString("BoundX", BoundX.ToString());
                if (BoundY >= 0)
                    writer.WriteAttributeString("BoundY", BoundY.ToString());
                if (KnotVectorU != null)
                    writer.WriteAttributeString("KnotVectorU", DoubleCovertToString(KnotVectorU));
                if (KnotVectorV != null)
                    writer.WriteAttributeString("KnotVectorV", DoubleCovertToString(KnotVectorV));
                if (Points != null)
                    writer.WriteAttributeString("Points", Point4DCovertToString(Points));
            }
            catch (Exception e)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw e;
            }
        }

        #endregion

        #region Interface Property

        public int DegreeU { get; set; }
        public int DegreeV { get; set; }
        public double[] KnotVectorU { get; set; }
        public double[] KnotVectorV { get; set; }
        public int BoundX { get; set; }
        public int BoundY { get; set; }
        public Point4D[,] Points { get; set; }

        #endregion

        #region Interface Constructor

        public ToothSurface()
        { }

        /// <summary>
        /// 由控制点数据构造曲面
        /// </summary>
        public ToothSurface(int BoundX, int BoundY, int DegreeU, int DegreeV, double[] KnotVectorU, double[] KnotVectorV, Point4D[,] Points)
        {
            this.BoundX = BoundX;
            this.BoundY = BoundY;
            this.DegreeU = DegreeU;
            this.DegreeV = DegreeV;
            this.KnotVectorU = KnotVectorU;
            this.KnotVectorV = KnotVectorV;
            this.Points = Points;
        }

        /// <summary>
        /// Bounds come from the control-point array's dimensions. For example, a 4 by 5 array gives
        /// BoundX 4 and BoundY 5.
        /// </summary>
        public ToothSurface(Surface source)
            : this(source.ControlPoints.GetUpperBound(0) + 1, source.ControlPoints.GetUpperBound(1) + 1, source.DegreeU, source.DegreeV, source.KnotVectorU, source.KnotVectorV, source.ControlPoints)
        {
        }

        #endregion

        #region Custom Try Mothod

        /// <summary>
        /// Joins the values with commas, for example {0, 0.5, 1} becomes "0,0.5,1". Numbers are
        /// formatted with the invariant culture, and an empty array gives an empty string.
        /// </summary>
        public string DoubleCovertToString(double[] array)
        {
            var sb = new System.Text.StringBuilder();
            // A null array throws NullReferenceException here, so callers check for null first.
            foreach (var item in array)
            {
                if (string.IsNullOrEmpty(sb.ToString()))
                {
                    sb.Append(item.ToString(CultureInfo.InvariantCulture));
                    continue;
                }
                sb.Append(string.Format(",{0}", item.ToString(CultureInfo.InvariantCulture)));
            }

            return sb.ToString();
        }

        public double[] StringCovertToDouble(string value)
        {
            var result = value.Split(',');
            double[] k = new double[result.Length];
            for (var i = 0; i < result.Length; i++)
            {
                k[i] = Convert.ToDouble(result[i], CultureInfo.InvariantCulture);
            }
            return k;
        }

        /// <summary>
        /// row, col, p.X, p.Y, p.Z, p.W
        /// </summary>
        public string Point4DCovertToString(Point4D[,] array)
        {
            var sb = new System.Text.StringBuilder();
            // Cells are written in row-major order. Each record carries its own indices; for
            // example, a 1 by 2 grid gives "0,0,x,y,z,w;0,1,x,y,z,w".
            for (var i = 0; i <= array.GetUpperBound(0); i++)
            {
                for (var j = 0; j <= array.GetUpperBound(1); j++)
                {
                    Point4D p = array[i, j];
                    // Only the first record goes in without a leading semicolon, so splitting on
                    // ';' yields exactly one part per cell.
                    if (string.IsNullOrEmpty(sb.ToString()))
                    {
                        sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}", i, j, p.X, p.Y, p.Z, p.W));
                        continue;
                    }
                    sb.Append(string.Format(CultureInfo.InvariantCulture, ";{0},{1},{2},{3},{4},{5}", i, j, p.X, p.Y, p.Z, p.W));
                }
            }
            return sb.ToString();
        }

        public Point4D[,] StringCovertToPoint4D(string value)
        {
            // The grid size comes from BoundX and BoundY, not from the text. An index at or beyond
            // them throws IndexOutOfRangeException, and cells without a record keep their default.
            Point4D[,] grid = new Point4D[BoundX, BoundY];
            var targetArray = value.Split(';');
            foreach (var item in targetArray)
            {
                var s = item.Split(',');
                int row = Convert.ToInt32(s[0]);
                int col = Convert.ToInt32(s[1]);
                // Each record needs at least six comma-separated parts, or s[5] throws
                // IndexOutOfRangeException.
                grid[row, col] = new Point4D(double.Parse(s[2].Trim(), CultureInfo.InvariantCulture), double.Parse(s[3].Trim(), CultureInfo.InvariantCulture),
                    double.Parse(s[4].Trim(), CultureInfo.InvariantCulture), double.Parse(s[5].Trim(), CultureInfo.InvariantCulture));
            }
            return grid;
        }

        public object Clone()
        {
            // Every array is rebuilt through the text round trip, so the clone shares no array
            // with this object. Points is re-gridded with this object's BoundX and BoundY, which
            // must cover the array's indices.
            return new ToothSurface()
            {
                DegreeU = DegreeU,
                DegreeV = DegreeV,
                BoundX = BoundX,
                BoundY = BoundY,
                Points = Points == null ? null : StringCovertToPoint4D(Point4DCovertToString(Points)),
                KnotVectorU = KnotVectorU == null ? null : StringCovertToDouble(DoubleCovertToString(KnotVectorU)),
                KnotVectorV = KnotVectorV == null ? null : StringCovertToDouble(DoubleCovertToString(KnotVectorV)),
            };
        }

        #endregion
    }
}
