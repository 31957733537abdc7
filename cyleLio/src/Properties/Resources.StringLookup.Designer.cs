namespace cyleLio.Properties {
    internal partial class Resources {

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResourceString(object resourceManager, object name, object culture) {
            return ((global::System.Resources.ResourceManager)(resourceManager)).GetString(((string)(name)), ((System.Globalization.CultureInfo)(culture)));
        }
    }
}
