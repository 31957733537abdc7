/*
 * Carries an untyped data payload alongside an integer count, with no checks.
 */
namespace cyleLio.Common
{
    public class PatientListInfomation
    {
        /// <summary>
        /// Declared as object, so readers must cast it before use.
        /// </summary>
        public object data { get; set; }
        public int count { get; set; }
    }
}
