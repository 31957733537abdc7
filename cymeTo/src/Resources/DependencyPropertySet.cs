using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace cymeTo.Resources
{
	/// <summary>
	/// Implements DependencyPropertySets.
	/// </summary>
	public class DependencyPropertySet : DependencyObject
	{
		/// <summary>
		/// This is used when creating a button that has a Path or Geometry.
		/// If a button's geometry is null, the text set via this property
		/// can be shown on the button instead.
		/// </summary>
		public static readonly DependencyProperty TextServiceProperty = DependencyProperty.RegisterAttached("TextService",
			typeof(string), typeof(DependencyPropertySet));

		/// <summary>
		/// Returns the value of the text dependency property.
		/// </summary>
		/// <param name="obj">Get or Set the text.</param>
		/// <returns>the text value</returns>
		public static string GetTextService(DependencyObject obj)
		{
			// The cast assumes the stored value is a string or null. With no default in the
			// metadata, an unset property returns null.
			return (string)obj.GetValue(DependencyPropertySet.TextServiceProperty);
		}

		/// <summary>
		/// Both accessor names must match the registered name "TextService" so XAML can resolve the
		/// attached property.
		/// </summary>
		public static void SetTextService(DependencyObject obj, string text)
		{
			obj.SetValue(DependencyPropertySet.TextServiceProperty, text);
		}

		/// <summary>
		/// This dependency property is used when we want to show an arbitrary 
		/// Geometry inside a control. The returned pathGeometry value from this
		/// property can then be passed to a converter that then returns it and
		/// the geometry will appear on the button.
		/// </summary>
		public static readonly DependencyProperty PathGeometryServiceProperty = DependencyProperty.RegisterAttached("PathGeometryService",
			typeof(PathGeometry), typeof(DependencyPropertySet));

		/// <summary>
		/// Returns the geometry value from this dependency property.
		/// </summary>
		/// <param name="obj">Get and set the geometry</param>
		/// <returns>a pathGeometry</returns>
		public static PathGeometry GetPathGeometryService(DependencyObject obj)
		{
			// This returns null when unset, so converters that consume it must handle a missing
			// geometry.
			return (PathGeometry)obj.GetValue(DependencyPropertySet.PathGeometryServiceProperty);
		}

		public static void SetPathGeometryService(DependencyObject obj, PathGeometry pathGeometry)
		{
			obj.SetValue(DependencyPropertySet.PathGeometryServiceProperty, pathGeometry);
		}

		/// <summary>
		/// This is analogous to PathGeometryServiceProperty, but is for Path
		/// Geometries that have a Light Appearance.
		/// </summary>
		public static readonly DependencyProperty PathGeometryLightServiceProperty = DependencyProperty.RegisterAttached("PathGeometryLightService",
			typeof(PathGeometry), typeof(DependencyPropertySet));

		
		/// <summary>
		/// This is read separately from PathGeometryService. Setting one does not populate the
		/// other.
		/// </summary>
		public static PathGeometry GetPathGeometryLightService(DependencyObject obj)
		{
			return (PathGeometry)obj.GetValue(DependencyPropertySet.PathGeometryLightServiceProperty);
		}

		public static void SetPathGeometryLightService(DependencyObject obj, PathGeometry pathGeometry)
		{
			obj.SetValue(DependencyPropertySet.PathGeometryLightServiceProperty, pathGeometry);
		}	


		/// <summary>
		/// A brush attached to a control, e.g., to be passed by a converter
		/// to the control's border brush.
		/// </summary>
		public static readonly DependencyProperty PartGeomtryBrushProperty = DependencyProperty.RegisterAttached("PartGeometryBrush",
			typeof(Brush), typeof(DependencyPropertySet));

		/// <summary>
		/// The registered name is "PartGeometryBrush" while the field is spelled
		/// PartGeomtryBrushProperty. XAML resolves the property through these accessor names, not
		/// through the field name.
		/// </summary>
		public static Brush GetPartGeometryBrush(DependencyObject obj)
		{
			return (Brush)obj.GetValue(DependencyPropertySet.PartGeomtryBrushProperty);
		}

		/// <summary>
		/// The same brush instance may be shared among many controls, so any change made to it
		/// shows everywhere it is used.
		/// </summary>
		public static void SetPartGeometryBrush(DependencyObject obj, Brush partGeometryBrush)
		{
			obj.SetValue(DependencyPropertySet.PartGeomtryBrushProperty, partGeometryBrush);
		}


		/// <summary>
		/// The width of pathGeometry.
		/// </summary>
		public static readonly DependencyProperty GeometryWidthProperty = DependencyProperty.RegisterAttached("GeometryWidth",
			typeof(double), typeof(DependencyPropertySet));

		public static double GetGeometryWidth(DependencyObject obj)
		{
			// Unboxing to double works even when unset because WPF supplies default(double), 0.0,
			// for value types.
			return (double)obj.GetValue(DependencyPropertySet.GeometryWidthProperty);
		}

		/// <summary>
		/// A width of 0.0 cannot be told apart from unset. Callers that size geometry from this
		/// value get zero width unless it is set.
		/// </summary>
		public static void SetGeometryWidth(DependencyObject obj, double geometryWidth)
		{
			obj.SetValue(DependencyPropertySet.GeometryWidthProperty, geometryWidth);
		}


		/// <summary>
		/// The height of pathGeometry.
		/// 
		/// Doubles are default 0.0
		/// </summary>
		public static readonly DependencyProperty GeometryHeightProperty = DependencyProperty.RegisterAttached("GeometryHeight",
			typeof(double), typeof(DependencyPropertySet));

		public static double GetGeometryHeight(DependencyObject obj)
		{
			return (double)obj.GetValue(DependencyPropertySet.GeometryHeightProperty);
		}

		/// <summary>
		/// Like the width, an unset height reads as 0.0.
		/// </summary>
		public static void SetGeometryHeight(DependencyObject obj, double geometryHeight)
		{
			obj.SetValue(DependencyPropertySet.GeometryHeightProperty, geometryHeight);
		}


		/// <summary>
		/// Many controls need to have DrawingBrushes to make their borders appear nicely.
		/// This property holds such a DrawingBrush for a control.
		/// </summary>
		public static readonly DependencyProperty DrawingBrushServiceProperty = DependencyProperty.Register(
			"DrawingBrushService", typeof(DrawingBrush), typeof(DependencyPropertySet));

		/// <summary>
		/// Gets the drawing brush set on the object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static DrawingBrush GetDrawingBrushService(DependencyObject obj)
		{
			// This property is registered with Register rather than RegisterAttached. These static
			// accessors still call GetValue and SetValue on any DependencyObject.
			return (DrawingBrush)obj.GetValue(DependencyPropertySet.DrawingBrushServiceProperty);
		}

		public static void SetDrawingBrushService(DependencyObject obj, DrawingBrush drawingBrushService)
		{
			obj.SetValue(DependencyPropertySet.DrawingBrushServiceProperty, drawingBrushService);
		}
	}
}
