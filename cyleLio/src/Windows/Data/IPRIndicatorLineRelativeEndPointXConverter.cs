/*
 * Computes, for one IPR site, the horizontal screen distance from the site to the far end of its
 * indicator line. The site and viewport must come in that order. Wrong input returns
 * Binding.DoNothing, which leaves the bound target as it was.
 */
using devDept.Eyeshot;
using cyleLio.Common;
using cyleLio.Core.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class IPRIndicatorLineRelativeEndPointXConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2) return Binding.DoNothing;
            if (!(values[0] is IPRSiteInfo)) return Binding.DoNothing;
            if (!(values[1] is ViewportLayout)) return Binding.DoNothing;

            try
            {
                var site = values[0] as IPRSiteInfo;
                var vp = values[1] as ViewportLayout;

                // Averages the two teeth's distal indices; for example, 2 and 3 give 2.5.
                var d_distal = (site.GetDistalIndex(site.ToothOne) + site.GetDistalIndex(site.ToothTwo)) / 2.0;

                var vector = new devDept.Geometry.Vector3D(0, -15, 0);
                vector.TransformBy(new devDept.Geometry.Rotation((site.IsUpper ? -1 : 1) * Math.PI * 45 / 180, devDept.Geometry.Vector3D.AxisX));
                vector.TransformBy(new devDept.Geometry.Rotation((site.IsUpper ? -1 : 1) * Math.PI * d_distal * 10 / 180, devDept.Geometry.Vector3D.AxisZ));

                // Both points are projected, and only their X difference is returned, in screen
                // units.
                return vp.WorldToScreen(site.Position + vector).X - vp.WorldToScreen(site.Position).X;
            }
            catch(Exception ex)
            {
                // Pauses an attached debugger, logs the message and stack trace, and rethrows.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
