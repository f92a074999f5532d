/*
 * Holds parsed meter records and splits a received byte stream into frames. MeterData keeps header
 * values and lists of GroupData and DetailData, with a deep copy and a reset. MeterParse2 keeps
 * bytes in one list: Enqueue appends, Find discards bytes until a whole frame starts at index 0,
 * then GetCMD reads its command and Dequeue removes it. MeterParse moves bytes from a staging
 * queue to its main queue under a mutex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DT_195
{
    [Serializable]
    public class MeterData
    {
        /// <summary>
        /// Both lists start empty, which DeepClone relies on when it adds elements to the clone.
        /// </summary>
        public MeterData()
        {
            Version = 0;
            Cmd = 0;
            GroupCount = 0;
            TargetCount = 0;
            GroupNum = 0;
            Data = new List<DetailData>();
            Group = new List<GroupData>();
        }
        public int GroupNum { get; set; }//组数，每个记录文件的第一个变量操作组数

        public byte Version { get; set; }
        /// <summary>
        /// 指令
        /// </summary>
        public byte Cmd { get; set; }
        public long Timestamp { get; set; }
        public float SamplingTime { get; set; }
        public int GroupCount { get; set; } //记录组数
        public int TargetCount { get; set; }

        public List<GroupData> Group { get; set; }
        public List<DetailData> Data { get; set; }

        /// <summary>
        /// Rebuilds every element as a new object, so edits to the clone's groups or values leave
        /// this record unchanged.
        /// </summary>
        public MeterData DeepClone()
        {
            MeterData clone = new MeterData();
            clone.GroupNum = GroupNum;
            clone.Version = Version;
            clone.Cmd = Cmd;
            clone.Timestamp = Timestamp;
            clone.SamplingTime = SamplingTime;
            clone.GroupCount = GroupCount;
            clone.TargetCount = TargetCount;

            // A null list stays null in the clone instead of becoming an empty one.
            if (Group == null)
            {
                clone.Group = null;
            }
            else
            {
                foreach (var item in Group)
                {
                    // Null elements stay null, keeping the same count and positions.
                    clone.Group.Add(item == null ? null : new GroupData
                    {
                        Flag = item.Flag,
                        Unit = item.Unit,
                        CLV = item.CLV,
                        LLV = item.LLV,
                        Timestamp = item.Timestamp,
                        SamplingTime = item.SamplingTime
                    });
                }
            }

            if (Data == null)
            {
                clone.Data = null;
            }
            else
            {
                foreach (var item in Data)
                {
                    clone.Data.Add(item == null ? null : new DetailData
                    {
                        Value = item.Value,
                        DecType = item.DecType
                    });
                }
            }
            return clone;
        }
        /// <summary>
        /// 清除所有数据
        /// </summary>
        public void Clear()
        {
            // GroupNum, Timestamp and SamplingTime keep their values.
            Version = 0;
            Cmd = 0;
            GroupCount = 0;
            TargetCount = 0;
            Data.Clear();
            Group.Clear();
        }
    }

    [Serializable]
    public class GroupData
    {
        public byte Flag { get; set; }
        public byte Unit { get; set; }
        public float CLV { get; set; }
        public float LLV { get; set; }
        public long Timestamp { get; set; }
        public float SamplingTime { get; set; }
    }

    /// <summary>
    /// 独立的数据值
    /// </summary>
    [Serializable]
    public class DetailData
    {
        public float Value { get; set; }
        public byte DecType { get; set; }
    }
    public class MeterParse
    {

        public MainWindow mainWindow = null;
        /// <summary>
        /// 接收的数据的缓冲，解析相关的数据帧
        /// </summary>
        public Queue<byte> _dataBuffer = new Queue<byte>();
        /// <summary>
        /// Staging queue filled by EnQueueData and emptied by DeQueueData.
        /// </summary>
        public Queue<byte> _TempBuffer = new Queue<byte>();
        public ParseState parseState = ParseState.packet_None;
        /// <summary>
        /// Guards both queues across threads; a Mutex must be released by the thread that acquired
        /// it.
        /// </summary>
        System.Threading.Mutex bufferMutex = new System.Threading.Mutex();
        public int dataLen = 0;

        internal void EnQueueData(byte[] buff)
        {
            bufferMutex.WaitOne();
            foreach (var item in buff)
            {
                _TempBuffer.Enqueue(item);
            }
            bufferMutex.ReleaseMutex();
        }
        /// <summary>
        /// Appends the given queue to _dataBuffer, then empties _TempBuffer, both under the mutex.
        /// </summary>
        internal void DeQueueData(Queue<byte> queue)
        {
            bufferMutex.WaitOne();
            foreach (var item in queue)
            {
                _dataBuffer.Enqueue(item);
            }
            _TempBuffer.Clear();
            bufferMutex.ReleaseMutex();
            // Yields the rest of the time slice to other threads.
            System.Threading.Thread.Sleep(0);
        }

        public delegate void DataCallBack(object o);

        /// <summary>
        /// 当前解析状态
        /// </summary>
        public enum ParseState
        {
            /// <summary>
            /// 没有解析到任何包
            /// </summary>
            packet_None = 0,

            /// <summary>
            /// 开始命令，只有一个字节的命令，表明接下来就是一个整包的数据了
            /// </summary>
            packet_Start = 1,

            /// <summary>
            /// 校验协议版本
            /// </summary>
            packet_Version = 2,

            /// <summary>
            /// 校验数据长度
            /// </summary>
            packet_Length = 3,

            /// <summary>
            /// 解析数据命令
            /// </summary>
            packet_Data = 4,

            /// <summary>
            /// 解析大包数据
            /// </summary>
            packet_BigData = 5,

            /// <summary>
            /// 数据包结束
            /// </summary>
            packet_End = 6
        };

        public DataCallBack dataCallBack;

    }

    public class MeterParse2
    {
        public MeterData meterData = new MeterData();

        /// <summary>
        /// 接收的数据的缓冲，解析相关的数据帧
        /// </summary>
        public List<byte> m_buffer = new List<byte>();
        /// <summary>
        /// Bytes held divided by frame size, reset to 0 by each Find; it can exceed 1 when more
        /// than one frame is buffered.
        /// </summary>
        public float progressRate = 0f;
        /// <summary>
        /// 寻找合理的数据帧
        /// </summary>
        /// <returns></returns>
        public bool Find()
        {
            progressRate = 0;
            if (m_buffer.Count == 0) return false;
            // 0xD5 marks a frame start; without one no byte can be kept.
            int index = m_buffer.FindIndex(o => o == 0xd5);
            if (index == -1)
            {
                m_buffer.Clear();
                return false;
            }

            // The candidate frame must begin at index 0, as GetLength and GetCMD read fixed
            // offsets.
            if (index > 0)
                m_buffer.RemoveRange(0, index);

            int dataLen = this.GetLength();

            // GetLength adds 7, so below 7 means a negative stored length; dropping this 0xD5 lets
            // the next call find a later one.
            if (dataLen < 7)
            {
                //长度字段无效，丢弃帧头重新同步
                m_buffer.RemoveAt(0);
                return false;
            }

            if (m_buffer.Count < dataLen)
            {
                // Incomplete frame: bytes are kept, e.g. 40 of 100 gives 0.4.
                progressRate = (float)m_buffer.Count / dataLen;
                Console.WriteLine($"当前数目:{m_buffer.Count},总数目:{dataLen},进度：{progressRate}");
                return false;
            }

            // A frame must end with 0x0D; otherwise all but its last byte are dropped and the next
            // call resyncs from there.
            if (m_buffer[dataLen - 1] != 0x0d)
            {
                m_buffer.RemoveRange(0, dataLen - 1);
                return false;
            }
            else
            {
                //找到了数据帧
                progressRate = (float)m_buffer.Count / dataLen;
                return true;
            }
        }
        /// <summary>
        /// 计算数据帧长度
        /// </summary>
        /// <returns></returns>
        public int GetLength()
        {
            int length = 0;
            // Under 6 bytes the result is 7, so Find waits for more data.
            if (m_buffer.Count >= 6)
            {
                byte[] temp = new byte[4];
                // If the second byte is 0x03, length bytes 2 to 5 are reversed; e.g. 00 00 00 0A
                // becomes 10 on a little-endian machine, giving a 17-byte frame.
                if (m_buffer[1] == 0x03)
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        temp[i] = m_buffer[5 - i];
                    }
                }
                else
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        temp[i] = m_buffer[2 + i];
                    }
                }
                length = BitConverter.ToInt32(temp, 0);
            }
            //无论如何都返回一个长度+7
            return length + 7;
        }
        /// <summary>
        /// Copies size bytes from the front into buffer at offset, then removes them; CopyTo throws
        /// if fewer are held.
        /// </summary>
        public void Dequeue(byte[] buffer, int offset, int size)
        {
            m_buffer.CopyTo(0, buffer, offset, size);
            m_buffer.RemoveRange(0, size);
        }
        /// <summary>
        /// 压入数据
        /// </summary>
        /// <param name="buffer"></param>
        public void Enqueue(byte[] buffer)
        {
            m_buffer.AddRange(buffer);
        }

        /// <summary>
        /// 返回当前数据帧的cmd
        /// </summary>
        /// <returns></returns>
        public byte GetCMD()
        {
            byte cmd = 0;
            // Returns 0 unless 7 bytes are held and index 0 is 0xD5; the command follows the four
            // length bytes.
            if (m_buffer.Count >= 7)
            {
                if (m_buffer[0] == 0xd5)
                    cmd = m_buffer[6];
            }
            return cmd;
        }
    }
}
