using System;
using System.Windows.Data;
using System.Windows;
using System.Diagnostics;
using cyleLio.Core.Model;
using cyleLio.Common;
using cyleLio.Windows.Controls;
using devDept.Eyeshot;
using devDept.Geometry;

namespace cyleLio.Windows.Data
{
    /// <summary>
    /// Yields the screen-space Y length of an indicator line for one IPR site, drawn from the site
    /// position toward an offset point in the 3D view.
    /// </summary>
    public class IPRIndicatorLineRelativeEndPointYConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length >=2 && values[0] is IPRSiteInfo && values[1] is ViewportLayout)
            {
                try
                {
                    IPRSiteInfo info = values[0] as IPRSiteInfo;
                    ViewportLayout viewPortLayout = values[1] as ViewportLayout;

                    // Start 15 units along negative Y, tilt 45 degrees about X, then fan out by 10
                    // degrees per unit of index about Z; both turns flip sign for upper teeth, as
                    // in the X converter, so X and Y give the same end point.
                    Vector3D offsetVector = new Vector3D(0, -15, 0);
                    offsetVector.TransformBy(new Rotation((info.IsUpper ? -1 : 1) * Math.PI * 45 / 180, Vector3D.AxisX));

                    // Average of the two distal indices; with indices 2 and 4 this
                    // gives 3.
                    double index = (info.GetDistalIndex(info.ToothOne) + info.GetDistalIndex(info.ToothTwo)) / 2.0;
                    offsetVector.TransformBy(new Rotation((info.IsUpper ? -1 : 1) * (Math.PI * index) * 10 / 180, Vector3D.AxisZ));

                    // Screen Y grows downward, so this is positive when the offset point lands
                    // above the site on screen.
                    return -viewPortLayout.WorldToScreen(info.Position + offsetVector).Y + viewPortLayout.WorldToScreen(info.Position).Y;
                }
                catch (Exception ex)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    Helper.Log(ex.StackTrace, ex.Message);
                    throw ex;
                }
            }
            // Returned until both a site and a viewport are bound, so the target keeps its old
            // value.
            return Binding.DoNothing;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
