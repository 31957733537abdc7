using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;

using devDept.Geometry;
using cymeTo.Core.Helpers;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
	/// <summary>
	/// 组合附件
	/// </summary>
	[Serializable, Obsolete("不应该继承Mesh, 且不需要该类型")]
	public class MultiAttachment : AttachmentBase
	{
		//子附件
		string[] subAttachmentIds;

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);

			var attr = reader["SubAttachmentIds"];
			if (attr != null)
				SubAttachmentIds = attr.Split('|');
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			if (SubAttachmentIds != null)
				writer.WriteAttributeString("SubAttachmentIds", string.Join("|", SubAttachmentIds));
		}

		public string[] SubAttachmentIds
		{
			get { return subAttachmentIds; }
			set { subAttachmentIds = value; }
		}

		public MultiAttachment() : base()
		{ }

		/// <summary>
		/// Returns null when there are no sub-ids; each entry is the target tooth of the matching
		/// single attachment, or null when no single attachment has that id.
		/// </summary>
		public string[] GetTargetToothIds(IEnumerable<AttachmentBase> attachments)
		{
			if (SubAttachmentIds == null)
				return null;

			if (attachments == null)
				throw new ArgumentNullException("attachments");

			// SingleOrDefault throws when two attachments share an id.
			return SubAttachmentIds.Select(i => attachments.SingleOrDefault(a => a.Id == i) as SingleAttachment)
			                       .Select(i => i != null ? i.TargetToothNum : null)
			                       .ToArray();
		}
	}
}
