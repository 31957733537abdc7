using System.IO;
using System.Xml.Serialization;

namespace cymeTo.Core.Helpers
{
    /// <summary>
    /// Saves an object to an XML file with XmlSerializer (its runtime type).
    /// </summary>
    public static class SerializationHelper
    {
        public static void XmlSerialize(string path, object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (StreamWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, obj);
            }
        }
    }
}
