/*
 * Event data naming the tooth that was removed.
 */
using System;

namespace cyleLio.Core.Model
{
	public class ToothRemovedEventArgs : EventArgs
	{
		public ToothBase Tooth { get; set; }

		public ToothRemovedEventArgs(ToothBase tooth)
		{
			this.Tooth = tooth;
		}
	}
}
