/*
 * Tooth model on ToothBase that adds no state; its XML read, write and Clone pass to the base.
 */
using System;
using System.Xml;
using System.Xml.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Vector = System.Windows.Vector;
using devDept.Eyeshot;
using cymeTo.Core;

namespace cyleLio.Core.Model
{
	/// <summary>
	/// 牙齿
	/// </summary>
	[Serializable]
	public class Tooth : ToothBase
	{
		protected override void ReadProperties(XElement element)
		{
			base.ReadProperties(element);
		}

		/// <summary>
		/// Sets IsNewSurface before reading, then runs the single-argument base read, so the flag
		/// is already set while the element is parsed.
		/// </summary>
		protected override void ReadProperties(XElement element, bool isNewSurface)
		{
			IsNewSurface = isNewSurface;
			base.ReadProperties(element);
		}

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);

		}

		public Tooth() : base()
		{ }

		public override object Clone()
		{
			return (Tooth)base.Clone();
		}
	}

}
