/*
 * Tests the clinical record: its JSON export read back through an array deserialization, Clear
 * against HasNullData, and the description attributes on every finding enum, found by reflection.
 * Filled sets one value in several groups, including both tooth-width dictionaries, so each check
 * has data to see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using cymeTo.ClinicalDiagnosis;
using cymeTo.ClinicalDiagnosis.Commons;
using cymeTo.ClinicalDiagnosis.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace cyleLio.Tests.ClinicalDiagnosis
{
    public class ClinicalDatasTests
    {
        private static ClinicalDatas Filled()
        {
            var d = new ClinicalDatas { step_id = "s1", step_num = 2 };
            d.mouth_check_tooth_row = IntraoralDentitionTypes.MixedDentition;
            d.periodontal_situation_periodontal_stone = PeriodontalStone.AnteriorTeeth;
            d.mouth_check_tooth_false_lip = "11，12";
            d.mouth_check_bolton_index_all = 91;
            d.ToothWidthUpperDic.Add("11", "8.5");
            d.ToothWidthLowerDic.Add("31", "5.25");
            d.ToothWrongType = IntraoralWrongTypes.Tongue;
            return d;
        }

        // The record leaves as JSON (enums as numbers, widths as the two Bolton strings) and comes
        // back through the same deserializer the view model uses on the server's answer.
        [Fact]
        public void GenerateJsonData_round_trips_through_the_server_form()
        {
            string json = Filled().GenerateJsonData();

            // The JSON is checked as a tree: enums appear as integers, the upper widths dictionary
            // appears as a nested JSON string, and the dictionaries and ToothWrongType are not
            // written at all.
            JObject o = JObject.Parse(json);
            Assert.Equal((int)IntraoralDentitionTypes.MixedDentition, (int)o["mouth_check_tooth_row"]);
            Assert.Equal("{\"11\":\"8.5\"}", (string)o["mouth_check_bolton_teeth_width_up"]);
            Assert.Null(o["ToothWidthUpperDic"]);
            Assert.Null(o["ToothWrongType"]);

            // Wrapping the single object in brackets makes it an array, so it deserializes as
            // ClinicalDatas[], and Single takes the one record.
            var back = JsonConvert.DeserializeObject<ClinicalDatas[]>("[" + json + "]").Single();
            Assert.Equal("s1", back.step_id);
            Assert.Equal(2, back.step_num);
            Assert.Equal(PeriodontalStone.AnteriorTeeth, back.periodontal_situation_periodontal_stone);
            Assert.Equal("11，12", back.mouth_check_tooth_false_lip);
            // Both dictionaries are refilled from the two width strings, so the widths survive the
            // trip.
            Assert.Equal("8.5", back.ToothWidthUpperDic["11"]);
            Assert.Equal("5.25", back.ToothWidthLowerDic["31"]);
            Assert.False(back.HasNullData());
        }

        // Clear empties every group (also the Bolton strings after they were read), and a single
        // finding in any group makes HasNullData false.
        [Fact]
        public void Clear_empties_the_record_and_HasNullData_sees_each_group()
        {
            var d = Filled();
            // Reading the width property before Clear yields the lower dictionary as a JSON
            // string.
            Assert.Equal("{\"31\":\"5.25\"}", d.mouth_check_bolton_teeth_width_down);
            d.Clear();
            Assert.True(d.HasNullData());
            // After Clear the width string is "{}", not null.
            Assert.Equal("{}", d.mouth_check_bolton_teeth_width_up);
            Assert.Empty(d.ToothWidthLowerDic);
            Assert.Equal(IntraoralWrongTypes.None, d.ToothWrongType);

            // Each of these three records holds a single finding in a different group.
            var face = new ClinicalDatas { face_view_side_face_shape = ClinicalSideFaceType.ConvexType };
            var widths = new ClinicalDatas { mouth_check_bolton_teeth_width_down = "{\"41\":\"5\"}" };
            var joint = new ClinicalDatas { temporal_jaw_check_pain = Pain.Muscle };
            Assert.True(new ClinicalDatas().HasNullData());
            Assert.False(face.HasNullData());
            Assert.False(widths.HasNullData());
            Assert.False(joint.HasNullData());
        }

        // Every member of the finding enums shows a text from the part's resources (Rs), except
        // None, whose empty text keeps it out of the choice lists (list index = value - 1).
        [Fact]
        public void Enum_descriptions_come_from_the_resources()
        {
            // The description is read from the enum field's attribute, exactly as a display
            // binding would find it.
            var attr = (LocalizableDescriptionAttribute)typeof(PeriodontalStone).GetField("AnteriorTeeth")
                .GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false).Single();
            Assert.Equal("Anterior teeth", attr.Description);

            Type[] types;
            // GetTypes throws when some types cannot be loaded; the catch keeps the non-null
            // entries that did load.
            try { types = typeof(ClinicalDatas).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var missing = new List<string>();
            int count = 0;
            foreach (Type t in types.Where(t => t.IsEnum))
            {
                // An enum's public static fields are its members.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    foreach (LocalizableDescriptionAttribute a in f.GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false))
                    {
                        count++;
                        // A member is reported when it is None and has a text, or when it is not
                        // None and has no text.
                        if (string.IsNullOrEmpty(a.Description) != (f.Name == "None")) missing.Add(t.Name + "." + f.Name);
                    }
                }
            }
            // Requiring more than 100 attributes keeps the test from passing when the loop finds
            // nothing; the count is used as the failure message.
            Assert.True(count > 100, count.ToString());
            Assert.Empty(missing);
        }
    }
}
