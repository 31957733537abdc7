/*
 * Maps an attachment or extra object to a localized text, choosing the resource key from the
 * object's runtime type and looking it up with Rs.GetStringValue. The two private helpers do not
 * depend on each other, and the public step extension returns null.
 */
using cyleLio.Core.Model;


using cyleLio.Properties;






namespace cyleLio.Extensions
{
    /// <summary>
    /// 牙齿治疗步骤的扩展方法集合
    /// </summary>
    public static class DentalTreatmentStepExtensions
    {
        private static string GenerateSystemCommentsForAttachment(object attachment)
        {
            string comment = null;
            // Type checks go from general to specific. A SingleAttachment that is none of the
            // three listed subtypes matches no inner branch and returns null. Any object that is
            // neither a SingleAttachment nor a MultiAttachment, null included, gets the
            // unknown-attachment text.
            if (attachment is SingleAttachment)
            {
                if (attachment is RectangularAttachment)
                {
                    comment = Rs.GetStringValue("RectangularAttachment_Name_Add");
                }
                else if (attachment is HemiEllipsoidalAttachment)
                {
                    comment = Rs.GetStringValue("Mneu_Item_Single_Sleep_Clip_02_Addition");
                }
                else if (attachment is OptimizedAttachment)
                {
                    comment = Rs.GetStringValue("Mneu_Item_Optimization_Addition");
                }
            }
            else if (attachment is MultiAttachment)
            {
                comment = Rs.GetStringValue("Mneu_Item_Multiple_Addition");
            }
            else
            {
                comment = Rs.GetStringValue("Unknown_Addition");
            }
            return comment;
        }

        private static string GenerateSystemCommentsForExtra(object extra)
        {
            string comment = null;
            // Extras follow the same pattern. A null extra, or any type other than Cutting or
            // Button, falls through to the unknown-extra text, so no branch leaves the initial
            // null in place.
            if (extra is Cutting)
            {
                comment = Rs.GetStringValue("Cutting_Name");
            }
            else if (extra is Button)
            {
                comment = Rs.GetStringValue("Mneu_Item_Button");
            }
            else
            {
                comment = Rs.GetStringValue("Unknown_Extra");
            }
            return comment;
        }


        /// <summary>
        /// 系统自动化生成Comments
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static string GenerateSystemComments(this DentalTreatmentStep step)
        {
            // The step argument is not read, and callers always get null.
            return null;
        }
    }
}
