namespace cyleLio.Properties {
    internal partial class Resources {

        internal static string Design_32toothIsNeccessary {
            get {
                return ResourceManager.GetString("Design_32toothIsNeccessary", resourceCulture);
            }
        }

        /// <summary>
        /// Text colour of the diagnostic results, as "#RRGGBB".
        /// </summary>
        internal static string DiagnosticResultStyle {
            get {
                return ResourceManager.GetString("DiagnosticResultStyle", resourceCulture);
            }
        }
    }
}
