/*
 * Attachment variant that adds no state; Clone only narrows the base clone to this type.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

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
