/*
 * Custom attribute that stores one resource ID string. The constructor sets it, and ResourceID can
 * read or replace it. The enums attach it to each member.
 */
namespace cymeTo.ClinicalDiagnosis.Commons
{
    using System;
    using MenuForMeasure;

    /// <summary>
    /// With no AttributeUsage given, the attribute can be placed on any target. The enums use it on
    /// their fields.
    /// </summary>
    public class LocalizableDescription : Attribute
    {
        public LocalizableDescription(string str)
        {
            this.ResourceID = str;
        }

        private string resourceID;

        public string ResourceID
        {
            get
            {
                return resourceID;
            }
            set
            {
                resourceID = value;
            }
        }
    }
}
