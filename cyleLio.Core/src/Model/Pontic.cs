/*
 * Pontic model on ToothBase that adds no state: its XML reads and writes pass straight to the
 * base. Its only difference from the base is that the constructor makes it unselectable.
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
	[Serializable]
	public class Pontic : ToothBase
	{
		protected override void ReadProperties(XElement element)
		{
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

		public Pontic()
		{
			Selectable = false;
		}

		public override object Clone()
		{
			return (Pontic)base.Clone();
		}
	}
}
