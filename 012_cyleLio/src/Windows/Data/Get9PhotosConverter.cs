using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    /// <summary>
    /// Splits the photo dictionary for the two sides of a view: "left" picks the two-photo set, any
    /// other parameter picks the nine-photo set.
    /// </summary>
    public class Get9PhotosConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is Dictionary<string, object>)
            {
                // Equals is called on the parameter, so only a string "left" matches; a null
                // parameter falls through to the nine-photo set.
                if (parameter != null && parameter.Equals("left"))
                {
                    var obj = (Dictionary<string, object>)value;
                    // Every key is always present in the result, with null for a missing photo, so
                    // bindings on a key never fail.
                    return new Dictionary<string, object>
                    {
                        {"front", obj.ContainsKey("front")?obj["front"]:null},
                        {"left45", obj.ContainsKey("left45")?obj["left45"]:null},
                    };
                }
                else
                {
                    var obj = (Dictionary<string, object>)value;
                    return new Dictionary<string, object>
                    {
                        {"left", obj.ContainsKey("left")?obj["left"]:null},
                        {"left90", obj.ContainsKey("left90")?obj["left90"]:null},
                        {"maxL", obj.ContainsKey("maxL") ? obj["maxL"] : null},
                        {"bracketLateralLeft", obj.ContainsKey("bracketLateralLeft")?obj["bracketLateralLeft"]:null},
                        {"maxLM", obj.ContainsKey("maxLM")?obj["maxLM"]:null},
                        {"maxLMU", obj.ContainsKey("maxLMU")?obj["maxLMU"]:null},
                        {"maxLML", obj.ContainsKey("maxLML")?obj["maxLML"]:null},
                        {"photoKey8", obj.ContainsKey("photoKey8")?obj["photoKey8"]:null},
                        {"photoKey9", obj.ContainsKey("photoKey9")?obj["photoKey9"]:null},
                    };
                }
            }
            // A value that is not this dictionary type is passed through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
