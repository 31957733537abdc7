/*
 * Flag values for showing the upper arch, the lower arch or both; Both is 3, with each bit set.
 */
using System;

namespace cyleLio.Common
{
    [Flags]
    public enum ToothViewMode
    {
        Upper = 0x1,
        Lower = 0x2,
        Both = Upper | Lower
    }
}
