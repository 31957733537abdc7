/*
 * Filters the entities of a DentureControl passed as the first binding value down to its
 * ToothBlockReference items and returns them as a new list. The second value is only checked for
 * null, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Diagnostics;
using cyleLio.Core.Model;
using cyleLio.Common;
using cyleLio.Windows.Controls;
using System.Collections.Generic;
using cyleLio.Model;

namespace cyleLio.Windows.Data
{
    public class DiffcultyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset first value means the binding has no value yet, so DoNothing keeps the
            // target's current value instead of clearing it.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }
            // If either value is null, control falls through to DoNothing. The second value is
            // otherwise never read, and the array needs at least two entries.
            if (values[0] != null && values[1] != null)
            {
                DentureControl iprDetailedControl = values[0] as DentureControl;
                try
                {
                    // A first value that is not a DentureControl, or one with no entities, also
                    // reaches DoNothing rather than an empty list.
                    if (iprDetailedControl != null && iprDetailedControl.Entities.Count > 0)
                    {
                        List<ToothBlockReference> toothBlocks = new List<ToothBlockReference>();
                        foreach (var entity in iprDetailedControl.Entities)
                        {
                            ToothBlockReference toothBlockReference = entity as ToothBlockReference;
                            if (toothBlockReference != null)
                            {
                                toothBlocks.Add(toothBlockReference);
                            }
                        }
                        return toothBlocks;
                    }
                }
                catch (Exception ex)
                {
                    // Any error breaks into an attached debugger and is logged, then rethrown to
                    // the binding engine.
                    if (Debugger.IsAttached) Debugger.Break();
                    Helper.Log(ex.StackTrace, ex.Message);
                    throw ex;
                }
            }
            return Binding.DoNothing;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
