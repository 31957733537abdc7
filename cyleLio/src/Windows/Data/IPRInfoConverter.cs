/*
 * Turns a bound ObservableCollection of IPR sites into a List and sets each site's Position to the
 * midpoint of its two teeth's facial axis points. A null, empty or differently typed value yields
 * null.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Core.Model;
using cyleLio.Common;
using System.Globalization;

namespace cyleLio.Windows.Data
{
    public class IPRInfoConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            ObservableCollection<IPRSiteInfo> iprSiteInfoObservableCollection = value as ObservableCollection<IPRSiteInfo>;
            List<IPRSiteInfo> iprSiteInfoList;
            if (iprSiteInfoObservableCollection != null && iprSiteInfoObservableCollection.Count > 0)
            {
                iprSiteInfoList = iprSiteInfoObservableCollection.ToList();
            }
            else
            {
                iprSiteInfoList = null;
            }
            // The list holds the same site objects as the collection, so setting Position here
            // changes the bound items themselves.
            if (iprSiteInfoList != null && iprSiteInfoList.Count > 0)
            {
                foreach (var info in iprSiteInfoList)
                {
                    // For example, facial axis points at x 2 and x 6 give a Position at x 4.
                    info.Position = (info.ToothOne.FacialAxisPoint + info.ToothTwo.FacialAxisPoint) / 2;
                }
            }
            return iprSiteInfoList;
        }
        public object ConvertBack(object value, Type type, object parameter, CultureInfo cultrue)
        {
            throw new NotSupportedException();
        }
    }
}
