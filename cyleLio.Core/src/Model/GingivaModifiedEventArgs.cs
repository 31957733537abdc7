/*
 * Event data naming the gingiva that was modified.
 */
using System;

namespace cyleLio.Core.Model
{
	public class GingivaModifiedEventArgs : EventArgs
	{
		public Gingiva Gingiva { get; set; }

		public GingivaModifiedEventArgs(Gingiva gingiva)
		{
			this.Gingiva = gingiva;
		}
	}
}
