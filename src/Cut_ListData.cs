namespace DT_195
{
    /// <summary>
    /// The exported row. Export writes the columns in declaration order and Open reads them back
    /// in that order, so the order must not change.
    /// </summary>
    public class Cut_ListData
    {
        public int No { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string Flag { get; set; }
        public string CLV { get; set; }
        public string LLV { get; set; }
        public string Time { get; set; }

        public static explicit operator Cut_ListData(ListData data)
        {
            return new Cut_ListData
            {
                No = data.No,
                Value = data.Value,
                Unit = data.Unit,
                Flag = data.Flag,
                CLV = data.CLV,
                LLV = data.LLV,
                Time = data.Time
            };
        }
    }
}
