/*
 * Small shared helpers: the XML root name of a type, and the text inside the parentheses of a
 * label.
 */
using System;
using System.Xml.Serialization;

namespace cymeTo.SkullMeasurements.Common
{
    public static class Helper
    {
        public static string DefaultTextColor = "#222222";

        public static string GetXmlRoot(Type type)
        {
            string attributeName = type.Name;

            // Only an XmlRoot attribute declared directly on the type counts; without one, the
            // type's simple name is returned.
            object[] attributes = type.GetCustomAttributes(typeof(XmlRootAttribute), false);
            if (attributes.Length != 0)
            {
                attributeName = (attributes[0] as XmlRootAttribute).ElementName;
            }

            return attributeName;
        }

        //获取动作名称
        public static string ConvertString(this string content)
        {
            string remark = string.Empty;
            string[] sArray = content.Split('(');
            // Needs exactly one '(': "Move (Left)" gives "Left", while no bracket or several give
            // an empty string.
            if (sArray.Length == 2)
            {
                remark = sArray[1].Replace(")","");
            }
            return remark;
        }
    }
}
