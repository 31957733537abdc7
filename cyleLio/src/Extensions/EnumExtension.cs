/*
 * Turns enum values into display text taken from EnumLocalizationAttribute markers on the enum's
 * fields, in a long form and a short form. Each public method starts from the value's own name via
 * ToString and lets a private helper overwrite it only when a matching attribute exists, so an
 * unmarked member yields its plain name. The short-form helper falls back to the long-form helper.
 * The plural methods apply the single-value methods to every member that Enum.GetValues lists for
 * the value's type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using cyleLio.Core.Attributes;
using cyleLio.Properties;

namespace cyleLio.Extensions
{
    /// <summary>
    ///     Class EnumExtension.
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        ///    Get localization attributes for enum.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>EnumLocalizationAttribute[].</returns>
        private static EnumLocalizationAttribute[] GetEnumLocalization(this Enum value)
        {
            // Looks up the public field whose name equals the value's text and returns only
            // attributes declared on it, since inherit is false; an unmarked member gives an empty
            // array.
            return (EnumLocalizationAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(EnumLocalizationAttribute), false);
        }

        /// <summary>
        ///     Get description from the localization attributes.
        /// </summary>
        /// <param name="attributes">The localization attributes.</param>
        /// <param name="text">The text, replaced by the description if one is found.</param>
        private static void GetDescription(object attributes, ref string text)
        {
            if (attributes == null)
                return;

            // Takes the first attribute not marked IsShortForm and passes its Description to
            // Rs.GetStringValue; if there is none, text keeps the name it came in with.
            var description = ((IEnumerable<EnumLocalizationAttribute>)attributes).FirstOrDefault(x => !x.IsShortForm);

            if (description != null)
                text = Rs.GetStringValue(description.Description);
        }

        public static string GetDescription(this Enum value)
        {
            var description = value.ToString();
            GetDescription(value.GetEnumLocalization(), ref description);

            return description;
        }

        public static IList<string> GetDescriptions(this Enum value)
        {
            // Lists every value of the enum type in the order Enum.GetValues returns them; the
            // argument's own value only selects the type.
            var values = Enum.GetValues(value.GetType());

            List<string> descriptions = new List<string>();
            foreach (Enum e in values)
            {
                descriptions.Add(e.GetDescription());
            }

            return descriptions;
        }

        public static string GetShortFormDescription(this Enum value)
        {
            string description = value.ToString();
            GetShortFormDescription(value.GetEnumLocalization(), ref description);
            return description;
        }

        private static void GetShortFormDescription(object attributes, ref string text)
        {
            if (attributes == null)
                return;

            // Prefers a short-form attribute, and when none exists runs the long-form lookup, so
            // text stays the member name only if neither kind is present.
            var description = ((IEnumerable<EnumLocalizationAttribute>)attributes).FirstOrDefault(x => x.IsShortForm);
            if (description != null)
                text = Rs.GetStringValue(description.Description);
            else
                GetDescription(attributes, ref text);
        }



        public static IList<string> GetShortFormDescriptions(this Enum value)
        {
            var values = Enum.GetValues(value.GetType());

            List<string> descriptions = new List<string>();
            foreach (Enum e in values)
            {
                descriptions.Add(e.GetShortFormDescription());
            }

            return descriptions;
        }
    }
}
