/*
 * Builds the byte frames sent to the device, one static method per query or setting. Every frame
 * starts with 0xd5 and ends with 0x0d; the plain queries return fixed arrays, while the Set
 * methods and group queries copy their arguments into fixed positions of a template. Each call
 * returns a new array, so callers may modify it.
 */
using System;
using System.Data;
using System.Text;

namespace DT_195
{
    public static class USBCMD
    {
        public static byte[] GetDataLogInfo()
        {
            byte[] tx = { 0xd5, 0x03, 0x00, 0x00, 0x00, 0x03, 0x15, 0x00, 0x00, 0x0d };
            return tx;
        }
        public static byte[] GetDataLogGroupInfo(byte group)
        {
            // The group number goes into index 8 unchanged; any byte value is accepted.
            byte[] tx = { 0xd5, 0x03, 0x00, 0x00, 0x00, 0x03, 0x16, 0x00, group, 0x0d };
            return tx;
        }
        public static byte[] GetDataLogGroupData(byte group)
        {
            byte[] tx = { 0xd5, 0x03, 0x00, 0x00, 0x00, 0x03, 0x17, 0x00, group, 0x0d };
            return tx;
        }
        public static byte[] SetDataTime(DateTime time)
        {
            // Only the last two year digits are sent, e.g. 24 for 2024.
            byte year = (byte)(time.Year % 100);
            byte month = (byte)(time.Month);
            byte day = (byte)(time.Day);
            byte hour = (byte)(time.Hour);
            byte minute = (byte)(time.Minute);
            byte second = (byte)(time.Second);
            byte[] tx = { 0xd5, 0x06, 0x07, 0x00, 0x00, 0x00, 0x3d, year, month, day, hour, minute, second, 0x0d };
            return tx;
        }
        public static byte[] SetCirculateLog(bool on)
        {
            // Index 8 carries the switch: 0x01 for on, 0x02 for off.
            byte[] tx = { 0xd5, 0x06, 0x03, 0x00, 0x00, 0x00, 0x3c, 0x00, 0x01, 0x0d };
            if (!on)
                tx[8] = 0x02;
            return tx;
        }
        public static byte[] GetCirculateLog()
        {
            byte[] tx = { 0xd5, 0x06, 0x01, 0x00, 0x00, 0x00, 0x3c, 0x0d };
            return tx;
        }
        public static byte[] SetAutoPowerOff(bool on, Int16 time = 600)
        {
            // When on is false the two value bytes stay 0xff 0xff and time is ignored.
            byte[] tx = { 0xd5, 0x06, 0x03, 0x00, 0x00, 0x00, 0x0F, 0xff, 0xff, 0x0d };
            if (on)
            {
                // The value is written high byte first, e.g. the default 600 (0x0258) puts 0x02 at
                // index 7 and 0x58 at index 8 on a little-endian machine.
                byte[] array = BitConverter.GetBytes(time);
                tx[7] = array[1];
                tx[8] = array[0];
              
            }
            return tx;
        }
        public static byte[] GetAutoPowerOff()
        {
            byte[] tx = { 0xd5, 0x06, 0x01, 0x00, 0x00, 0x00, 0x0F, 0x0d };
            return tx;
        }
        public static byte[] SetSampleTime(float time)
        {
            byte[] tx = { 0xd5, 0x06, 0x05, 0x00, 0x00, 0x00, 0x3E, 0x00, 0x00, 0x20, 0x41, 0x0d };
            // Unlike SetAutoPowerOff, the float's bytes are copied in BitConverter order, low byte
            // first on little-endian machines, e.g. 1.0f gives 00 00 80 3F at indexes 7 to 10; all
            // four template value bytes are overwritten.
            byte[] array = BitConverter.GetBytes(time);
            tx[7] = array[0];
            tx[8] = array[1];
            tx[9] = array[2];
            tx[10] = array[3];
            return tx;
        }
        public static byte[] GetSampleTime()
        {
            byte[] tx = { 0xd5, 0x06, 0x01, 0x00, 0x00, 0x00, 0x3E, 0x0d };
            return tx;
        }
    }
}
