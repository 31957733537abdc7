namespace cyleLio.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The resource plumbing the generated pieces of Resources call: the manager over the embedded
    /// Properties/Resources.resx, the lookup culture, and the key lookups, which go through the
    /// obfuscator's stand-in (the key comes back as its id written as text).
    /// </summary>
    internal partial class Resources {

        private static ResourceManager resourceMan;

        /// <summary>
        /// Culture of the lookups; null uses the current UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("cyleLio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static object GetResourceKey(int id) {
            return b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D(id);
        }
    }
}
