/*
 * Picks which IPR sites to show for a treatment step from four binding values: the site list, the
 * step number, a DentalPlan and a bool. Step 0 or a true flag returns the whole list unchanged.
 * Otherwise it collects the IPRs added in steps 1 through the current step, returns the matching
 * sites and sets their positions.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using cyleLio.Core.Model;
using cyleLio.Common;
using System.Globalization;

namespace cyleLio.Windows.Data
{
    public class IPRWithStepMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first three values are null-checked. values[1] must be a boxed int, and
            // values[3] must be a boxed bool whenever step is not 0, or the cast throws into the
            // catch.
            if (values[0] != null && values[1] != null && values[2] != null)
            {
                try
                {
                    IList<IPRSiteInfo> iprSiteInfoList = values[0] as IList<IPRSiteInfo>;
                    int step = (int)values[1];
                    DentalPlan dentalPlan = values[2] as DentalPlan;
                    var iprSiteInfoFilletedList = new List<IPRSiteInfo>();
                    // A list or plan of the wrong type, or step -1, leaves the try and returns
                    // DoNothing.
                    if (iprSiteInfoList != null && dentalPlan != null && step != -1)
                    {
                        if (step == 0 || (bool)values[3])
                        {
                            return iprSiteInfoList;
                        }
                        //get iprList in previous step
                        var iprListInPreStep = new List<IPR>();
                        // Index 0 is skipped and the step itself is included, so Steps needs at
                        // least step+1 entries. For example, step 2 gathers the AddedIPRs of
                        // Steps[1] and Steps[2].
                        for (var index = 1; index <= step; index++)
                        {
                            iprListInPreStep.AddRange(dentalPlan.Steps[index].AddedIPRs.ToList());
                        }
                        // get iPRSiteInfoFilteredList by iPRList
                        foreach (var item in iprListInPreStep)
                        {
                            // SingleOrDefault throws if two sites share a number. The output
                            // follows IPR order, and a site targeted in two steps appears twice.
                            IPRSiteInfo iPRSiteInfo = iprSiteInfoList.SingleOrDefault(t => t.Number == item.TargetSiteNumber);
                            if (iPRSiteInfo != null)
                            {
                                // Position is set only on filtered sites. The step-0 path returns
                                // sites without touching Position.
                                iPRSiteInfo.Position = (iPRSiteInfo.ToothOne.FacialAxisPoint + iPRSiteInfo.ToothTwo.FacialAxisPoint) / 2;
                                iprSiteInfoFilletedList.Add(iPRSiteInfo);
                            }
                        }
                        return iprSiteInfoFilletedList;
                    }
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    Helper.Log(ex.StackTrace, ex.Message);
                    throw ex;
                }
            }
            return Binding.DoNothing;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
