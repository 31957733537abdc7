using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// The cuts of one tooth in a step (StepBase.UpperToothCuts/LowerToothCuts). Nothing in the
    /// program reads its content, so it keeps the element it was read from and writes it back
    /// unchanged.
    /// </summary>
    public class ToothCutsModelBase : IXmlSerializable
    {
        private XElement content = new XElement("ToothCutsModelBase");

        public ToothCutsModelBase()
        {
        }

        public void ReadXml(XElement element)
        {
            if (element == null)
                return;
            content = new XElement(element);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            ReadXml((XElement)XNode.ReadFrom(reader));
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (XAttribute attribute in content.Attributes())
                writer.WriteAttributeString(attribute.Name.LocalName, attribute.Name.NamespaceName, attribute.Value);
            foreach (XNode node in content.Nodes())
                node.WriteTo(writer);
        }
    }
}
