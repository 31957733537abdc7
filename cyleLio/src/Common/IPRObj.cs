/*
 * Holds an IPR status and type as ints, local axes keyed by string, and the left and right tooth
 * numbers.
 */
using cymeTo.MethodAlgorithm;
using System.Collections.Generic;

namespace cyleLio.Common
{
	public struct IPRObj
	{
		public int Status;

		public int Type;

		public Dictionary<string, LocalAxis> Axis;

		public string ToothNumLeft;

		public string ToothNumRight;
	}
}
