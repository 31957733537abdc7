/*
 * Produces a fixed dental staging layout for display. Convert ignores the bound value, parameter
 * and culture, and fills a DentalAlignInfo with 32 teeth of 67 stages each. It then flags stage
 * ranges per tooth, marks absences and attachments, and adds three IPR entries. The stage ranges,
 * tooth indices and the final stage index 66 are all hard-coded against the same 67-stage size, so
 * they have to change together.
 */
using cyleLio.Core.Model;
using cyleLio.View;
using System;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class PlanToAlignInfoConverter : IValueConverter
    {
        /// <summary>
        /// Returns a new DentalAlignInfo on every call, so no state is shared between bindings, and
        /// nothing read from value affects the result.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ToothStagingViewControl.DentalAlignInfo dentalAlignInfo = new ToothStagingViewControl.DentalAlignInfo();
            // Array index i is zero-based while ToothNum below is one-based: index 0 becomes "1"
            // and index 31 becomes "32".
            dentalAlignInfo.ToothAlignInfos = new ToothStagingViewControl.ToothAlignInfo[32];

            for (int i = 0; i < 32; i++)
            {
                dentalAlignInfo.ToothAlignInfos[i] = new ToothStagingViewControl.ToothAlignInfo();
                dentalAlignInfo.ToothAlignInfos[i].ToothNum = (i + 1).ToString();
                // Every stage object is created up front because the flag assignments below and
                // the fixed stage indices 0 and 66 dereference them directly; making the count
                // smaller than 67 would make the later stage-66 writes throw
                // IndexOutOfRangeException.
                dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos = new ToothStagingViewControl.ToothStagingAlignInfo[67];
                for (int j = 0; j < 67; j++)
                {
                    dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j] = new ToothStagingViewControl.ToothStagingAlignInfo();
                }

                // Each block scans all 67 stages but sets flags only inside a half-open range.
                // Indices are paired so that i and 15 - i get the same range; for example, 1 and
                // 14 get stages 0 to 17. Indices 0 and 15 get no range here.
                if (i == 1 || i == 14)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j < 18)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                // Ranges overlap the neighbouring pair: indices 2 and 13 cover stages 10 to 27,
                // which shares stages 10 to 17 with the range above.
                if (i == 2 || i == 13)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 10 && j < 28)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                if (i == 3 || i == 12)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 18 && j < 38)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                if (i == 4 || i == 11)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 28 && j < 47)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                if (i == 5 || i == 10)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 38 && j < 55)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                if (i == 6 || i == 9)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 43 && j < 63)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                // Indices 7 and 8 are not paired: 7 covers stages 55 to 66, reaching the last
                // stage, while 8 covers 53 to 65 and stops one short.
                if (i == 7)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 55 && j < 67)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                if (i == 8)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 53 && j < 66)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                    }
                }
                // Indices 17 and 30 are tested first, so they only get IsOver from stage 11 on.
                // The else branch gives indices 18 through 29 IsOver from stage 11 as well, plus
                // IsInitiative for stages 0 to 9. Indices 16 and 31 match neither branch and stay
                // unflagged.
                if (i == 17 || i == 30)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        if (j >= 11 && j < 67)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsOver = true;
                        }
                    }
                }
                else if (i >= 18 && i < 30)
                {
                    for (int j = 0; j < 67; j++)
                    {
                        // Stage 10 is left with neither flag, so it separates the two ranges for
                        // these teeth.
                        if (j >= 0 && j < 10)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsInitiative = true;
                        }
                        if (j >= 11 && j < 67)
                        {
                            dentalAlignInfo.ToothAlignInfos[i].StagingAlignInfos[j].IsOver = true;
                        }
                    }
                }
            }

            // Absence is set on stage 0 only, for indices 0, 15, 16 and 31 (tooth numbers 1, 16,
            // 17 and 32); later stages of those teeth keep IsAbsent false.
            dentalAlignInfo.ToothAlignInfos[0].StagingAlignInfos[0].IsAbsent = true;
            dentalAlignInfo.ToothAlignInfos[15].StagingAlignInfos[0].IsAbsent = true;
            dentalAlignInfo.ToothAlignInfos[16].StagingAlignInfos[0].IsAbsent = true;
            dentalAlignInfo.ToothAlignInfos[31].StagingAlignInfos[0].IsAbsent = true;
            // Each of the thirteen listed tooth indices gets an attachment added at the first
            // stage and removed at the last, index 66, so every attachment added here is also
            // removed.
            dentalAlignInfo.ToothAlignInfos[3].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[3].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[4].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[4].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[5].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[5].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[6].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[6].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[8].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[8].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[10].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[10].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[11].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[11].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[12].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[12].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[19].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[19].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[20].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[20].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[26].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[26].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[27].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[27].StagingAlignInfos[66].IsAttachmentRemoved = true;
            dentalAlignInfo.ToothAlignInfos[28].StagingAlignInfos[0].IsAttachmentAdded = true;
            dentalAlignInfo.ToothAlignInfos[28].StagingAlignInfos[66].IsAttachmentRemoved = true;

            // Three IPR entries with a fixed stage index, tooth index and value, where Value may
            // be negative, as the second entry shows. The array length matches the number of
            // entries filled, so no slot is left null.
            dentalAlignInfo.IPRInfos = new ToothStagingViewControl.IPRInfo[3];
            dentalAlignInfo.IPRInfos[0] = new ToothStagingViewControl.IPRInfo() { StageIndex = 5, ToothIndex = 3, Value = 0.5 };
            dentalAlignInfo.IPRInfos[1] = new ToothStagingViewControl.IPRInfo() { StageIndex = 8, ToothIndex = 4, Value = -0.2 };
            dentalAlignInfo.IPRInfos[2] = new ToothStagingViewControl.IPRInfo() { StageIndex = 28, ToothIndex = 19, Value = 0.6 };

            return dentalAlignInfo;
        }

        /// <summary>
        /// The generated layout cannot be mapped back to a source value, so a two-way binding
        /// through this converter throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
