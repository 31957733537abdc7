using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace cymeTo.Core.Helpers
{
    /// <summary>
    /// Builds the text of the exceptions the program throws: what went wrong, the values or
    /// parameter concerned, and the method that threw (Type.Method).
    /// </summary>
    public static class ExceptionInfoHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetExceptionInfo(string info, params string[] parameters)
        {
            string text = parameters.Length == 0 ? info : string.Format("{0} [{1}]", info, string.Join(", ", parameters));
            return string.Format("{0} at {1}", text, CallerName());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetExceptionInfoWithParameter(string parameter, string source = null)
        {
            return string.Format("{0} ({1})", parameter, string.IsNullOrEmpty(source) ? CallerName() : source);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CallerName()
        {
            // Frame 0 is this method, 1 the public helper, 2 the method that throws.
            MethodBase method = new StackTrace(2, false).GetFrames()?.FirstOrDefault()?.GetMethod();
            return method == null ? "?" : string.Format("{0}.{1}", method.DeclaringType?.Name, method.Name);
        }
    }
}
