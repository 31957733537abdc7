using System;
using System.ComponentModel;
using System.Xml;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Typed attribute access for the settings document. Values are written and read through
    /// the type's TypeConverter in the invariant culture (colours, enums, dates, bools), so
    /// GetAttribute&lt;T&gt; reads back what SetAttribute wrote. A missing attribute reads as
    /// null, or default(T).
    /// </summary>
    public static class XmlNodeExtensions
    {
        public static string GetAttribute(this XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        public static T GetAttribute<T>(this XmlNode node, string name)
        {
            string text = node.GetAttribute(name);
            if (text == null)
            {
                return default(T);
            }
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
            {
                return (T)(object)text;
            }
            return (T)TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        public static void SetAttribute(this XmlNode node, string name, object value)
        {
            string text = value == null ? string.Empty
                : value as string ?? TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
            {
                XmlDocument document = node as XmlDocument ?? node.OwnerDocument;
                attribute = node.Attributes.Append(document.CreateAttribute(name));
            }
            attribute.Value = text;
        }
    }
}
