/*
 * Gives the project's embedded string resources one shared instance, so code anywhere can look up
 * localized text by key through the static helper.
 */
using cymeTo.Resources;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace cymeTo.SkullMeasurements.Properties {
    public class Rs : AbstractLocalizableResourceManager {
        /// <summary>
        /// The resources are read from the same assembly that defines this class.
        /// </summary>
        public Rs() : base(new ResourceManager("cymeTo.SkullMeasurements.Properties.Resources", typeof(Rs).Assembly)) { }

        public static readonly Rs Instance = new Rs();

        public static string GetStringValue(string key) {
            return Instance.GetString(key);
        }
    }
}
