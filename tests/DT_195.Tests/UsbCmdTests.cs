/*
 * Checks the byte layout of the USBCMD setting frames, whose value fields start at offset 7.
 */
using System;
using System.Linq;
using DT_195;
using Xunit;

namespace DT_195.Tests
{
    /// <summary>
    /// The frames that Time and Setting send to the meter.
    /// </summary>
    public class UsbCmdTests
    {
        [Fact]
        public void SetDataTimeSendsTwoDigitYearAndFields()
        {
            var tx = USBCMD.SetDataTime(new DateTime(2024, 5, 6, 7, 8, 9));
            // The year is sent as its last two digits, 2024 giving 24, followed by month, day,
            // hour, minute and second.
            Assert.Equal(new byte[] { 24, 5, 6, 7, 8, 9 }, tx.Skip(7).Take(6));
            Assert.Equal(0x0d, tx[13]);
        }

        [Fact]
        public void SettingCommandsCarryTheirValues()
        {
            // 600 goes big-endian as 0x02 0x58, and disabling auto power off sends 0xff 0xff
            // instead of a time.
            Assert.Equal(new byte[] { 0x02, 0x58 }, USBCMD.SetAutoPowerOff(true, 600).Skip(7).Take(2));
            Assert.Equal(new byte[] { 0xff, 0xff }, USBCMD.SetAutoPowerOff(false).Skip(7).Take(2));
            // 10 is sent as the IEEE 754 single 0x41200000 in little-endian byte order.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x20, 0x41 }, USBCMD.SetSampleTime(10).Skip(7).Take(4));
            Assert.Equal(0x01, USBCMD.SetCirculateLog(true)[8]);
            Assert.Equal(0x02, USBCMD.SetCirculateLog(false)[8]);
        }
    }
}
