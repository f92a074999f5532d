namespace DT_195
{
    /// <summary>
    /// The meter's settings; a new one is off, 0 seconds and off.
    /// </summary>
    public class DevSetting
    {
        public bool CirculateLogging { get; set; }
        /// <summary>
        /// Sampling interval in seconds.
        /// </summary>
        public int SampleTime { get; set; }
        public bool AutoPowerOff { get; set; }
    }
}
