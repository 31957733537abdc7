using System.Xml.Linq;
using System.Xml.Serialization;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// The largest IPR (positive) or space (negative) value, in mm, that a contact site reaches,
    /// and the step where it is reached. StepBase saves it with XmlSerializer (one child element
    /// per property) and reads it back with GetInstanceFromXElement.
    /// </summary>
    public class MaxIPRSiteValueInfo
    {
        public string SiteType { get; set; }

        public string SiteCode { get; set; }

        public double IPRSpaceValue { get; set; }

        public int StepIndex { get; set; }

        public MaxIPRSiteValueInfo()
        {
        }

        /// <summary>
        /// Reads the element XmlSerializer writes for this type; returns null for a null element.
        /// </summary>
        public static MaxIPRSiteValueInfo GetInstanceFromXElement(XElement element)
        {
            if (element == null)
                return null;
            return (MaxIPRSiteValueInfo)new XmlSerializer(typeof(MaxIPRSiteValueInfo)).Deserialize(element.CreateReader());
        }
    }
}
