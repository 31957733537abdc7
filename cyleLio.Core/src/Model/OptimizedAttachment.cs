/*
 * Attachment variant with no extra state; Clone only narrows the base clone to this type.
 */
using System;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cyleLio.Core.Model
{
	[Serializable]
	public class OptimizedAttachment : SingleAttachment
	{
		public override object Clone()
		{
			return (OptimizedAttachment)base.Clone();
		}
	}
}
