/*
 * Wraps the assembly's Resources table in one shared instance so that the static GetStringValue
 * looks up localized strings by key.
 */
using cymeTo.Resources;
using System.Resources;

namespace cymeTo.ThirdPartyCheck.Properties
{
    public class ResourceStrings : AbstractLocalizableResourceManager
    {
        public static readonly ResourceStrings Instance = new ResourceStrings();

        public ResourceStrings()
            : base(new ResourceManager("cymeTo.ThirdPartyCheck.Properties.Resources",
               typeof(ResourceStrings).Assembly))
        {
        }

        /// <summary>
        /// Every lookup goes through the single Instance created when the class loads.
        /// </summary>
        public static string GetStringValue(string key)
        {
            return Instance.GetString(key);
        }

    }
}
