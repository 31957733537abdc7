/*
 * Holds twelve skull landmark points for one contrast set, loads them from an XElement, and keeps
 * their display names in step with the UI culture. ReadXml(XElement) looks up one child element
 * per point, parses its X and Y attributes and builds a StandardMPoint with a localized name, a
 * region colour and a point type. The constructor ties the instance to culture changes so that
 * UpdatePointNamesWithMultiLanguage renames whichever points exist. PointsIsNotNull tells callers
 * whether all twelve points are set. The XmlReader and XmlWriter members of IXmlSerializable have
 * empty bodies, so the XElement overload is the loading path in this class.
 */
using cymeTo.SkullMeasurements.Enums;
using cymeTo.SkullMeasurements.Model;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;
using System.Windows.Media;
using System.Windows;
using System.Xml.Linq;
using System.Globalization;

namespace cyleLio.Model
{
    /// <summary>
    /// Each point property is independent and may be null until ReadXml (or a caller) sets it.
    /// UpdatePointNamesWithMultiLanguage expects every non-null point to be a StandardMPoint.
    /// </summary>
    public class ContrastPoint : IXmlSerializable
    {

        /// <summary>
        /// Set by the constructor. Nothing else in this class reads or changes it.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 鞍点
        /// </summary>
        public MeasurePoint SaddlePoint { get; set; }

        /// <summary>
        /// 鼻尖
        /// </summary>
        public MeasurePoint NasalPoint { get; set; }

        /// <summary>
        /// 耳屏
        /// </summary>
        public MeasurePoint EarPoint { get; set; }

        /// <summary>
        /// 上牙槽点
        /// </summary>
        public MeasurePoint UpperSlotPoint { get; set; }

        /// <summary>
        /// 上中切点
        /// </summary>
        public MeasurePoint UpperIncisorPoint { get; set; }

        /// <summary>
        /// 上齿根点
        /// </summary>
        public MeasurePoint UpperRootPoint { get; set; }

        /// <summary>
        /// 眶下点
        /// </summary>
        public MeasurePoint OrbitalPoint { get; set; }

        /// <summary>
        /// 下牙槽点
        /// </summary>
        public MeasurePoint LowerSlotPoint { get; set; }

        /// <summary>
        /// 下中切点
        /// </summary>
        public MeasurePoint LowerIncisorPoint { get; set; }

        /// <summary>
        /// 下齿根点
        /// </summary>
        public MeasurePoint LowerRootPoint { get; set; }

        /// <summary>
        /// 颏下点
        /// </summary>
        public MeasurePoint ChinPoint { get; set; }

        /// <summary>
        /// 下颌角点
        /// </summary>
        public MeasurePoint LowerAnglePoint { get; set; }


        /// <summary>
        /// Returning null is the value IXmlSerializable expects when no schema is supplied.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// An overload of its own, not the IXmlSerializable member; callers must invoke it
        /// directly. Each point is read from a child named "ContrastPoint-" plus the property name,
        /// for example &lt;ContrastPoint-ChinPoint X="10" Y="20"/&gt;. When a child is missing or
        /// has no attributes, the matching property is left as it was rather than cleared. Calling
        /// this twice therefore merges: if a second element holds only NasalPoint, the other eleven
        /// points keep their earlier values.
        /// </summary>
        public void ReadXml(XElement element)
        {
            // The code declares every local up front, with one attribute pair and one coordinate
            // pair per point. Only elem is reused from one block to the next, so each block
            // overwrites it before testing it.
            XElement elem = null;
            XAttribute att = null, att1 = null;
            double saddlePointX = 0;
            double saddlePointY = 0;
            XAttribute att2 = null, att3 = null;
            double nasalPointX = 0;
            double nasalPointY = 0;
            XAttribute att4 = null, att5 = null;
            double earPointX = 0;
            double earPointY = 0;
            XAttribute att6 = null, att7 = null;
            double upperSlotPointX = 0;
            double upperSlotPointY = 0;
            XAttribute att8 = null, att9 = null;
            double upperIncisorPointX = 0;
            double upperIncisorPointY = 0;
            XAttribute att10 = null, att11 = null;
            double upperRootPointX = 0;
            double upperRootPointY = 0;
            XAttribute att12 = null, att13 = null;
            double orbitalPointX = 0;
            double orbitalPointY = 0;
            XAttribute att14 = null, att15 = null;
            double lowerSlotPointX = 0;
            double lowerSlotPointY = 0;
            XAttribute att16 = null, att17 = null;
            double lowerIncisorPointX = 0;
            double lowerIncisorPointY = 0;
            XAttribute att18 = null, att19 = null;
            double lowerRootPointX = 0;
            double lowerRootPointY = 0;
            XAttribute att20 = null, att21 = null;
            double chinPointX = 0;
            double chinPointY = 0;
            XAttribute att22 = null, att23 = null;
            double lowerAnglePointX = 0;
            double lowerAnglePointY = 0;

            // A null element, or one with no child elements, returns before any property is
            // touched, so every point keeps its current value.
            if (element == null)
                return;
            if (!element.HasElements)
                return;

            elem = element.Element("ContrastPoint-SaddlePoint");
            // HasAttributes is true for any attribute, not only X or Y. A child such as
            // <ContrastPoint-SaddlePoint Z="1"/> still enters the block and yields a point at (0,
            // 0).
            if (elem != null && elem.HasAttributes)
            {
                att = elem.Attribute("X");
                att1 = elem.Attribute("Y");
                // A missing X or Y attribute becomes 0, so a point with only X="12.5" loads as
                // (12.5, 0). A present but malformed value makes Double.Parse throw
                // FormatException. Points assigned earlier in this call stay set, and later ones
                // are not read. Parsing uses the invariant culture, so "12.5" reads the same
                // whatever the current thread culture is.
                saddlePointX = att != null ? Double.Parse(att.Value, CultureInfo.InvariantCulture) : 0;
                saddlePointY = att1 != null ? Double.Parse(att1.Value, CultureInfo.InvariantCulture) : 0;
                // A new StandardMPoint replaces the old instance, so any reference to the previous
                // point held elsewhere keeps the old coordinates. The resource key given to
                // GetString must match the key used in UpdatePointNamesWithMultiLanguage, or the
                // name changes after the next culture switch. The saddle, nasal and ear points are
                // coloured red.
                SaddlePoint = new StandardMPoint(saddlePointX, saddlePointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointSaddlePoint"), Color = Brushes.Red, PointType = StandardMeasurePointType.SaddlePoint };
            }

            // Same pattern as the saddle point: the child name, the resource key and the point
            // type all follow the property name.
            elem = element.Element("ContrastPoint-NasalPoint");
            if (elem != null && elem.HasAttributes)
            {
                att2 = elem.Attribute("X");
                att3 = elem.Attribute("Y");
                nasalPointX = att2 != null ? Double.Parse(att2.Value, CultureInfo.InvariantCulture) : 0;
                nasalPointY = att3 != null ? Double.Parse(att3.Value, CultureInfo.InvariantCulture) : 0;
                NasalPoint = new StandardMPoint(nasalPointX, nasalPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointNasalPoint"), Color = Brushes.Red, PointType = StandardMeasurePointType.NasalPoint };
            }

            elem = element.Element("ContrastPoint-EarPoint");
            if (elem != null && elem.HasAttributes)
            {
                att4 = elem.Attribute("X");
                att5 = elem.Attribute("Y");
                earPointX = att4 != null ? Double.Parse(att4.Value, CultureInfo.InvariantCulture) : 0;
                earPointY = att5 != null ? Double.Parse(att5.Value, CultureInfo.InvariantCulture) : 0;
                EarPoint = new StandardMPoint(earPointX, earPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointEarPoint"), Color = Brushes.Red, PointType = StandardMeasurePointType.EarPoint };
            }

            elem = element.Element("ContrastPoint-UpperSlotPoint");
            if (elem != null && elem.HasAttributes)
            {
                att6 = elem.Attribute("X");
                att7 = elem.Attribute("Y");
                upperSlotPointX = att6 != null ? Double.Parse(att6.Value, CultureInfo.InvariantCulture) : 0;
                upperSlotPointY = att7 != null ? Double.Parse(att7.Value, CultureInfo.InvariantCulture) : 0;
                // The upper slot, upper incisor, upper root and orbital points are coloured green.
                UpperSlotPoint = new StandardMPoint(upperSlotPointX, upperSlotPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperSlotPoint"), Color = Brushes.Green, PointType = StandardMeasurePointType.UpperSlotPoint };
            }

            elem = element.Element("ContrastPoint-UpperIncisorPoint");
            if (elem != null && elem.HasAttributes)
            {
                att8 = elem.Attribute("X");
                att9 = elem.Attribute("Y");
                upperIncisorPointX = att8 != null ? Double.Parse(att8.Value, CultureInfo.InvariantCulture) : 0;
                upperIncisorPointY = att9 != null ? Double.Parse(att9.Value, CultureInfo.InvariantCulture) : 0;
                // The initializer spans several lines, but the assignments match the one-line
                // blocks: a localized name, a colour and a point type.
                UpperIncisorPoint = new StandardMPoint(upperIncisorPointX, upperIncisorPointY)
                                                                   { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperIncisorPoint"), 
                                                                     Color = Brushes.Green, 
                                                                     PointType = StandardMeasurePointType.UpperIncisorPoint };
            }

            elem = element.Element("ContrastPoint-UpperRootPoint");
            if (elem != null && elem.HasAttributes)
            {
                att10 = elem.Attribute("X");
                att11 = elem.Attribute("Y");
                upperRootPointX = att10 != null ? Double.Parse(att10.Value, CultureInfo.InvariantCulture) : 0;
                upperRootPointY = att11 != null ? Double.Parse(att11.Value, CultureInfo.InvariantCulture) : 0;
                UpperRootPoint = new StandardMPoint(upperRootPointX, upperRootPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperRootPoint"), Color = Brushes.Green, PointType = StandardMeasurePointType.UpperRootPoint };
            }

            // The orbital point sits between the upper-jaw points and shares their green colour,
            // although its child element has no "Upper" prefix.
            elem = element.Element("ContrastPoint-OrbitalPoint");
            if (elem != null && elem.HasAttributes)
            {
                att12 = elem.Attribute("X");
                att13 = elem.Attribute("Y");
                orbitalPointX = att12 != null ? Double.Parse(att12.Value, CultureInfo.InvariantCulture) : 0;
                orbitalPointY = att13 != null ? Double.Parse(att13.Value, CultureInfo.InvariantCulture) : 0;
                OrbitalPoint = new StandardMPoint(orbitalPointX, orbitalPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointOrbitalPoint"), Color = Brushes.Green, PointType = StandardMeasurePointType.OrbitalPoint };
            }

            elem = element.Element("ContrastPoint-LowerSlotPoint");
            if (elem != null && elem.HasAttributes)
            {
                att14 = elem.Attribute("X");
                att15 = elem.Attribute("Y");
                lowerSlotPointX = att14 != null ? Double.Parse(att14.Value, CultureInfo.InvariantCulture) : 0;
                lowerSlotPointY = att15 != null ? Double.Parse(att15.Value, CultureInfo.InvariantCulture) : 0;
                // The five points from here to the end (lower slot, lower incisor, lower root,
                // chin and lower angle) are coloured blue.
                LowerSlotPoint = new StandardMPoint(lowerSlotPointX, lowerSlotPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerSlotPoint"), Color = Brushes.Blue, PointType = StandardMeasurePointType.LowerSlotPoint };
            }

            elem = element.Element("ContrastPoint-LowerIncisorPoint");
            if (elem != null && elem.HasAttributes)
            {
                att16 = elem.Attribute("X");
                att17 = elem.Attribute("Y");
                lowerIncisorPointX = att16 != null ? Double.Parse(att16.Value, CultureInfo.InvariantCulture) : 0;
                lowerIncisorPointY = att17 != null ? Double.Parse(att17.Value, CultureInfo.InvariantCulture) : 0;
                LowerIncisorPoint = new StandardMPoint(lowerIncisorPointX, lowerIncisorPointY)
                                                                   { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerIncisorPoint"), 
                                                                     Color = Brushes.Blue, 
                                                                     PointType = StandardMeasurePointType.LowerIncisorPoint };
            }

            elem = element.Element("ContrastPoint-LowerRootPoint");
            if (elem != null && elem.HasAttributes)
            {
                att18 = elem.Attribute("X");
                att19 = elem.Attribute("Y");
                lowerRootPointX = att18 != null ? Double.Parse(att18.Value, CultureInfo.InvariantCulture) : 0;
                lowerRootPointY = att19 != null ? Double.Parse(att19.Value, CultureInfo.InvariantCulture) : 0;
                LowerRootPoint = new StandardMPoint(lowerRootPointX, lowerRootPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerRootPoint"), Color = Brushes.Blue, PointType = StandardMeasurePointType.LowerRootPoint };
            }

            // As in every block, a malformed X or Y here throws after the earlier points have been
            // assigned, so the object can end up holding a mix of new and old points.
            elem = element.Element("ContrastPoint-ChinPoint");
            if (elem != null && elem.HasAttributes)
            {
                att20 = elem.Attribute("X");
                att21 = elem.Attribute("Y");
                chinPointX = att20 != null ? Double.Parse(att20.Value, CultureInfo.InvariantCulture) : 0;
                chinPointY = att21 != null ? Double.Parse(att21.Value, CultureInfo.InvariantCulture) : 0;
                ChinPoint = new StandardMPoint(chinPointX, chinPointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointChinPoint"), Color = Brushes.Blue, PointType = StandardMeasurePointType.ChinPoint };
            }

            // This is the last block. Nothing runs after it, so the method has no final check that
            // all twelve points were found; PointsIsNotNull does that check on request.
            elem = element.Element("ContrastPoint-LowerAnglePoint");
            if (elem != null && elem.HasAttributes)
            {
                att22 = elem.Attribute("X");
                att23 = elem.Attribute("Y");
                lowerAnglePointX = att22 != null ? Double.Parse(att22.Value, CultureInfo.InvariantCulture) : 0;
                lowerAnglePointY = att23 != null ? Double.Parse(att23.Value, CultureInfo.InvariantCulture) : 0;
                LowerAnglePoint = new StandardMPoint(lowerAnglePointX, lowerAnglePointY) { Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerAnglePoint"), Color = Brushes.Blue, PointType = StandardMeasurePointType.LowerAnglePoint };
            }
        }

        /// <summary>
        /// Has an empty body. An XmlSerializer pass through this member sets no point, so loading
        /// goes through the XElement overload.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
        }
        /// <summary>
        /// Has an empty body. XmlSerializer writes only its own wrapper element for this object,
        /// with no point data inside.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
        }

        /// <summary>
        /// The constructor leaves every point null until ReadXml or a caller assigns one.
        /// </summary>
        public ContrastPoint(int id)
        {
            Id = id;
            // The handler renames whichever points exist when the culture changes. Points that
            // ReadXml creates later read the current culture's name themselves.
            cymeTo.Resources.LocalizableResourceCulture.CultureChanged += (sender, e) =>
            {
                UpdatePointNamesWithMultiLanguage();
            };
        }

        /// <summary>
        /// A point at (0, 0) counts as present. Only null makes this false, so a child that had
        /// attributes but no X or Y still passes.
        /// </summary>
        public bool PointsIsNotNull()
        {
            // Short-circuit OR: the first null point found ends the check with false. All twelve
            // properties must be non-null to reach the true branch.
            if (SaddlePoint == null || NasalPoint == null || EarPoint == null
                   || UpperSlotPoint == null || UpperIncisorPoint == null || UpperRootPoint == null || OrbitalPoint == null
                   || LowerSlotPoint == null || LowerIncisorPoint == null || LowerRootPoint == null || ChinPoint == null || LowerAnglePoint == null) { return false; }
            return true;
        }

        /// <summary>
        /// Only the Name of each point is reset; coordinates, colour and point type stay as they
        /// are. Null points are skipped, so calling this before ReadXml does nothing.
        /// </summary>
        public void UpdatePointNamesWithMultiLanguage()
        {
            // The cast requires the stored point to be a StandardMPoint. A different MeasurePoint
            // type set through the public setter would throw InvalidCastException here, and the
            // later points would not be renamed.
            if (SaddlePoint != null)
                ((StandardMPoint)SaddlePoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointSaddlePoint");

            if (NasalPoint != null)
                ((StandardMPoint)NasalPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointNasalPoint");

            if (EarPoint != null)
                ((StandardMPoint)EarPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointEarPoint");

            if (UpperSlotPoint != null)
                ((StandardMPoint)UpperSlotPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperSlotPoint");

            if (UpperIncisorPoint != null)
                ((StandardMPoint)UpperIncisorPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperIncisorPoint");

            if (UpperRootPoint != null)
                ((StandardMPoint)UpperRootPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointUpperRootPoint");

            if (OrbitalPoint != null)
                ((StandardMPoint)OrbitalPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointOrbitalPoint");

            if (LowerSlotPoint != null)
                ((StandardMPoint)LowerSlotPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerSlotPoint");

            if (LowerIncisorPoint != null)
                ((StandardMPoint)LowerIncisorPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerIncisorPoint");

            if (LowerRootPoint != null)
                ((StandardMPoint)LowerRootPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerRootPoint");

            if (ChinPoint != null)
                ((StandardMPoint)ChinPoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointChinPoint");

            // Each resource key here must stay identical to the one ReadXml uses for the same
            // point, so a renamed key has to change in both places.
            if (LowerAnglePoint != null)
                ((StandardMPoint)LowerAnglePoint).Name = cymeTo.SkullMeasurements.Properties.Rs.Instance.GetString("ContrastPointLowerAnglePoint");
        }
    }
}
