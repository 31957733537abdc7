/*
 * Wraps single System.Drawing and WPF resource calls in static methods that take loosely typed
 * object arguments, cast them to the expected types, and forward the call. A wrong argument type
 * fails with InvalidCastException at the cast, not inside the library call. Images are loaded in
 * three steps: GetResourceStream resolves a Uri, GetStream extracts its Stream, and
 * ImageFromStream decodes it. The results then feed GetImageWidth, GetImageHeight and DrawImage.
 * The brush getters return the library's shared static brushes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Resources;
using Image = System.Drawing.Image;

namespace cyleLio
{
	public partial class TitleBar : UserControl
	{
		public delegate void StoryboardBegin();

		private sealed partial class CallHelper
		{
			/// <summary>
			/// NoInlining stops the JIT from merging this wrapper into its caller, so each call
			/// keeps its own frame.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static SizeF MeasureString(object graphics, object text, object font)
			{
				return ((Graphics)graphics).MeasureString((string)text, (Font)font);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FormatString(object format, object first, object second)
			{
				// Exactly two arguments are supplied, so the format may refer only to {0} and {1};
				// {2} or higher throws FormatException.
				return string.Format((string)format, first, second);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetResourceStream(object uri)
			{
				return System.Windows.Application.GetResourceStream((Uri)uri);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetStream(object resourceInfo)
			{
				return ((StreamResourceInfo)resourceInfo).Stream;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ImageFromStream(object stream)
			{
				// GDI+ requires the source stream to stay open for as long as the returned Image
				// is used.
				return Image.FromStream((Stream)stream);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetImageWidth(object image)
			{
				return ((Image)image).Width;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DrawImage(object graphics, object image, float x, float y)
			{
				((Graphics)graphics).DrawImage((Image)image, x, y);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetImageHeight(object image)
			{
				return ((Image)image).Height;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DrawString(object graphics, object text, object font, object brush, float x, float y)
			{
				((Graphics)graphics).DrawString((string)text, (Font)font, (Brush)brush, x, y);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void FillRectangle(object graphics, object brush, float x, float y, float width, float height)
			{
				((Graphics)graphics).FillRectangle((Brush)brush, x, y, width, height);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetLightGrayBrush()
			{
				// The Brushes members are shared system-owned instances, so callers of these
				// getters must not dispose them.
				return Brushes.LightGray;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGrayBrush()
			{
				return Brushes.Gray;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetGoldBrush()
			{
				return Brushes.Gold;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetRedBrush()
			{
				return Brushes.Red;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DrawRectangle(object graphics, object pen, float x, float y, float width, float height)
			{
				((Graphics)graphics).DrawRectangle((Pen)pen, x, y, width, height);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DrawLine(object graphics, object pen, PointF start, PointF end)
			{
				((Graphics)graphics).DrawLine((Pen)pen, start, end);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetLightBlueBrush()
			{
				return Brushes.LightBlue;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double Abs(double value)
			{
				// The value is passed straight to Math.Abs, so Abs(-2.5) returns 2.5 and NaN stays
				// NaN.
				return Math.Abs(value);
			}
		}
	}
}
