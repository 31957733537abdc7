/*
 * Holds eight string properties, txt1 through txt8. The constructor presets each to the same text,
 * and after that any code can read or write them freely with no change notification.
 */
namespace cyleLio.View
{
    public class ToothData
    {
        /// <summary>
        /// Fills every slot in the constructor so that none of them starts as null.
        /// </summary>
        public ToothData()
        {
            txt1 = "AA104";
            txt2 = "AA104";
            txt3 = "AA104";
            txt4 = "AA104";
            txt5 = "AA104";
            txt6 = "AA104";
            txt7 = "AA104";
            txt8 = "AA104";
        }

        public string txt1 { get; set; }
        public string txt2 { get; set; }
        public string txt3 { get; set; }
        public string txt4 { get; set; }
        public string txt5 { get; set; }
        public string txt6 { get; set; }
        public string txt7 { get; set; }
        public string txt8 { get; set; }
    }
}
