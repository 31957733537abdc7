/*
 * Event data naming the tooth that was added.
 */
using System;
namespace cyleLio.Core.Model
{
	public class ToothAddedEventArgs : EventArgs
	{
		public ToothBase Tooth
		{
			get;
			set;
		}

		public ToothAddedEventArgs(ToothBase tooth)
		{
			this.Tooth = tooth;
		}
	}
}
