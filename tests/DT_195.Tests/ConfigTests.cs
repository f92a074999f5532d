/*
 * Deletes config.xml in the test's base folder, which does not throw if the file is absent. It
 * then checks that IniReset writes zh-CN only when nothing is stored and keeps a stored en-US. A
 * fresh xmlConfig reads the saved file back, and an unknown key gives null.
 */
using System;
using System.IO;
using DT_195;
using Xunit;

namespace DT_195.Tests
{
    /// <summary>
    /// The language setting in config.xml beside the program.
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void IniResetWritesChineseOnlyWhenNothingIsStored()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
            var xml = new xmlConfig();
            Assert.Null(xml.ReadConfig("Language"));

            xml.IniReset();
            Assert.Equal("zh-CN", xml.ReadConfig("Language"));

            xml.WriteConfig("Language", "en-US");
            xml.IniReset();
            Assert.Equal("en-US", new xmlConfig().ReadConfig("Language"));
            Assert.Null(xml.ReadConfig("Missing"));
        }
    }
}
