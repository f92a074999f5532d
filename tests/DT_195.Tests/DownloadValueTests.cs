/*
 * Checks the conversions a download is built from, each with fixed inputs and exact expected
 * values.
 */
using System;
using DT_195;
using Xunit;

namespace DT_195.Tests
{
    /// <summary>
    /// The values a download is built from: floats, times, units and the cloned meter data.
    /// </summary>
    public class DownloadValueTests
    {
        [Fact]
        public void GetFloatReversesByDefault()
        {
            // The bytes 41 20 00 00 from index 1 are 10.0 sent high byte first; GetFloat reverses
            // them for BitConverter, and the second call passes them already reversed with reverse
            // false.
            byte[] highFirst = { 0x00, 0x41, 0x20, 0x00, 0x00 };
            Assert.Equal(10f, Common.GetFloat(highFirst, 1));
            Assert.Equal(10f, Common.GetFloat(new byte[] { 0x00, 0x00, 0x20, 0x41 }, 0, false));
        }

        [Fact]
        public void TimestampIsMeterClockWithMilliseconds()
        {
            // The expected time keeps 250 ms, so the last three digits become milliseconds and no
            // time-zone shift is applied.
            var time = TimeHelp.ConvertStringToDateTime("1704164645250");
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, 250), time);
        }

        [Fact]
        public void UnitsAndSymbolsByCode()
        {
            // The tables are static and start empty, so Init runs first; 0xEE is not in the table
            // and gives "".
            EVDARIAUnit.InitEVDARIAUnit();
            Assert.Equal("V~", EVDARIAUnit.GetUnit(0x08));
            Assert.Equal("A~", EVDARIAUnit.GetUnit(0x0A));
            Assert.Equal("kW", EVDARIAUnit.GetUnit(59));
            Assert.Equal("Hz", EVDARIAUnit.GetUnit(21));
            Assert.Equal("", EVDARIAUnit.GetUnit(0xEE));
            Assert.Equal("Pmax", EVDARIAUnit.GetSymbol(0x05));
            Assert.Equal("", EVDARIAUnit.GetSymbol(0));
        }

        [Fact]
        public void DeepCloneIsIndependent()
        {
            var data = new MeterData { GroupCount = 1, SamplingTime = 0.5f };
            data.Group.Add(new GroupData { Unit = 0x08, Flag = 5 });
            data.Data.Add(new DetailData { Value = 230.5f, DecType = 1 });

            // The clone's group, data and list are changed afterwards; the original keeps its one
            // group, its unit and its value, while SamplingTime is copied over.
            var clone = data.DeepClone();
            clone.Group[0].Unit = 0x0A;
            clone.Data[0].Value = 1;
            clone.Group.Clear();

            Assert.Equal(0.5f, clone.SamplingTime);
            Assert.Single(data.Group);
            Assert.Equal(0x08, data.Group[0].Unit);
            Assert.Equal(230.5f, data.Data[0].Value);
        }
    }
}
