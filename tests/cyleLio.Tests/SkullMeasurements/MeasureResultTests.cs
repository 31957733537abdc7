/*
 * Checks two things: that MeasureResult reads its remark and its status text from Rs by resource
 * key, and that ConvertString pulls a landmark's abbreviation out of its Rs name. In the cases
 * shown, a first constructor argument of 0, 1 or 2 gives the Lower, Normal or Upper status text.
 */
using cymeTo.SkullMeasurements.Common;
using cymeTo.SkullMeasurements.Model;
using cymeTo.SkullMeasurements.Properties;
using Xunit;

namespace cyleLio.Tests.SkullMeasurements
{
    public class MeasureResultTests
    {
        // A result's remark and status text come from Rs under "<key>", "<key>_Lower/_Normal/_Upper".
        [Fact]
        public void Result_ReadsRemarkAndStatusTextThroughRs()
        {
            var low = new MeasureResult(0, "MeasureResult_Status_SNA");
            Assert.Equal(Rs.Instance.GetString("MeasureResult_Status_SNA"), low.ItemRemarks);
            Assert.Equal(Rs.Instance.GetString("MeasureResult_Status_SNA_Lower"), low.CurrentStaus);
            Assert.Equal(Rs.Instance.GetString("MeasureResult_Status_FMIA_Upper"), new MeasureResult(2, "MeasureResult_Status_FMIA").CurrentStaus);
            Assert.Equal(Rs.Instance.GetString("MeasureResult_Status_U1NB_mm_Normal"), new MeasureResult(1, "MeasureResult_Status_U1NB_mm").CurrentStaus);
            // Without this check, the equality checks above would also pass if both sides were
            // null or empty.
            Assert.False(string.IsNullOrEmpty(low.CurrentStaus));
        }

        // Landmark labels are the part in parentheses of the Rs name: "Name(S)" gives "S".
        [Fact]
        public void PointLabel_IsTheAbbreviationInParentheses()
        {
            Assert.Equal("S", Rs.Instance.GetString("Measure_SaddlePoint").ConvertString());
            Assert.Equal("Go", Rs.Instance.GetString("Measure_LowerAnglePoint").ConvertString());
            // A name with no parentheses gives an empty label, not the whole name.
            Assert.Equal("", "Sella".ConvertString());
        }
    }
}
