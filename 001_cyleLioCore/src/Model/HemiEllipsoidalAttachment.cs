using System;
using devDept.Geometry;
using Calrotix.Dental.Algorithm;
using devDept.Eyeshot.Entities;
using cymeTo.Core.Dental.Algorithm;

namespace cyleLio.Core.Model
{
	[Serializable]
	public class HemiEllipsoidalAttachment : SingleAttachment
	{
		public override object Clone()
		{
			return (HemiEllipsoidalAttachment)base.Clone();
		}
	}
}
