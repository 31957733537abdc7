using System;

namespace cymeTo.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// True while the value is still the enum's zero (unset) value, whether or not the enum
        /// names a member for it.
        /// </summary>
        public static bool IsEmpty(this Enum value)
        {
            return Convert.ToInt64(value) == 0;
        }
    }
}
