using cymeTo.SkullMeasurements.Common;
using cymeTo.SkullMeasurements.Enums;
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
            Assert.False(string.IsNullOrEmpty(low.CurrentStaus));
        }

        // The result list's titles: each measurement item names its text through Rs.
        [Fact]
        public void EveryMeasureItem_HasALocalizedTitle()
        {
            foreach (var field in typeof(MeasureItemTypes).GetFields())
            {
                if (!field.IsStatic || field.Name == "None") continue;
                var attribute = (LocalizableDescriptionAttribute)field.GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false)[0];
                Assert.False(string.IsNullOrEmpty(attribute.Description), field.Name);
            }
        }

        // Landmark labels are the part in parentheses of the Rs name: "Name(S)" gives "S".
        [Fact]
        public void PointLabel_IsTheAbbreviationInParentheses()
        {
            Assert.Equal("S", Rs.Instance.GetString("Measure_SaddlePoint").ConvertString());
            Assert.Equal("Go", Rs.Instance.GetString("Measure_LowerAnglePoint").ConvertString());
            Assert.Equal("", "Sella".ConvertString());
        }
    }
}
