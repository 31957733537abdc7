/*
 * Exposes each palette name as a static property that passes its key to Rs.GetStringValue on every
 * read and returns the result. Nothing is cached, so each read makes a fresh call.
 */
using cyleLio.Properties;

namespace cyleLio.Resource
{
    /// <summary>
    /// Names of the settings dialog's colour palettes, read in the current language from the
    /// program's resources.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// The literal is the lookup key. It is spelled like the property, but renaming the
        /// property does not change the key.
        /// </summary>
        public static string Lang_BabyToothBeige
        {
            get { return Rs.GetStringValue("Lang_BabyToothBeige"); }
        }

        public static string Lang_CreamWithSoftYellowTone
        {
            get { return Rs.GetStringValue("Lang_CreamWithSoftYellowTone"); }
        }

        public static string Lang_CrimsonRed
        {
            get { return Rs.GetStringValue("Lang_CrimsonRed"); }
        }

        public static string Lang_DeepGray
        {
            get { return Rs.GetStringValue("Lang_DeepGray"); }
        }

        public static string Lang_DefaultBackgroundColor
        {
            get { return Rs.GetStringValue("Lang_DefaultBackgroundColor"); }
        }

        public static string Lang_GrassGreen
        {
            get { return Rs.GetStringValue("Lang_GrassGreen"); }
        }

        public static string Lang_LightCreamWithSoftYellowTone
        {
            get { return Rs.GetStringValue("Lang_LightCreamWithSoftYellowTone"); }
        }

        public static string Lang_MintBlue
        {
            get { return Rs.GetStringValue("Lang_MintBlue"); }
        }

        public static string Lang_Olive
        {
            get { return Rs.GetStringValue("Lang_Olive"); }
        }

        public static string Lang_SkyBlue
        {
            get { return Rs.GetStringValue("Lang_SkyBlue"); }
        }

        /// <summary>
        /// The numbered special colours follow the same pattern. A new palette entry needs its own
        /// property here, with a key literal that matches its resource entry exactly, since a
        /// misspelt key is only caught at run time.
        /// </summary>
        public static string Lang_SpecialBackgroundColor1
        {
            get { return Rs.GetStringValue("Lang_SpecialBackgroundColor1"); }
        }

        public static string Lang_SpecialBackgroundColor2
        {
            get { return Rs.GetStringValue("Lang_SpecialBackgroundColor2"); }
        }
    }
}
