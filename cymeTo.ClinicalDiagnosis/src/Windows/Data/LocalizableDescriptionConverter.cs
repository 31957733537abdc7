namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using Commons;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Shows a finding's enum value as the text of its LocalizableDescription (None gives the empty
    /// ClinicalItem_None), read in the current culture at each conversion.
    /// </summary>
    public class LocalizableDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (var attr in value.GetType().GetField(value.ToString()).GetCustomAttributes(false))
            {
                if (attr is LocalizableDescriptionAttribute)
                {
                    return (attr as LocalizableDescriptionAttribute).Description;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
