using DT_195;
using Xunit;

namespace DT_195.Tests
{
    public class MeterFrameTests
    {
        [Fact]
        public void FindsFrameAfterStrayBytes()
        {
            var parser = new MeterParse2();
            parser.Enqueue(new byte[] { 0x01 });
            parser.Enqueue(USBCMD.GetDataLogInfo());
            Assert.True(parser.Find());
            var frame = new byte[parser.GetLength()];
            parser.Dequeue(frame, 0, frame.Length);
            Assert.Equal(USBCMD.GetDataLogInfo(), frame);
        }
    }
}
