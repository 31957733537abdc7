/*
 * Single attachment with a Size that, once it has a non-zero value, rescales the mesh along its
 * third axis whenever it changes; Size is stored as an XML attribute only when non-zero.
 */
using System;
using System.Globalization;
using System.Xml;
using cymeTo.Core.Extensions;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Core.Model
{
	[Serializable]
	public class RectangularAttachment : SingleAttachment
	{
		double size;

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);

			var attr = reader["Size"];
			if (attr != null)
				Size = attr.ToDouble();
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			// Zero is omitted, matching the default that a read leaves when the attribute is
			// missing.
			if (Size != 0)
				writer.WriteAttributeString("Size", Size.ToString(CultureInfo.InvariantCulture));

		}

		public double Size
		{
			get { return size; }
			set
			{ //不用之前的Size而直接设置新的Size,矩形附件长度会出现差异
				if (size != value)
				{
					// Scales about Position by the ratio of new to old size, so going from 2 to 3
					// stretches by 1.5; the field is stored only after this because the ratio
					// needs the old size, and when the old size is 0 the first assignment just
					// records the value.
					if (size != 0)
						this.Scale(Position, 1, 1, value / size);
					//1 再设置Size属性
					size = value;

					OnPropertyChanged("Size");
				}
			}
		}

		public override object Clone()
		{
			return (RectangularAttachment)base.Clone();
		}
	}
}
