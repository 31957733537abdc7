using System;
using System.Globalization;

namespace cymeTo.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Reads a public property by its name, as configuration files name them, converted to T.
        /// </summary>
        public static T GetPropertyValue<T>(this object source, string propertyName)
        {
            var property = source.GetType().GetProperty(propertyName);
            if (property == null)
            {
                throw new ArgumentException(string.Format("{0} has no property {1}.", source.GetType().Name, propertyName), nameof(propertyName));
            }
            return (T)Convert.ChangeType(property.GetValue(source, null), typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
