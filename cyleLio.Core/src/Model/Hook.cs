/*
 * Hook piece built on CuttingBase with no extra state. Its XML read, write and Clone only pass to
 * the base, so it stores just the target tooth, position and axis.
 */
using System;
using System.Xml;

using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using cymeTo.Core;

namespace cyleLio.Core.Model
{
	/// <summary> 带钩 </summary>
	[Serializable]
	public class Hook : CuttingBase
	{

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
		}

		public override object Clone()
		{
			return (Hook)base.Clone();
		}
	}
}
