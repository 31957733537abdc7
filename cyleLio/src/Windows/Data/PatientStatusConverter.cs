/*
 * Turns an int status code into display text looked up through Rs.GetStringValue by resource key.
 * Literal codes and members of PatientDataStatus and StandardStatus, cast to int, share one
 * switch, so every label must have a distinct value. A null value leaves the target unchanged, and
 * a code with no case clears it. The conversion is one-way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using cyleLio.Properties;

namespace cyleLio.Windows.Data
{
    public class PatientStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int data;
            // A null value, such as an unset source, returns Binding.DoNothing so the target keeps
            // its current text instead of being blanked.
            if (value != null)
            {
                // Unboxing needs a boxed int or an int-based enum; a boxed long or a string makes
                // this cast throw.
                data = (int)value;
            }
            else
            {
                return Binding.DoNothing;
            }

            string result;

            // Because enum members cast to int sit beside literal codes such as 1, 2, 10, 21 to
            // 26, 100 and 101, an enum member equal to any of them would be a duplicate case label
            // and the switch would not compile.
            switch (data)
            {
                // 100 and 100 + 1 are constant expressions, so 101 is a label of its own; a value
                // of 101 reaches the Rs_Data_Correct_Status lookup, not this one.
                case 100:
                    result = Rs.GetStringValue("Rs_Data_Completed_Status");
                    break;
                case (int)PatientDataStatus.Save:
                    result = Rs.GetStringValue("Rs_Data_TempSave_Status");
                    break;
                case (int)PatientDataStatus.Reupload:
                    result = Rs.GetStringValue("Rs_Data_ModifyNoUpload_Status");
                    break;
                case 1:
                    result = Rs.GetStringValue("Rs_Data_Current_Status");
                    break;
                case 2:
                    result = Rs.GetStringValue("Rs_Data_OK_Status");
                    break;
                case (int)PatientDataStatus.Upload:
                    result = Rs.GetStringValue("Rs_Data_WillClear_Status");
                    break;
                case 10:
                    result = Rs.GetStringValue("Rs_Data_MisAlign_Status");
                    break;
                case 100 + 1:
                    result = Rs.GetStringValue("Rs_Data_Correct_Status");
                    break;
                case (int)PatientDataStatus.Return:
                    result = Rs.GetStringValue("");
                    break;
                case (int)PatientDataStatus.Err:
                    result = Rs.GetStringValue("");
                    break;
                case (int)PatientDataStatus.CancelBack:
                    result = Rs.GetStringValue("");
                    break;
                case 21:
                    result = Rs.GetStringValue("");
                    break;
                case 22:
                    result = Rs.GetStringValue("");
                    break;
                case 23:
                    result = Rs.GetStringValue("");
                    break;
                case 24:
                    result = Rs.GetStringValue("");
                    break;
                case 25:
                    result = Rs.GetStringValue("");
                    break;
                case 26:
                    result = Rs.GetStringValue("");
                    break;
                // StandardStatus members share the switch with the patient data codes, so one
                // converter handles both lists; a value equal to StandardStatus.All yields the
                // Rs_Data_All text.
                case (int)StandardStatus.All:
                    result = Rs.GetStringValue("Rs_Data_All");
                    break;
                case (int)StandardStatus.AugenDown:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.CervicalUpOrDown:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.LeftJob:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.Profile:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.RightJob:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.SimplicityFace:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.SitSmile:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.StupidMouth:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.SwayHead:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.TiltRight:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.UpFace:
                    result = Rs.GetStringValue("");
                    break;
                case (int)StandardStatus.N:
                    result = Rs.GetStringValue("");
                    break;
                // Any code not listed gives empty text rather than Binding.DoNothing, so the bound
                // text is cleared instead of kept.
                default:
                    result = string.Empty;
                    break;
            }

            return result;
        }
        /// <summary>
        /// Only one-way bindings are supported; a binding that writes back to the source would
        /// throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
