/*
 * Holds the cached metadata for one dental plan file: its plan id, file name, patient name and
 * last visit date. Each property reads and writes its own backing field directly, with no change
 * notification or validation, so any value, null included, is stored exactly as given.
 */
using System;

using cyleLio.Core;

namespace cyleLio.Model
{
    /// <summary>
    /// This object is used to cache the meta data of the dental plan file
    /// </summary>
    public class DentalPlanInfo
    {
        public String PlanId
        {
            get
            {
                return planId;
            }
            set
            {
                planId = value;
            }
        }

        public String FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }


        //
        // Summary:
        // Patient.Name
        public StructuredPersonName PatientName
        {
            get
            {
                return patientName;
            }
            set
            {
                patientName = value;
            }
        }


        /// <summary>
        /// Nullable, so null is a valid value here and callers must check HasValue before reading
        /// the date.
        /// </summary>
        public DateTime? LastVisitDate
        {
            get
            {
                return lastVisitDate;
            }
            set
            {
                lastVisitDate = value;
            }
        }

        private string planId;
        private string fileName;
        private StructuredPersonName patientName;
        private DateTime? lastVisitDate;
    }
}
