/*
 * Wraps each element of a bound sequence of objects in a new DataHolder whose Data is that
 * element; any other value passes through unchanged, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using cymeTo.Windows.Data;

namespace cyleLio.Windows.Data
{

	/// <summary>
	/// 为普通对象添加数据持有者
	/// </summary>
	public class AddContainerConverter : MarkupExtension, IValueConverter
	{

		/// <summary>
		/// 转换装化
		/// </summary>
		public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			// Through covariance, sequences of reference types such as List<string> pass this
			// test, but a List<int> or a null value does not and is returned as it came.
			if ((value is IEnumerable<Object>))
			{
				// Select is lazy, so each enumeration of the result builds new DataHolder
				// instances.
				return ((IEnumerable<Object>)value).Select(v => new DataHolder()
				{
					Data = v
				});
			}

			return value;
		}

		public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returning the converter itself lets XAML use it inline as a markup extension, without
		/// declaring it as a resource first.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
