/*
 * Builds a bindable list with one NameValueObject per value of a non-flags enum, in Enum.GetValues
 * order. Each entry gets the member name, text looked up for that name, and the typed value.
 */
namespace cymeTo.ClinicalDiagnosis.Windows.Commons
{
    using System;
    using System.Text;

    using cymeTo.ClinicalDiagnosis;
    using cymeTo.ClinicalDiagnosis.Windows.Data;
    using System.Collections.ObjectModel;
    using cyleLio.Core.Model;
    using cymeTo.Presentation.Commons;

    public class ArrayListUtil
    {
        public static ObservableCollection<NameValueObject> CastToList(Type value)
        {
            Type type = value;
            if (type.GetCustomAttributes(typeof(System.FlagsAttribute), false).Length > 0)
            {
                throw new ArgumentException("FlagsAttribute is not supported.");
            }
            ObservableCollection<NameValueObject> arrayList = new ObservableCollection<NameValueObject>();
            Array values = Enum.GetValues(type);

            foreach (var item in values)
            {
                NameValueObject nameValueObject = new NameValueObject();
                nameValueObject.Name = Enum.GetName(type, item);
                // The text is looked up by the member name, not by the LocalizableDescription ID.
                // For example, ClinicalFaceTypes.Longer is looked up as "Longer".
                nameValueObject.Value = LanguageHelper.GetString(nameValueObject.Name, Window.ResourceID);
                // Tag keeps the value typed as the enum itself, so binding to Tag yields an enum
                // rather than a plain integer.
                nameValueObject.Tag = Convert.ChangeType(item, type);

                arrayList.Add(nameValueObject);
            }

            return arrayList;
        }
    }
}
