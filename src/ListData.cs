namespace DT_195
{
    /// <summary>
    /// One row of a sheet; the lists show Time, Value and Unit.
    /// </summary>
    public class ListData
    {
        public int No { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string Flag { get; set; }
        public string CLV { get; set; }
        public string LLV { get; set; }
        public string Time { get; set; }
        public long Timestamp { get; set; }
        public float OriginValue { get; set; }
    }
}
