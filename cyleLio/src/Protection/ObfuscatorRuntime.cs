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

        /// <summary>Hands the bytes back unchanged; nothing is hashed or decoded.</summary>
        internal static object zw0fb9WSfF(object bytes)
        {
            return bytes;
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

/// <summary>
/// Hidden-string lookup called by Common/Helper.cs: returns the id as text after the letter S, so
/// that it can also serve as an XML name (Helper reads the config section by it) and a file name.
/// </summary>
internal static class VS
{
    internal static string P6oWXCWBvwh(int id)
    {
        return "S" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>Hidden-string lookup called by MainWindow: returns the id as text.</summary>
internal static class R_0xa13f18
{
    internal static string MLtfBL1f6D(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>Hidden-string lookup called by Windows/Input: returns the id unchanged.</summary>
internal static class __Strings
{
    internal static string Get(string id)
    {
        return id;
    }
}

namespace QeUNEOGdrTaPH7sO5A
{
    internal static class vDTjTEH8jn2pcrJrmp
    {
        /// <summary>Type-token lookup: resolves the metadata token in this module, as TokenResolver does.</summary>
        internal static System.RuntimeTypeHandle t2gpXPW94so8l(int token)
        {
            return TokenResolution.TokenResolver.ResolveTypeHandle(token);
        }
    }
}
