/*
 * WPF value converter that decides whether a control is shown from the current ClinicalTypes value
 * and a control name passed as the converter parameter; each name is Visible only for its listed
 * clinical types, and every other pairing is Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    public class ClinicalTypeToDentalCheckViewVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // value must be a boxed ClinicalTypes; null or another type makes this cast throw.
            ClinicalTypes clinicalType = (ClinicalTypes)value;
            string controlName = (string)parameter;
            if ((clinicalType == ClinicalTypes.Face_AnterView ||
                 clinicalType == ClinicalTypes.Face_SideView))
			{
                if (controlName == "FaceStandardLineView")
                {
                    return Visibility.Visible;
                }
            }

            if (clinicalType == ClinicalTypes.Intraoral_Dentition ||
                clinicalType == ClinicalTypes.PeriodontalCondition ||
                clinicalType == ClinicalTypes.FunctionCheck
               )
            {
                if (controlName == "DentalCheckView")
                {
                    return Visibility.Visible;
                }
            }

            if (clinicalType == ClinicalTypes.Intraoral_IncisorCenterLine &&
                controlName == "FaceIncisorIndicator")
            {
                return Visibility.Visible;
            }
            if (clinicalType == ClinicalTypes.Intraoral_IncisorOverbite &&
              controlName == "OverbiteStandardLines")
            {
                return Visibility.Visible;
            }
            if (clinicalType == ClinicalTypes.Intraoral_ToothSpace &&
                controlName == "DentalSpaceView")
            {
                return Visibility.Visible;
            }
            if (clinicalType == ClinicalTypes.BoltonIndex &&
                   controlName == "BoltonIndexLinesView")
            {
                return Visibility.Visible;
            }

            // For example, Intraoral_ToothSpace with parameter "DentalCheckView" matches no branch
            // and ends here as Collapsed, taking no layout space.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing tells WPF to leave the source untouched, so the conversion only
            // runs one way.
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
