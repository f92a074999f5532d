/*
 * Byte-backed recording modes numbered 1 to 3, so zero names none.
 */
namespace DT_195
{
    /// <summary>
    /// MCU记录模式
    /// </summary>
    public enum RecMode : byte
    {
        Normal = 0x01,
        Trig = 0x02,
        CAP = 0x03
    };

}
