/*
 * Attribute, usable on any target, that stores its constructor string and passes it to
 * Rs.Instance.GetString whenever Description is read.
 */
using System;
using System.Linq;
using System.Text;
using cymeTo.ClinicalDiagnosis.Properties;

namespace cymeTo.ClinicalDiagnosis.Commons
{
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : Attribute
    {
        private string description;
        public string Description
        {
            get
            {
                // The lookup runs on every read and nothing is cached.
                return Rs.Instance.GetString(description);
            }
        }
        public LocalizableDescriptionAttribute(string description)
        {
            this.description = description;
        }
    }
}
