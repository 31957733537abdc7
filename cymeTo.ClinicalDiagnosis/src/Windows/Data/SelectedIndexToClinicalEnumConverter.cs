/*
 * Maps an enum-typed property to a selector's zero-based index by skipping each enum's None
 * member. Convert subtracts one, so None becomes -1 and the first real member becomes 0.
 * ConvertBack adds one back and picks the enum type by the binding target type's short Name. The
 * mapping holds only while None is 0 and the other members follow consecutively.
 */
namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class SelectedIndexToClinicalEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ev = value.GetType();

            // The boxed value is unboxed as int. For example, ClinicalFaceTypes.Longer (2) gives
            // index 1.
            int index = (int)value;
            return index - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // -1 is the selector's no-selection index, so clearing the selection leaves the
            // property unchanged instead of writing None. Convert.ToInt32 turns a null value into
            // 0, which maps to the first real member.
            if (System.Convert.ToInt32(value) == -1)
            {
                return Binding.DoNothing;
            }

            // Matching uses Type.Name without the namespace. Any type not listed, including a
            // Nullable<T> target whose Name is "Nullable`1", gets Binding.DoNothing and the source
            // is not updated.
            switch (targetType.Name)
            {
                case "ClinicalFaceTypes":
                    // Index 0 gives (ClinicalFaceTypes)0 + 1 = Average, and index 2 gives Shorter.
                    // The cast does not check range, so an index past the last member still
                    // produces a numeric enum value.
                    return (ClinicalFaceTypes)System.Convert.ToInt32(value) + 1;
                case "ClinicalFacialSymmetry":
                    return (ClinicalFacialSymmetry)System.Convert.ToInt32(value) + 1;
                case "ClinicalChinCenterLine":
                    return (ClinicalChinCenterLine)System.Convert.ToInt32(value) + 1;
                case "ClinicalLipsClosed":
                    return (ClinicalLipsClosed)System.Convert.ToInt32(value) + 1;
                case "ClinicalOneThirdUnderSurface":
                    return (ClinicalOneThirdUnderSurface)System.Convert.ToInt32(value) + 1;
                case "ClinicalLipContour":
                    return (ClinicalLipContour)System.Convert.ToInt32(value) + 1;
                case "ClinicalJawType":
                    return (ClinicalJawType)System.Convert.ToInt32(value) + 1;
                case "ClinicalSideFaceType":
                    return (ClinicalSideFaceType)System.Convert.ToInt32(value) + 1;
                case "IntraoralDentitionTypes":
                    return (IntraoralDentitionTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralWrongTypes":
                    return (IntraoralWrongTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralMolarRelationShips":
                    return (IntraoralMolarRelationShips)System.Convert.ToInt32(value) + 1;
                case "IntraoralIncisorCenterLineTypes":
                    return (IntraoralIncisorCenterLineTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralIncisorOverbiteTypes":
                    return (IntraoralIncisorOverbiteTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralIncisorCoverTypes":
                    return (IntraoralIncisorCoverTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralArchSemmetryTypes":
                    return (IntraoralArchSemmetryTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralArchProtusionTypes":
                    return (IntraoralArchProtusionTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralArchWidthTypes":
                    return (IntraoralArchWidthTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralArchFormTypes":
                    return (IntraoralArchFormTypes)System.Convert.ToInt32(value) + 1;
                case "IntraoralToothSpaceTypes":
                    return (IntraoralToothSpaceTypes)System.Convert.ToInt32(value) + 1;
                case "OralHygiene":
                    return (OralHygiene)System.Convert.ToInt32(value) + 1;
                case "PeriodontalStone":
                    return (PeriodontalStone)System.Convert.ToInt32(value) + 1;
                case "GingivalHyperplasia":
                    return (GingivalHyperplasia)System.Convert.ToInt32(value) + 1;
                case "GingivalRecession":
                    return (GingivalRecession)System.Convert.ToInt32(value) + 1;
                case "MouthOpeningDegree":
                    return (MouthOpeningDegree)System.Convert.ToInt32(value) + 1;
                case "MouthOpeningType":
                    return (MouthOpeningType)System.Convert.ToInt32(value) + 1;
                case "JointActivity":
                    return (JointActivity)System.Convert.ToInt32(value) + 1;
                case "JointMurmur":
                    return (JointMurmur)System.Convert.ToInt32(value) + 1;
                case "Pain":
                    return (Pain)System.Convert.ToInt32(value) + 1;


                // A new enum needs a case here; otherwise its selections never reach the source.
                default:
                    return Binding.DoNothing;
            }
        }
    }
}
