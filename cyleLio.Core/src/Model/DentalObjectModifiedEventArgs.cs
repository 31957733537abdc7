/*
 * Empty event data for a dental-object modification notice; it carries no values.
 */
using System;

namespace cyleLio.Core.Model
{
	public class DentalObjectModifiedEventArgs : EventArgs
	{

	}

}
