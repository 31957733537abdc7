namespace cyleLio.Core.Model
{
    /// <summary>
    /// Captions for the plan-change comments that DentalRecord.SetRecordParam takes over. Each
    /// caption is a format string with the placeholders DentalRecord's default of the same kind has.
    /// </summary>
    public class RecordParam
    {
        public string EditUpperTooth { get; set; }
        public string EditLowerTooth { get; set; }
        public string EditBothTooth { get; set; }
        public string EditSingleTooth { get; set; }
        public string AddAttachment { get; set; }
        public string RemoveAttachment { get; set; }
        public string AddLinear { get; set; }
        public string AddIPR { get; set; }
        public string RemoveIPR { get; set; }
        public string AddSpace { get; set; }
        public string RemoveSpace { get; set; }
        public string UpperArchModify { get; set; }
        public string LowerArchModify { get; set; }
        public string UpperArchExpansion { get; set; }
        public string UpperArchContraction { get; set; }
        public string LowerArchExpansion { get; set; }
        public string LowerArchContraction { get; set; }
    }
}
