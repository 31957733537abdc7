using cymeTo.Resources;
using System.Resources;

namespace cymeTo.ClinicalDiagnosis.Properties
{
    /// <summary>
    /// Localized strings of this part (Properties/Resources.resx), read by LocalizableDescriptionAttribute.
    /// </summary>
    public class Rs : AbstractLocalizableResourceManager
    {
        public Rs() : base(new ResourceManager("cymeTo.ClinicalDiagnosis.Properties.Resources", typeof(Rs).Assembly)) { }

        public static readonly Rs Instance = new Rs();
    }
}
