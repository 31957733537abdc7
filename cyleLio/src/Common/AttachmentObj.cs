/*
 * Bundles an Attachment with its status, flags, previous size, a new LocalAxis, and old and new
 * move points.
 */
using devDept.Geometry;
using cyleLio.Core.Model;
using cymeTo.MethodAlgorithm;

namespace cyleLio.Common
{
	public struct AttachmentObj
	{
		public Attachment Atta;

		public int Status;

		public bool NewAttachment;

		public bool CanMoved;

		public int OldAttachmentSize;

		public LocalAxis NewAxis;

		public Point3D OldMovePoint;

		public Point3D NewMovePoint;
	}
}
