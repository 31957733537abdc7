// Stand-in for the obfuscator's runtime that the shipped code calls (hidden-string lookup and
// start-up hooks). It decodes nothing: a hidden string comes back as its id written as text, and
// the hooks do nothing.
namespace b9YHCTK85IKoJpLjyj
{
    internal static class X81rrb8acXynQBcdwt
    {
        /// <summary>Returns the id as text; no hidden string is decoded.</summary>
        internal static object MLtfBL1f6D(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace v5UvE2TJBmGOOJd4gD
{
    internal static class wLtxAhqBtl7LS8aeSP
    {
        /// <summary>Start-up hook; does nothing.</summary>
        internal static void ujLpXPMzq94Mx()
        {
        }
    }
}
