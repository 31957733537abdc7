/*
 * Event data naming the tooth that was modified.
 */
using System;
namespace cyleLio.Core.Model
{
	public class ToothModifiedEventArgs : EventArgs
	{
		public ToothBase Tooth
		{
			get; 
			set;
		}

		public ToothModifiedEventArgs(ToothBase tooth)
		{
			this.Tooth = tooth;
		}
	}
}
