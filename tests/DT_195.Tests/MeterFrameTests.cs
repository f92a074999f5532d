/*
 * Feeds command frames built by USBCMD into a MeterParse2 buffer and checks three cases: Find
 * locates a frame behind stray bytes, waits on a partial frame, and discards a frame whose end
 * byte is wrong. GetLength and Dequeue must then yield the whole frame. Each test builds a fresh
 * parser, because the buffer keeps its bytes across Enqueue calls.
 */
using System.Linq;
using DT_195;
using Xunit;

namespace DT_195.Tests
{
    /// <summary>
    /// Download: the frames the meter sends, found and taken from the buffer as
    /// MainWindow.RxDataHandler does.
    /// </summary>
    public class MeterFrameTests
    {
        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void FindsFrameAfterStrayBytes(int strayCount)
        {
            var parser = new MeterParse2();
            // The stray 0x01 bytes ahead of the frame must be skipped by Find so that the frame
            // starts at the buffer head.
            parser.Enqueue(Enumerable.Repeat((byte)0x01, strayCount).ToArray());
            parser.Enqueue(USBCMD.GetDataLogInfo());

            Assert.True(parser.Find());
            var frame = new byte[parser.GetLength()];
            parser.Dequeue(frame, 0, frame.Length);
            Assert.Equal(USBCMD.GetDataLogInfo(), frame);
            // Dequeue takes exactly GetLength bytes, so nothing of the frame stays behind.
            Assert.Empty(parser.m_buffer);
        }

        [Fact]
        public void PartialFrameWaitsAndReportsProgress()
        {
            var parser = new MeterParse2();
            var frame = USBCMD.GetDataLogInfo();
            parser.Enqueue(frame.Take(6).ToArray());

            Assert.False(parser.Find());
            // 6 of the 10 frame bytes have arrived, so the progress is 6 / 10 = 0.6.
            Assert.Equal(0.6f, parser.progressRate, 3);
            Assert.Equal(6, parser.m_buffer.Count);

            parser.Enqueue(frame.Skip(6).ToArray());
            Assert.True(parser.Find());
        }

        [Fact]
        public void FrameWithoutTerminatorIsDropped()
        {
            var parser = new MeterParse2();
            var frame = USBCMD.GetDataLogInfo();
            // Byte 9 is the last byte of the 10-byte frame; with it changed, Find rejects the
            // frame and only that byte is left.
            frame[9] = 0x00;
            parser.Enqueue(frame);

            Assert.False(parser.Find());
            Assert.Equal(new byte[] { 0x00 }, parser.m_buffer);
        }

        [Fact]
        public void LengthIsReversedOnlyWhenByteOneIs3()
        {
            var parser = new MeterParse2();
            parser.Enqueue(USBCMD.GetDataLogInfo());
            Assert.Equal(10, parser.GetLength());

            parser = new MeterParse2();
            parser.Enqueue(USBCMD.SetDataTime(new System.DateTime(2024, 1, 2, 3, 4, 5)));
            Assert.Equal(14, parser.GetLength());
            Assert.True(parser.Find());
        }
    }
}
