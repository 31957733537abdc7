/*
 * Holds local axes keyed by string, and integer width and height for the upper and lower arches.
 */
using cymeTo.MethodAlgorithm;
using System.Collections.Generic;

namespace cyleLio.Common
{
	public struct ArchObj
	{
		public Dictionary<string, LocalAxis> Axis;

		public int UpperArchWidth;
		public int UpperArchHeight;
		public int LowerArchWidth;
		public int LowerArchHeight;
	}
}
