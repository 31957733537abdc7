/*
 * Decides whether a play bar button is shown from a bound collection and a string command
 * parameter. Attachment parameters read the value as a StepAttachment collection, and every other
 * parameter reads it as an IPR collection. Each parameter counts only items whose number is below
 * 16 or above 16, so an item numbered exactly 16 makes no button visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using cyleLio.Core.Model;

namespace cyleLio.Windows.Data.Converters
{
    /// <summary>
    /// PlayBar button Visibility
    /// </summary>
    public class PlayBarBoolToVisibility : IValueConverter
    {
        /// <summary>
        /// PlayBar button Visibility
        ///     converter value → visibility, Visible if the requested arch has matching items.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value collapses before the parameter is read.
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            //###################################################################
            // attachments: converter value → visibility
            if (parameter.Equals("PlayEFF") || parameter.Equals("PlayEFFFDI"))
            {
                // The as cast yields null when the value is not a StepAttachment collection, which
                // then falls through to Collapsed.
                ObservableCollection<StepAttachment> StepAttachments = value as ObservableCollection<StepAttachment>;

                if (StepAttachments != null && StepAttachments.Count > 0)
                {
                    // TargetNum goes through Convert.ToInt32, so a value that cannot be parsed
                    // throws instead of being skipped. For example, an attachment with TargetNum
                    // 11 makes PlayEFF visible, and one with 21 makes PlayEFFFDI visible.
                    int findAnteriorTeethAll = StepAttachments.Where(t => System.Convert.ToInt32(t.TargetNum) < 16).Count();
                    int findPosteriorTeethAll = StepAttachments.Where(t => System.Convert.ToInt32(t.TargetNum) > 16).Count();
                    if (parameter.Equals("PlayEFF") && findAnteriorTeethAll > 0)
                    {
                        return Visibility.Visible;
                    }
                    if (parameter.Equals("PlayEFFFDI") && findPosteriorTeethAll > 0)
                    {
                        return Visibility.Visible;
                    }
                }
                // Attachment parameters return here and never reach the IPR checks below.
                return Visibility.Collapsed;
            }

            //###################################################################
            // IPR / spacing: converter value → visibility
            ObservableCollection<IPR> IPRs = value as ObservableCollection<IPR>;
            // An empty collection, or a value that is not an IPR collection, collapses the button
            // for every remaining parameter.
            if (IPRs == null || IPRs.Count <= 0)
            {
                return Visibility.Collapsed;
            }

            // PlayBefore counts items flagged IsIPR and PlaySpacing counts items flagged
            // IsSpacing, both only for site numbers below 16.
            if (parameter.ToString().Equals("PlayBefore") || parameter.ToString().Equals("PlaySpacing"))
            {
                int findTeethAll = IPRs.Where(t => t.IsIPR && System.Convert.ToInt32(t.TargetSiteNumber) < 16).Count();
                int findDistanceTeethAll = IPRs.Where(t => t.IsSpacing && System.Convert.ToInt32(t.TargetSiteNumber) < 16).Count();
                if (parameter.ToString().Equals("PlayBefore") && findTeethAll > 0)
                {
                    return Visibility.Visible;
                }
                if (parameter.ToString().Equals("PlaySpacing") && findDistanceTeethAll > 0)
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                // This branch takes any other parameter, but only PlayBeforeFDI and PlaySpacingFDI
                // can return Visible. For example, an IsSpacing item at site 24 shows
                // PlaySpacingFDI, while an unknown parameter ends at Collapsed.
                int findTeethAll = IPRs.Where(t => t.IsIPR && System.Convert.ToInt32(t.TargetSiteNumber) > 16).Count();
                int findDistanceTeethAll = IPRs.Where(t => t.IsSpacing && System.Convert.ToInt32(t.TargetSiteNumber) > 16).Count();
                if (parameter.ToString().Equals("PlayBeforeFDI") && findTeethAll > 0)
                {
                    return Visibility.Visible;
                }
                if (parameter.ToString().Equals("PlaySpacingFDI") && findDistanceTeethAll > 0)
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }
        /// <summary>
        /// PlayBar button Visibility
        ///     converter visibility → value, always collapsed
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so a value coming back from the target is never converted.
            return Visibility.Collapsed;
        }
    }
}
