using System;
using devDept.Geometry;
using Calrotix.Dental.Algorithm;
using devDept.Eyeshot.Entities;
using cymeTo.Core.Dental.Algorithm;

namespace cyleLio.Core.Model
{
	/// <summary>
	/// Adds nothing to SingleAttachment; Clone only narrows the result type.
	/// </summary>
	[Serializable]
	public class OptimizedAttachment : SingleAttachment
	{
		public override object Clone()
		{
			return (OptimizedAttachment)base.Clone();
		}
	}
}
