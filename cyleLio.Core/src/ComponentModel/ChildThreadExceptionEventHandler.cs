/*
 * Declares a handler delegate that receives only the Exception, with no sender argument.
 */
using System;

namespace cyleLio.Core.ComponentModel
{
    public delegate void ChildThreadExceptionEventHandler(Exception ex);
}
