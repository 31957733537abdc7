/*
 * Wraps a DentalPlan in EventArgs so plan-change events can pass it to handlers.
 */
using System;
using cyleLio.Core.Model;

namespace cyleLio.ViewModel
{
	public class PlanChangedEventArgs : EventArgs
	{
		/// <summary>
		/// 变化后的义齿计划
		/// </summary>
		public DentalPlan Plan { get; set; }

		/// <summary>
		/// Stores the given plan as is, without checking it for null.
		/// </summary>
		public PlanChangedEventArgs(DentalPlan plan)
		{
			Plan = plan;
		}
	}
}
