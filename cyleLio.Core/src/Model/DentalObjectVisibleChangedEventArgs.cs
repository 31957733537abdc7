/*
 * Event data carrying the new visibility state of a dental object.
 */
using System;

namespace cyleLio.Core.Model
{
	public class DentalObjectVisibleChangedEventArgs : EventArgs
	{
		public bool Visible { get; set; }

		public DentalObjectVisibleChangedEventArgs(bool visible)
		{
			this.Visible = visible;
		}
	}

}
