/*
 * Narrows a key-to-photo dictionary to a fixed set of slots. The parameter "left" gives the two
 * slots front and left45, and any other parameter gives nine slots from left to photoKey9. Every
 * slot is always present, holding null when the source lacks that photo. A value that is not a
 * Dictionary<string, object> is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class Get9PhotosConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source gives null, not a dictionary of empty slots.
            if (value == null)
                return null;

            if (value is Dictionary<string, object>)
            {
                // Equals matches only the string "left", so a null parameter or any other value
                // selects the nine-slot set.
                if (parameter != null && parameter.Equals("left"))
                {
                    var photos = (Dictionary<string, object>)value;
                    // For example, a source holding only front gives front mapped to that photo
                    // and left45 mapped to null.
                    return new Dictionary<string, object>
                    {
                        {"front", photos.ContainsKey("front")?photos["front"]:null},
                        {"left45", photos.ContainsKey("left45")?photos["left45"]:null},
                    };
                }
                else
                {
                    var photos = (Dictionary<string, object>)value;
                    return new Dictionary<string, object>
                    {
                        {"left", photos.ContainsKey("left")?photos["left"]:null},
                        {"left90", photos.ContainsKey("left90")?photos["left90"]:null},
                        {"maxL", photos.ContainsKey("maxL") ? photos["maxL"] : null},
                        {"bracketLateralLeft", photos.ContainsKey("bracketLateralLeft")?photos["bracketLateralLeft"]:null},
                        {"maxLM", photos.ContainsKey("maxLM")?photos["maxLM"]:null},
                        {"maxLMU", photos.ContainsKey("maxLMU")?photos["maxLMU"]:null},
                        {"maxLML", photos.ContainsKey("maxLML")?photos["maxLML"]:null},
                        {"photoKey8", photos.ContainsKey("photoKey8")?photos["photoKey8"]:null},
                        {"photoKey9", photos.ContainsKey("photoKey9")?photos["photoKey9"]:null},
                    };
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so the binding must not write back.
            throw new System.NotSupportedException();
        }
    }
}
