/*
 * Holds one shared set of thirteen named landmark points in static properties and moves them to
 * and from XML. Both ReadXml overloads build a StandardMPoint for each point they find, giving it
 * a name from the resources, a fixed colour by region and its point type. WriteXml emits each set
 * point as an element with X and Y attributes, in a fixed order that the XmlReader overload
 * depends on. Both readers turn attribute text into numbers through ParseCoordinate. Creating an
 * instance hooks culture changes to UpdatePointNamesWithMultiLanguage, while Clear, ResetData and
 * PointsIsNotNull work on the same static state without needing an instance.
 */
using System.Globalization;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using cymeTo.Resources;
using cymeTo.SkullMeasurements.Common;
using cymeTo.SkullMeasurements.Enums;
using cymeTo.SkullMeasurements.Properties;

namespace cymeTo.SkullMeasurements.Model
{
    /// <summary>
    /// The class is marked IXmlSerializable, and it also offers ReadXml taking an XElement for
    /// callers that already hold a LINQ to XML tree.
    /// </summary>
    public class MeasurePoints : IXmlSerializable
    {
        #region IXmlSerializable

        /// <summary>
        /// Returning null is what the IXmlSerializable contract allows when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // With no schema, the layout of the child point elements is defined only by WriteXml
            // and the two ReadXml overloads, which have to be kept in step by hand.
            return null;
        }

        /// <summary>
        /// Each point is looked up by element name, so child order does not matter here. Points
        /// whose element is absent or has no attributes keep whatever value they already held,
        /// because nothing is reset first.
        /// </summary>
        public void ReadXml(XElement element)
        {
            // A null element does nothing instead of throwing, so a caller can pass the result of
            // an Element lookup that found nothing, and the static points stay as they were.
            if (element == null) return;
            // An element with no children changes nothing; points already set by earlier work are
            // left in place.
            if (element.HasElements)
            {
                // Element returns the first child with exactly this name and no namespace, so if a
                // name appears twice only the first one is read; the same holds for every lookup
                // below.
                XElement node = element.Element("SaddlePoint");
                // An element that exists but has no attributes counts as missing, so a bare
                // <SaddlePoint/> does not create a point at (0, 0) and the old SaddlePoint is
                // kept.
                if (node != null && node.HasAttributes)
                {
                    // Only attributes named exactly X and Y are used, so an element carrying just
                    // Z="3" passes the HasAttributes check and still yields a point at (0, 0).
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    // A missing X or Y attribute yields 0 instead of failing, so a point with only
                    // X="12.5" is read back as (12.5, 0). A present but non-numeric value still
                    // throws from ParseCoordinate.
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    // Colour follows the region of the point: red for the first three points,
                    // green for the upper points and the orbital point, blue for the lower points
                    // and chin. These colours must match those used in the XmlReader overload
                    // below.
                    SaddlePoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_SaddlePoint").ConvertString(),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.SaddlePoint,
                    };
                }
                // Each block below repeats the SaddlePoint pattern with its own element name,
                // resource key, colour and point type, and each lookup searches all children. The
                // order of the blocks therefore does not change the result.
                node = element.Element("NasalPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    // The property receives a new StandardMPoint instead of having its old object
                    // updated, so any reference held elsewhere to the previous NasalPoint object
                    // keeps the previous coordinates.
                    NasalPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_NasalPoint").ConvertString(),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.NasalPoint,
                    };
                }
                node = element.Element("EarPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    EarPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_EarPoint").ConvertString(),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.EarPoint,
                    };
                }
                node = element.Element("UpperSlotPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    // Each resource key is "Measure_" followed by the element and property name.
                    // UpdatePointNamesWithMultiLanguage uses the same keys, so renaming a point
                    // means changing the key in both readers and there.
                    UpperSlotPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperSlotPoint").ConvertString(),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperSlotPoint,
                    };
                }
                node = element.Element("UpperIncisorPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    // Each property only ever receives the point type that matches its own name,
                    // in both readers, so PointType and the property a point sits in always agree
                    // for points created here.
                    UpperIncisorPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperIncisorPoint").ConvertString(),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperIncisorPoint,
                    };
                }
                node = element.Element("UpperRootPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    UpperRootPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperRootPoint").ConvertString(),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperRootPoint,
                    };
                }
                node = element.Element("UpperCuspPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    UpperCuspPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperCuspPoint").ConvertString(),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperCuspPoint,
                    };
                }
                // OrbitalPoint is looked up after UpperCuspPoint, matching where WriteXml puts it,
                // although this overload would find it in any position.
                node = element.Element("OrbitalPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    OrbitalPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_OrbitalPoint").ConvertString(),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.OrbitalPoint,
                    };
                }
                node = element.Element("LowerSlotPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    LowerSlotPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerSlotPoint").ConvertString(),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerSlotPoint,
                    };
                }
                node = element.Element("LowerIncisorPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    LowerIncisorPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerIncisorPoint").ConvertString(),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerIncisorPoint,
                    };
                }
                node = element.Element("LowerRootPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    LowerRootPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerRootPoint").ConvertString(),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerRootPoint,
                    };
                }
                // Like the points before it, ChinPoint is replaced only when its element is
                // present with attributes; otherwise the ChinPoint already in the static property
                // is kept.
                node = element.Element("ChinPoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    ChinPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_ChinPoint").ConvertString(),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.ChinPoint,
                    };
                }
                // LowerAnglePoint is the last lookup, and this overload ignores any other child
                // elements of the root.
                node = element.Element("LowerAnglePoint");
                if (node != null && node.HasAttributes)
                {
                    var xAttribute = node.Attribute("X");
                    var yAttribute = node.Attribute("Y");
                    double x = (xAttribute == null) ? default(double) : ParseCoordinate(xAttribute.Value);
                    double y = (yAttribute == null) ? default(double) : ParseCoordinate(yAttribute.Value);
                    LowerAnglePoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerAnglePoint").ConvertString(),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerAnglePoint,
                    };
                }
            }
        }

        /// <summary>
        /// Points are assigned as they are parsed. If a coordinate throws partway through, the
        /// points already read stay replaced and the later ones keep their old values.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Reading only starts when the reader sits on an element whose local name equals the
            // root name that Helper.GetXmlRoot returns for this type; otherwise nothing is
            // consumed and all points keep their current values.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == Helper.GetXmlRoot(GetType()))
            {
                // An empty root element has no child points and no separate end tag, so it is
                // stepped over here; ReadStartElement and ReadEndElement below would expect
                // content and a closing tag.
                if (reader.IsEmptyElement) { reader.Read(); return; }
                // ReadStartElement checks that the reader is on a start tag and moves to the first
                // child, or to white space before it, which the next MoveToContent skips.
                reader.ReadStartElement();
                // Children are matched strictly in the order WriteXml emits them. Each check looks
                // only at the current element, so a point stored out of this order is not picked
                // up, and any element left unconsumed stops ReadEndElement from finding the
                // closing tag.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "SaddlePoint")
                {
                    // Both X and Y must be present here; a missing attribute hands null to
                    // ParseCoordinate, which throws, unlike the XElement overload, which falls
                    // back to zero.
                    double x = ParseCoordinate(reader["X"]);
                    // Reading attributes through the indexer does not move the reader off the
                    // element, so the IsEmptyElement check below still refers to this point's own
                    // element.
                    double y = ParseCoordinate(reader["Y"]);
                    // This overload assigns the resource string as the name without the
                    // ConvertString step used elsewhere in this class; a later culture change
                    // renames the points through UpdatePointNamesWithMultiLanguage.
                    SaddlePoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_SaddlePoint"),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.SaddlePoint,
                    };
                    // A self-closing point element is advanced past only when it is empty, so the
                    // next MoveToContent lands on the following sibling. The writer only ever
                    // emits attribute-only elements, which are empty.
                    if (reader.IsEmptyElement) reader.Read();
                }
                // Each later check starts with MoveToContent, which skips white space and comments
                // between siblings. Once the reader reaches the root's end tag it reports
                // EndElement, so every remaining check fails and control goes straight to
                // ReadEndElement.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "NasalPoint")
                {
                    // X and Y are both parsed before anything is assigned, so a bad Y value leaves
                    // the existing NasalPoint untouched.
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    NasalPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_NasalPoint"),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.NasalPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                // A point that is absent from the file keeps the value it already had in its
                // static property instead of becoming null. Only calling Clear or ResetData before
                // loading gives a set that holds just what the file contains.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "EarPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    EarPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_EarPoint"),
                        Color = Brushes.Red,
                        PointType = StandardMeasurePointType.EarPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                // For a root holding only <SaddlePoint X="1" Y="2"/> and <ChinPoint X="3" Y="4"/>:
                // the Saddle block consumes the first element. The checks from NasalPoint through
                // LowerRootPoint all see ChinPoint and pass it by. The Chin block consumes it, the
                // LowerAnglePoint check sees the end tag, and ReadEndElement closes the root.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperSlotPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    UpperSlotPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperSlotPoint"),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperSlotPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperIncisorPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    UpperIncisorPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperIncisorPoint"),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperIncisorPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperRootPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    UpperRootPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperRootPoint"),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperRootPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "UpperCuspPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    UpperCuspPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_UpperCuspPoint"),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.UpperCuspPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                // If a file had OrbitalPoint before UpperCuspPoint, the UpperCusp check would see
                // OrbitalPoint and pass it by, and this block would consume OrbitalPoint.
                // UpperCuspPoint would then still be current when every check that follows fails,
                // and ReadEndElement would meet it instead of the closing tag.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "OrbitalPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    OrbitalPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_OrbitalPoint"),
                        Color = Brushes.Green,
                        PointType = StandardMeasurePointType.OrbitalPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerSlotPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    LowerSlotPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerSlotPoint"),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerSlotPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerIncisorPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    LowerIncisorPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerIncisorPoint"),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerIncisorPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerRootPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    LowerRootPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerRootPoint"),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerRootPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "ChinPoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    ChinPoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_ChinPoint"),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.ChinPoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                // After this last block, a file written by WriteXml leaves the reader on the
                // root's end tag, ready for ReadEndElement.
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "LowerAnglePoint")
                {
                    double x = ParseCoordinate(reader["X"]);
                    double y = ParseCoordinate(reader["Y"]);
                    LowerAnglePoint = new StandardMPoint(x, y)
                    {
                        Name = Rs.Instance.GetString("Measure_LowerAnglePoint"),
                        Color = Brushes.Blue,
                        PointType = StandardMeasurePointType.LowerAnglePoint,
                    };
                    if (reader.IsEmptyElement) reader.Read();
                }
                // Consumes the closing tag of the root so the caller's reader is left just after
                // this object.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Only points that are set are written, each as an empty element with X and Y attributes.
        /// The order here is the order ReadXml(XmlReader) expects, so adding or moving a point
        /// means changing both methods together.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The caller writes the wrapper element; only the child points are written here. A
            // null point produces no element, so when the file is loaded that point's property is
            // not touched.
            if (SaddlePoint != null)
            {
                // Element names match both the property names and the names the readers look up.
                // Renaming one side alone means that point is silently skipped on the next load.
                writer.WriteStartElement("SaddlePoint");
                // Coordinates are written in the invariant culture, so a file reads back the same
                // under any culture; see ParseCoordinate for files written before.
                writer.WriteAttributeString("X", SaddlePoint.X.ToString(CultureInfo.InvariantCulture));
                // A Y of 12.5 is written as "12.5" under any culture. A Y of NaN is written as
                // "NaN", which ParseCoordinate reads back in the invariant culture.
                writer.WriteAttributeString("Y", SaddlePoint.Y.ToString(CultureInfo.InvariantCulture));
                // An element with no content is closed in self-closing form, which is the form the
                // XmlReader overload steps past with its IsEmptyElement check.
                writer.WriteEndElement();
            }
            if (NasalPoint != null)
            {
                writer.WriteStartElement("NasalPoint");
                writer.WriteAttributeString("X", NasalPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", NasalPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (EarPoint != null)
            {
                writer.WriteStartElement("EarPoint");
                writer.WriteAttributeString("X", EarPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", EarPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (UpperSlotPoint != null)
            {
                writer.WriteStartElement("UpperSlotPoint");
                writer.WriteAttributeString("X", UpperSlotPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", UpperSlotPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (UpperIncisorPoint != null)
            {
                writer.WriteStartElement("UpperIncisorPoint");
                writer.WriteAttributeString("X", UpperIncisorPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", UpperIncisorPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (UpperRootPoint != null)
            {
                writer.WriteStartElement("UpperRootPoint");
                writer.WriteAttributeString("X", UpperRootPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", UpperRootPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (UpperCuspPoint != null)
            {
                writer.WriteStartElement("UpperCuspPoint");
                writer.WriteAttributeString("X", UpperCuspPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", UpperCuspPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (OrbitalPoint != null)
            {
                writer.WriteStartElement("OrbitalPoint");
                writer.WriteAttributeString("X", OrbitalPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", OrbitalPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (LowerSlotPoint != null)
            {
                writer.WriteStartElement("LowerSlotPoint");
                writer.WriteAttributeString("X", LowerSlotPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", LowerSlotPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (LowerIncisorPoint != null)
            {
                writer.WriteStartElement("LowerIncisorPoint");
                writer.WriteAttributeString("X", LowerIncisorPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", LowerIncisorPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (LowerRootPoint != null)
            {
                writer.WriteStartElement("LowerRootPoint");
                writer.WriteAttributeString("X", LowerRootPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", LowerRootPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            if (ChinPoint != null)
            {
                writer.WriteStartElement("ChinPoint");
                writer.WriteAttributeString("X", ChinPoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", ChinPoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
            // LowerAnglePoint is written last, matching the last check in ReadXml(XmlReader).
            if (LowerAnglePoint != null)
            {
                writer.WriteStartElement("LowerAnglePoint");
                writer.WriteAttributeString("X", LowerAnglePoint.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Y", LowerAnglePoint.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// All points are static, so every MeasurePoints instance reads, writes and clears the same
        /// single set. Loading through one instance replaces the points seen through all of them.
        /// </summary>
        public static MeasurePoint SaddlePoint { get; set; }
        /// <summary>
        /// Every point created in this class is a StandardMPoint with Name, Color and PointType
        /// set, but the properties are typed MeasurePoint, so outside code may assign other
        /// MeasurePoint values.
        /// </summary>
        public static MeasurePoint NasalPoint { get; set; }
        public static MeasurePoint EarPoint { get; set; }
        public static MeasurePoint UpperSlotPoint { get; set; }
        public static MeasurePoint UpperIncisorPoint { get; set; }
        public static MeasurePoint UpperRootPoint { get; set; }
        public static MeasurePoint UpperCuspPoint { get; set; }
        public static MeasurePoint OrbitalPoint { get; set; }
        public static MeasurePoint LowerSlotPoint { get; set; }
        public static MeasurePoint LowerIncisorPoint { get; set; }
        public static MeasurePoint LowerRootPoint { get; set; }
        public static MeasurePoint ChinPoint { get; set; }
        public static MeasurePoint LowerAnglePoint { get; set; }

        #endregion

        /// <summary>
        /// Each construction adds another handler to the static CultureChanged event, so the names
        /// are refreshed once per instance created; the handler also holds the instance alive
        /// through that event.
        /// </summary>
        public MeasurePoints()
        {
            // Subscribing here means names follow the current language from the moment an instance
            // exists, even for points loaded before the change.
            LocalizableResourceCulture.CultureChanged += LocalizableResourceCulture_CultureChanged;
        }

        /// <summary>
        /// Renames every point that is set to the text for the new language.
        /// </summary>
        private void LocalizableResourceCulture_CultureChanged(object sender, System.EventArgs e)
        {
            // Sender and event data are not used. The names are rebuilt from whatever text
            // Rs.Instance returns at the moment the event fires.
            UpdatePointNamesWithMultiLanguage();
        }

        #region Method

        /// <summary>
        /// Reads a coordinate as WriteXml writes it, in the invariant culture. Files written
        /// before used the writer's culture; a value the invariant culture cannot read without
        /// group separators, such as "12,5", is read in the current culture as it was then.
        /// </summary>
        private static double ParseCoordinate(string value)
        {
            // The result is only read when TryParse succeeds; otherwise control falls through to
            // the culture-dependent parse below.
            double result;
            // NumberStyles.Float allows surrounding white space, a leading sign, a decimal point
            // and an exponent, but no group separators. So " 1.5e2 " reads here as 150, while
            // "1,250.5" falls through to the parse below. A null value makes TryParse return false
            // instead of throwing.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            // Parse uses the current culture with its default styles, which do allow group
            // separators, so the result depends on the machine's settings. It throws
            // FormatException for text that neither culture accepts, and ArgumentNullException for
            // null, which is how a missing attribute surfaces from the XmlReader overload.
            return double.Parse(value);
        }

        /// <summary>
        /// 是否所有测点都不为空
        /// </summary>
        public static bool PointsIsNotNull()
        {
            // UpperCuspPoint is not part of this check, so the result can be true while
            // UpperCuspPoint is still null; every other one of the twelve points must be set.
            return !(SaddlePoint == null || NasalPoint == null || EarPoint == null || UpperSlotPoint == null || UpperIncisorPoint == null || UpperRootPoint == null || OrbitalPoint == null || LowerSlotPoint == null || LowerIncisorPoint == null || LowerRootPoint == null || ChinPoint == null || LowerAnglePoint == null);
        }

        /// <summary>
        /// 清空所有测点
        /// </summary>
        public static void Clear()
        {
            // Because the properties are static, this empties the points for every instance at
            // once. PointsIsNotNull returns false and WriteXml writes no child elements until
            // points are set again.
            SaddlePoint = null;
            NasalPoint = null;
            EarPoint = null;
            UpperSlotPoint = null;
            UpperIncisorPoint = null;
            UpperRootPoint = null;
            UpperCuspPoint = null;
            OrbitalPoint = null;
            LowerSlotPoint = null;
            LowerIncisorPoint = null;
            LowerRootPoint = null;
            ChinPoint = null;
            LowerAnglePoint = null;
        }

        /// <summary>
        /// 重置X线侧位头影测绘点数据
        /// </summary>
        public static void ResetData()
        {
            // Sets the same thirteen properties to null as Clear does, so after either call any
            // point missing from the next loaded file stays null.
            SaddlePoint = null;
            NasalPoint = null;
            EarPoint = null;
            UpperSlotPoint = null;
            UpperIncisorPoint = null;
            UpperRootPoint = null;
            UpperCuspPoint = null;
            OrbitalPoint = null;
            LowerSlotPoint = null;
            LowerIncisorPoint = null;
            LowerRootPoint = null;
            ChinPoint = null;
            LowerAnglePoint = null;
        }

        /// <summary>
        /// 加载语言包之后，同步更新点的名称
        /// </summary>
        public static void UpdatePointNamesWithMultiLanguage()
        {
            // Each set point is cast to StandardMPoint to reach its Name, so a point assigned from
            // outside with a different MeasurePoint type makes this cast throw.
            if (SaddlePoint != null)
            {
                ((StandardMPoint)SaddlePoint).Name = Rs.Instance.GetString("Measure_SaddlePoint").ConvertString();
            }
            // Null points are skipped, so renaming never creates a point; a point that is still
            // null after loading stays null.
            if (NasalPoint != null)
            {
                ((StandardMPoint)NasalPoint).Name = Rs.Instance.GetString("Measure_NasalPoint").ConvertString();
            }
            if (EarPoint != null)
            {
                ((StandardMPoint)EarPoint).Name = Rs.Instance.GetString("Measure_EarPoint").ConvertString();
            }
            if (UpperSlotPoint != null)
            {
                ((StandardMPoint)UpperSlotPoint).Name = Rs.Instance.GetString("Measure_UpperSlotPoint").ConvertString();
            }
            if (UpperIncisorPoint != null)
            {
                ((StandardMPoint)UpperIncisorPoint).Name = Rs.Instance.GetString("Measure_UpperIncisorPoint").ConvertString();
            }
            if (UpperRootPoint != null)
            {
                ((StandardMPoint)UpperRootPoint).Name = Rs.Instance.GetString("Measure_UpperRootPoint").ConvertString();
            }
            // UpperCuspPoint is renamed here like the others, even though PointsIsNotNull does not
            // look at it.
            if (UpperCuspPoint != null)
            {
                ((StandardMPoint)UpperCuspPoint).Name = Rs.Instance.GetString("Measure_UpperCuspPoint").ConvertString();
            }
            if (OrbitalPoint != null)
            {
                ((StandardMPoint)OrbitalPoint).Name = Rs.Instance.GetString("Measure_OrbitalPoint").ConvertString();
            }
            if (LowerSlotPoint != null)
            {
                ((StandardMPoint)LowerSlotPoint).Name = Rs.Instance.GetString("Measure_LowerSlotPoint").ConvertString();
            }
            if (LowerIncisorPoint != null)
            {
                ((StandardMPoint)LowerIncisorPoint).Name = Rs.Instance.GetString("Measure_LowerIncisorPoint").ConvertString();
            }
            if (LowerRootPoint != null)
            {
                ((StandardMPoint)LowerRootPoint).Name = Rs.Instance.GetString("Measure_LowerRootPoint").ConvertString();
            }
            if (ChinPoint != null)
            {
                ((StandardMPoint)ChinPoint).Name = Rs.Instance.GetString("Measure_ChinPoint").ConvertString();
            }
            // The keys match those the readers use when they create each point, so a renamed
            // point's text comes from the same resource entry as when it was loaded.
            if (LowerAnglePoint != null)
            {
                ((StandardMPoint)LowerAnglePoint).Name = Rs.Instance.GetString("Measure_LowerAnglePoint").ConvertString();
            }
        }

        #endregion
    }
}
