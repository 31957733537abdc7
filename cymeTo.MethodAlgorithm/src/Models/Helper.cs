/*
 * Extension converting tooth-number strings between the two-digit values 01 to 32 and a
 * digit-dot-digit form such as 1.8 or 4.1. Both directions sit in one switch, so applying it twice
 * returns any of the 64 recognised inputs, and unrecognised text passes through unchanged.
 */
namespace cymeTo.MethodAlgorithm.Models
{
    public static class Helper
    {
        public static string ConvertToothNum(this string value)
        {
            // Null or empty input gives string.Empty, never null.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Matching is exact and ordinal, so "1" or " 01" fall to the default.
            switch (value.ToString())
            {
                // 01 to 08 map to 1.8 down to 1.1, and 09 to 16 map to 2.1 up to 2.8.
                case ("01"):
                    return "1.8";
                case ("02"):
                    return "1.7";
                case ("03"):
                    return "1.6";
                case ("04"):
                    return "1.5";
                case ("05"):
                    return "1.4";
                case ("06"):
                    return "1.3";
                case ("07"):
                    return "1.2";
                case ("08"):
                    return "1.1";
                case ("09"):
                    return "2.1";
                case ("10"):
                    return "2.2";
                case ("11"):
                    return "2.3";
                case ("12"):
                    return "2.4";
                case ("13"):
                    return "2.5";
                case ("14"):
                    return "2.6";
                case ("15"):
                    return "2.7";
                case ("16"):
                    return "2.8";
                // 17 to 24 map to 3.8 down to 3.1, and 25 to 32 map to 4.1 up to 4.8, mirroring
                // the first half.
                case ("17"):
                    return "3.8";
                case ("18"):
                    return "3.7";
                case ("19"):
                    return "3.6";
                case ("20"):
                    return "3.5";
                case ("21"):
                    return "3.4";
                case ("22"):
                    return "3.3";
                case ("23"):
                    return "3.2";
                case ("24"):
                    return "3.1";
                case ("25"):
                    return "4.1";
                case ("26"):
                    return "4.2";
                case ("27"):
                    return "4.3";
                case ("28"):
                    return "4.4";
                case ("29"):
                    return "4.5";
                case ("30"):
                    return "4.6";
                case ("31"):
                    return "4.7";
                case ("32"):
                    return "4.8";
                // Reverse direction: each digit-dot-digit string maps back to the two-digit number
                // that produces it above, keeping the leading zero for 01 to 09.
                case ("1.8"):
                    return "01";
                case ("1.7"):
                    return "02";
                case ("1.6"):
                    return "03";
                case ("1.5"):
                    return "04";
                case ("1.4"):
                    return "05";
                case ("1.3"):
                    return "06";
                case ("1.2"):
                    return "07";
                case ("1.1"):
                    return "08";
                case ("2.1"):
                    return "09";
                case ("2.2"):
                    return "10";
                case ("2.3"):
                    return "11";
                case ("2.4"):
                    return "12";
                case ("2.5"):
                    return "13";
                case ("2.6"):
                    return "14";
                case ("2.7"):
                    return "15";
                case ("2.8"):
                    return "16";
                case ("3.8"):
                    return "17";
                case ("3.7"):
                    return "18";
                case ("3.6"):
                    return "19";
                case ("3.5"):
                    return "20";
                case ("3.4"):
                    return "21";
                case ("3.3"):
                    return "22";
                case ("3.2"):
                    return "23";
                case ("3.1"):
                    return "24";
                case ("4.1"):
                    return "25";
                case ("4.2"):
                    return "26";
                case ("4.3"):
                    return "27";
                case ("4.4"):
                    return "28";
                case ("4.5"):
                    return "29";
                case ("4.6"):
                    return "30";
                case ("4.7"):
                    return "31";
                case ("4.8"):
                    return "32";
                // Anything else, including numbers beyond 32 or other formats, is returned as
                // given.
                default:
                    return value.ToString();
            }
        }

    }
}
