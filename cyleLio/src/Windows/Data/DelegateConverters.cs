/*
 * Turns a treatment step and its plan into one IPRSiteInfo for each pair of neighbouring teeth in
 * each non-null arch. Each site sits midway between the two teeth and carries the step's IPR for
 * that pair when there is one. The binding must supply the step first and the plan second. The
 * other converters map a GalleryViewMode to a button Visibility or a bool.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cymeTo.Algorithm3D;
using cymeTo.Windows.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace cyleLio.Windows.Data
{
    public class DelegateConverters
    {
        #region Dentition Longotudinal

        public static DelegateMultiConverter DentalTreatmentStepToIPRSiteInfosMultiConverter =
            new DelegateMultiConverter()
            {
                ConvertDelegate = (values, targetType, parameter, culture) =>
                {
                    // Any missing or mistyped input, or a plan with no denture or arches, yields
                    // null rather than an empty list.
                    if(values.Length < 2) return null;

                    DentalTreatmentStep currStep = values[0] as DentalTreatmentStep;
                    DentalPlan currPlan = values[1] as DentalPlan;

                    if (currStep == null) return null;
                    if (currPlan == null) return null;

                    if (currPlan.Denture == null) return null;
                    if (currPlan.Denture.Archs == null) return null;
                    

                    List<IPRSiteInfo> infos = new List<IPRSiteInfo>();
                    // The step's IPRs are fetched once and shared by the lookups for every arch.
                    IList<IPR> iprs = currPlan.GetStepIPRs(currStep);
                    
                    foreach(var arch in currPlan.Denture.Archs)
                    {
                        if (arch == null) continue;

                        // Pairs index i with i + 1, so the loop stops one short of Count; for
                        // example, 14 teeth give 13 sites, and 0 or 1 teeth give none.
                        for (int i = 0; i < arch.Teeth.Count - 1; i++)
                        {
                            // A null tooth skips only its pairs, and the teeth on either side of
                            // it are not paired with each other.
                            if(arch[i] == null) continue;
                            if(arch[i + 1] == null) continue;

                            IPRSiteInfo info = new IPRSiteInfo()
                            {
                                Position = (DentalAlgorithms.GetPosition(arch[i]) + DentalAlgorithms.GetPosition(arch[i + 1])) / 2,
                            };

                            // Matching depends on order: Tooth1Num must equal the lower-index
                            // tooth and Tooth2Num the next one. A site is still added with IPR
                            // null when nothing matches, and SingleOrDefault throws if two IPRs
                            // match the same pair.
                            info.IPR = iprs == null ? null :
                                iprs.SingleOrDefault(x => (string)x.Tooth1Num == (string)arch[i].Id
                                 && (string)x.Tooth2Num == (string)arch[i + 1].Id);

                            infos.Add(info);
                        }
                    }

                    return infos;
                },
            };
        #endregion
    }

    public class DualSlientyViewButtonVisibleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // The value must be a boxed GalleryViewMode, or the unboxing cast throws; any mode
            // other than Dual collapses the button.
            if ((GalleryViewMode)value == GalleryViewMode.Dual)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, System.Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hands the incoming value straight back.
            return value;
        }
    }

    public class SingleViewButtonVisibleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo CultureInfo)
        {
            // Visible only in Single mode and collapsed for every other mode, with the same cast
            // requirement as the Dual converter.
            if ((GalleryViewMode)value == GalleryViewMode.Single)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, System.Type type, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return value;
        }
    }

    public class SingleViewBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type type, object parameter, System.Globalization.CultureInfo CultureInfo)
        {
            // True only in Single mode.
            if ((GalleryViewMode)value == GalleryViewMode.Single)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, System.Type type, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // Always false, whatever the input.
            return false;
        }
    }
}
