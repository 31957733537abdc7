/*
 * One-way converter from ClinicalTypes to Visibility. It returns Visible for the intraoral
 * findings after Intraoral_Dentition, plus BoltonIndex and TemporalJointExamination. It returns
 * Collapsed for None, both face views, Intraoral_Dentition, PeriodontalCondition and
 * FunctionCheck.
 */
namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using System;
    using System.Windows.Data;
    using System.Windows;

    public class ClinicalTypeToViewportLayoutVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ClinicalTypes p = (ClinicalTypes)value;
            switch (p)
            {
                case ClinicalTypes.Intraoral_Wrong:
                case ClinicalTypes.Intraoral_MolarRelationShip:
                case ClinicalTypes.Intraoral_IncisorCenterLine:
                case ClinicalTypes.Intraoral_IncisorOverbite:
                case ClinicalTypes.Intraoral_IncisorCover:
                case ClinicalTypes.Intraoral_ArchSymmetry:
                case ClinicalTypes.Intraoral_ArchProtusion:
                case ClinicalTypes.Intraoral_ArchWidth:
                case ClinicalTypes.Intraoral_ArchForm:
                case ClinicalTypes.Intraoral_ToothSpace:
                case ClinicalTypes.BoltonIndex:
                case ClinicalTypes.TemporalJointExamination:
                    return Visibility.Visible;
            }

            // Any value not listed above, including ones added to ClinicalTypes later, falls
            // through to Collapsed.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the forward direction is supported, so the binding must not push values back.
            throw new NotImplementedException();
        }
    }
}
