/*
 * Main window of a desktop tool that talks over a USB serial link to a device, found by the
 * vid/pid text in StrPIDVID, to download its logged data sheets and show them in tabs; it can also
 * open exported CSV files and save sheets as xlsx, csv or txt. A WMI watcher calls usbInsert or
 * usbRemove on the UI thread to open or tear down the ComManager port. Received bytes pass through
 * RxDataHandler into the shared meterParser2 buffer, which either splits out whole frames for
 * MainWindow_OnReceiveData or, for bulk data command 23, leaves them for ActivationTimer_Tick to
 * parse. A download is a chain of three requests sent through btnTest_Click with a dummy Button
 * whose Name picks the step: btnTest gets log info (reply 21 gives the sheet count), btnTest2 gets
 * group info (reply 22 gives the groups), btnTest3 gets the data. TimeOutTimer resends a step
 * after a second with no reply, and TimeOutTimer2 ends a data download after 130 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using ZedGraph;
using IWin32Window = System.Windows.Forms.IWin32Window;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using MenuItem = System.Windows.Controls.MenuItem;

namespace DT_195
{
     /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
         /// <summary>
        /// 串口通讯
        ///</summary>
        public ComManager comMgr;
        /// <summary>
        /// 代理变量，用于执行线程通讯函数时减少错误
        ///</summary>
        private ComManager.FP_ReceiveDataInd ReceiveDataInd;
        /// <summary>
        /// Watches USB arrival and removal through WMI events; the watcher is added in the
        /// constructor and removed in Window_Closed.
        /// </summary>
        private USBMonitor myUsb = new USBMonitor();
        /// <summary>
        /// Lower-case vid/pid fragment matched against the lower-cased Dependent path of each
        /// device in USBEventHandler, so the match ignores the case the system reports.
        /// </summary>
        private string StrPIDVID = "vid_10c4&pid_ea60";
        /// <summary>
        /// Set only after OpenPort succeeds in usbInsert and cleared in usbRemove; every command
        /// path checks it before writing to comMgr.
        /// </summary>
        public bool IsConnect = false;
        /// <summary>
        /// Set first in Window_Closed so that RxDataHandler callbacks and ActivationTimer ticks
        /// that are still queued do no work while the window shuts down.
        /// </summary>
        public bool formClosing = false;

        /// <summary>
        /// Shared byte buffer and parsed results for all traffic. RxDataHandler appends to it,
        /// MainWindow_OnReceiveData fills meterData from each frame, and ActivationTimer_Tick reads
        /// command 23 data straight out of m_buffer. All of these run on the UI thread, so they
        /// never touch it at the same time.
        /// </summary>
        MeterParse2 meterParser2 = new MeterParse2();
        /// <summary>
        /// Sheet number of the most recent group-info request; it is stored in meterData.GroupNum
        /// and used to name the finished "DataSheet" tab.
        /// </summary>
        public int LastGroupNum = 0;
        /// <summary>
        /// One-second reply timeout for the log-info and group-info requests; its tick resends the
        /// step, and the matching reply stops it.
        /// </summary>
        public DispatcherTimer TimeOutTimer = new DispatcherTimer();
        /// <summary>
        /// Limit for a whole data download: if it fires before ActivationTimer_Tick finishes the
        /// sheet, the progress dialog is closed and a timeout message is shown.
        /// </summary>
        public DispatcherTimer TimeOutTimer2 = new DispatcherTimer();
        /// <summary>
        /// Raised once per complete frame split out by RxDataHandler; the array holds the whole
        /// frame, header included.
        /// </summary>
        public delegate void OnReceiveDataHandle(byte[] buff);
        public event OnReceiveDataHandle OnReceiveData;
        /// <summary>
        /// 500 ms heartbeat that keeps the port listener active and does the incremental parsing of
        /// command 23 data.
        /// </summary>
        public DispatcherTimer ActivationTimer = new DispatcherTimer();
        /// <summary>
        /// Time of the last command 23 chunk; ActivationTimer_Tick treats a gap of one second or
        /// more as the end of the data transfer.
        /// </summary>
        private DateTime LastReceiveDataTime = DateTime.Now;

        /// <summary>
        /// One progress dialog is reused for every download; it is shown modally by btnTest_Click
        /// and hidden, not closed, until the window closes.
        /// </summary>
        private ProgressWindow progressWindow = new ProgressWindow();

        /// <summary>
        /// Number of sheets stored on the device, set from reply 21; it stays -1 until that reply
        /// arrives, so the download list is empty before then.
        /// </summary>
        public int AllGroupNum = -1;
        /// <summary>
        /// One-based sheet number chosen in the download dialog (index + 1); -1 means nothing has
        /// been chosen, and the group-info and data requests refuse to run in that case.
        /// </summary>
        public int SelectDownLoad = -1;

        /// <summary>
        /// Device settings filled in by replies 0x3C, 0x3E and 0x0F and passed to the settings
        /// dialog.
        /// </summary>
        public DevSetting LastDevSetting = new DevSetting();
        public MainWindow()
        {
            // EVDARIAUnit is set up here, before any reply can reach the GetUnit and GetSymbol
            // lookups used when rows are built.
            InitializeComponent();
            EVDARIAUnit.InitEVDARIAUnit();
            //启动USB热插拔控件
            myUsb.AddUSBEventWatcher(
                new EventArrivedEventHandler(USBEventHandler),
                new EventArrivedEventHandler(USBEventHandler),
                new TimeSpan(0, 0, 1));
            // The timers are only configured here; ActivationTimer is started in
            // Window_ContentRendered, and the two timeout timers are started by btnTest_Click.
            TimeOutTimer.Tick += TimeOutTimer_Tick;
            TimeOutTimer.Interval = new TimeSpan(0, 0, 1);

            TimeOutTimer2.Tick += TimeOutTimer2_Tick;
            TimeOutTimer2.Interval = new TimeSpan(0, 0, 130);

            ActivationTimer.Tick += ActivationTimer_Tick;
            ActivationTimer.Interval = new TimeSpan(0,0,0,0, 500);

            // Frames raised by RxDataHandler are handled in this same window by
            // MainWindow_OnReceiveData.
            OnReceiveData += MainWindow_OnReceiveData;
        }

        /// <summary>
        /// Index into meterParser2.m_buffer of the next unread 5-byte value. It starts at 7 because
        /// the values follow a 7-byte frame header, and btnTest_Click resets it to 7 before each
        /// data request.
        /// </summary>
        private int Last17PrasePoint = 7;
        /// <summary>
        /// Overload limits applied when a sheet is finished. Each peak limit is about 1.414 (√2)
        /// times its RMS limit: 1000 → 1414 V and 400 → 565.6 A.
        /// </summary>
        float VLimit = 1000;
        float VPeakLimit = 1414;
        float ILimit = 400;
        float IPeakLimit = 565.6f;

        /// <summary>
        /// Runs every 500 ms on the UI thread and has two jobs. It writes an empty packet to keep
        /// the port's listener running. While command 23 data is in the buffer it also turns each
        /// complete 5-byte value into a row, until one second passes with no new chunk; then it
        /// applies the overload limits, closes the progress dialog and opens the finished sheet in
        /// a new tab.
        /// </summary>
        private void ActivationTimer_Tick(object sender, EventArgs e)
        {
            if (!formClosing)
            {
                //激活监听线程
                if (comMgr != null)
                {
                    if (comMgr.comPort.IsOpen)
                    {
                        comMgr.WriteData(new byte[0]);
                    }
                }

                #region 17命令连续解析
                // 23 is 0x17, the bulk data reply. RxDataHandler only buffers these bytes, so all
                // of their parsing happens here.
                if (meterParser2.GetCMD() == 23)
                {
                    // Data is still arriving (the last chunk came less than a second ago), so
                    // parse whatever complete values have built up since the last tick.
                    if (DateTime.Now.Subtract(LastReceiveDataTime).TotalMilliseconds < 1000)
                    {
                        // Expected value count for the progress bar: the frame length minus the
                        // 7-byte header, divided by 5 bytes per value. For example, a length of 57
                        // gives (57 - 7) / 5 = 10.
                        meterParser2.meterData.TargetCount = (meterParser2.GetLength() - 7) / 5;
                        for (int i = Last17PrasePoint; i < meterParser2.m_buffer.Count; i += 5)
                        {
                            // Stops at a partial value; its bytes stay in the buffer, and
                            // Last17PrasePoint does not move until the next tick finds all 5
                            // bytes.
                            if (meterParser2.m_buffer.Count < Last17PrasePoint + 5)
                            {
                                break;
                            }
                            var valueBuff = new byte[5];
                            meterParser2.m_buffer.CopyTo(Last17PrasePoint, valueBuff, 0, valueBuff.Length);
                            Last17PrasePoint += 5;
                            DetailData detail = new DetailData();
                            // Each value is a 4-byte float followed by one byte giving the number
                            // of decimal places.
                            detail.Value = Common.GetFloat(valueBuff, 0);
                            detail.DecType = valueBuff[4];
                            meterParser2.meterData.Data.Add(detail);

                            // With no groups from reply 22, values are still stored in
                            // meterData.Data but produce no rows, since rows need a group to take
                            // their unit and time from.
                            if (meterParser2.meterData.Group.Count == 0)
                            {
                                continue;
                            }

                            var groupLst = meterParser2.meterData.Group;
                            ListData tempItem = new ListData();
                            // Values arrive interleaved, one per group, so the row number counts
                            // complete rounds. With 3 groups, the 7th value gives (7 - 1) / 3 + 1
                            // = 3.
                            tempItem.No = (meterParser2.meterData.Data.Count - 1) / meterParser2.meterData.Group.Count + 1;
                            tempItem.OriginValue = detail.Value;
                            switch (detail.DecType)
                            {
                                // 0xff marks a value with no decimal-place byte, and it is shown
                                // with two decimals.
                                case 0xff:
                                    {
                                        tempItem.Value = detail.Value.ToString(
                                            "F2");
                                    }
                                    break;
                                default:
                                    {
                                        // 0 to 3 become a format string such as "F3". A larger
                                        // code leaves Value unset, and the row is still added.
                                        if (detail.DecType <= 3)
                                        {
                                            tempItem.Value =
                                                detail.Value.ToString(
                                                    $"F{detail.DecType}");
                                        }
                                        else
                                        {
                                            DisplayMsg(MsgType.Error, "未识别小数位：0x" + Convert.ToString(detail.DecType, 16));
                                        }
                                    }
                                    break;
                            }

                            int count = groupLst.Count;
                            // Position of this value within its round, which selects its group.
                            // The 7th value with 3 groups gives 6 % 3 = 0, the first group.
                            var x = (meterParser2.meterData.Data.Count - 1) % count;

                            // x is a remainder of division by count, which is the same as
                            // Group.Count, so this test always passes when reached, and the else
                            // branch with its message box does not run.
                            if (x < meterParser2.meterData.Group.Count)
                            {  
                                tempItem.Unit = EVDARIAUnit.GetUnit(groupLst[x].Unit);
                                tempItem.Flag = EVDARIAUnit.GetSymbol(groupLst[x].Flag);
                                tempItem.CLV = groupLst[x].CLV.ToString();
                                tempItem.LLV = groupLst[x].LLV.ToString();
                                // Time of the row is the group start time (milliseconds) plus
                                // completed rounds times the sampling interval in ms. With 3
                                // groups, a 0.5 s interval and the 7th value: 6 / 3 = 2 rounds, 2
                                // × 0.5 × 1000 = 1000 ms added.
                                tempItem.Timestamp = groupLst[x].Timestamp + (uint)((meterParser2.meterData.Data.Count - 1) / count * groupLst[x].SamplingTime * 1000);
                                // Intervals of a second or more are shown to the second (Mode 0).
                                // Shorter ones get milliseconds, with Mode 1 for 100 ms and above
                                // and Mode 2 below that.
                                if (groupLst[x].SamplingTime * 1000 >= 1000)
                                {
                                    tempItem.Time =
                                        TimeHelp.ConvertStringToDateTime(tempItem.Timestamp.ToString()).ToString("yyyy/MM/dd HH:mm:ss");
                                    Common.Mode = 0;
                                }
                                else if (groupLst[x].SamplingTime * 1000 >= 100)
                                {
                                    tempItem.Time =
                                        TimeHelp.ConvertStringToDateTime(tempItem.Timestamp.ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff");
                                    Common.Mode = 1;
                                }
                                else
                                {
                                    tempItem.Time =
                                        TimeHelp.ConvertStringToDateTime(tempItem.Timestamp.ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff");
                                    Common.Mode = 2;
                                }

                                // Already on the UI thread here, so this Invoke runs the add at
                                // once.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    Common.ObsCollect.Add(tempItem);
                                }), null);
                            }
                            else
                            {
                                var str = this.FindResource("msgGroupError1") as string;
                                MessageBox.Show(str);
                            }

                            // Moves the progress bar after every value, including values that
                            // produced no row.
                            UpdatePogress(meterParser2.meterData.Data.Count, meterParser2.meterData.TargetCount);
                        }
                    }
                    else
                    {
                        #region 取最大最小处理

                        // No chunk for a second: the transfer is over. The first pass checks
                        // whether every row is V~, or every row is A~, which decides the limits.
                        // An empty list counts as "all V~", and then nothing is changed.
                        bool isAllVrms = true;
                        bool isAllImms = true;
                        for (int i = 0; i < Common.ObsCollect.Count; i++)
                        {
                            ListData item = Common.ObsCollect[i];
                            if (item.Unit != "V~")
                            {
                                isAllVrms = false;
                            }
                            if (item.Unit != "A~")
                            {
                                isAllImms = false;
                            }
                        }

                        // A sheet of only voltage rows uses the peak limit (1414) for every row,
                        // whatever its flag.
                        if (isAllVrms)
                        {
                            for (int i = 0; i < Common.ObsCollect.Count; i++)
                            {
                                ListData item = Common.ObsCollect[i];
                                if (item.Unit == "V~")
                                {
                                    if (item.OriginValue > VPeakLimit)
                                    {
                                        // Values over the limit show "OL". OriginValue keeps the
                                        // number, and every other value is reformatted with one
                                        // decimal, which overrides the decimal places chosen while
                                        // parsing.
                                        item.Value = "OL";
                                    }
                                    else
                                    {
                                        item.Value = item.OriginValue.ToString(
                                            "F1");
                                    }
                                }
                            }
                        }
                        else if (isAllImms)
                        {
                            for (int i = 0; i < Common.ObsCollect.Count; i++)
                            {
                                ListData item = Common.ObsCollect[i];
                                if (item.Unit == "A~")
                                {
                                    if (item.OriginValue > IPeakLimit)
                                    {
                                        item.Value = "OL";
                                    }
                                    else
                                    {
                                        item.Value = item.OriginValue.ToString(
                                            "F1");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Mixed sheet: rows flagged "Pmax" use the peak limits (565.6 A, 1414
                            // V), and other A~ and V~ rows use the RMS limits (400 A, 1000 V).
                            // Rows in any other unit keep their parsed text.
                            for (int i = 0; i < Common.ObsCollect.Count; i++)
                            {
                                ListData item = Common.ObsCollect[i];
                                if (item.Unit == "A~")
                                {
                                    if (item.Flag == "Pmax")
                                    {
                                        if (item.OriginValue > IPeakLimit)
                                        {
                                            item.Value = "OL";
                                        }
                                        else
                                        {
                                            item.Value = item.OriginValue.ToString(
                                                "F1");
                                        }
                                    }
                                    else
                                    {
                                        if (item.OriginValue > ILimit)
                                        {
                                            item.Value = "OL";
                                        }
                                        else
                                        {
                                            item.Value = item.OriginValue.ToString(
                                                "F1");
                                        }
                                    }
                                }
                                if (item.Unit == "V~")
                                {
                                    if (item.Flag == "Pmax")
                                    {
                                        if (item.OriginValue > VPeakLimit)
                                        {
                                            item.Value = "OL";
                                        }
                                        else
                                        {
                                            item.Value = item.OriginValue.ToString(
                                                "F1");
                                        }
                                    }
                                    else
                                    {
                                        if (item.OriginValue > VLimit)
                                        {
                                            item.Value = "OL";
                                        }
                                        else
                                        {
                                            item.Value = item.OriginValue.ToString(
                                                "F1");
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        // Drops the raw data so later frames parse from an empty buffer.
                        meterParser2.m_buffer.Clear();
                        TimeOutTimer2.Stop();
                        progressWindow.Hide();
                        // Re-enabled here because btnTest_Click disabled it when the data request
                        // started.
                        btnTest2.IsEnabled = true;

                        MControls.TabItem item1 = new MControls.TabItem();
                        item1.Value = "DataSheet" + LastGroupNum;
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = System.IO.Path.GetFileName(item1.Value.ToString());
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        textBlock.TextWrapping = TextWrapping.NoWrap;
                        item1.Header = textBlock;
                        // The tab gets a deep copy of meterData and a snapshot list of the rows,
                        // so the next download, which clears Data and ObsCollect, does not change
                        // this sheet.
                        item1.Content = new Page_DataSheet(meterParser2.meterData.DeepClone(), Common.ObsCollect.ToList(), "DataSheet"+LastGroupNum);
                        Tab_DataSheet.Items.Add(item1);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Handles one complete frame from RxDataHandler. The command is the byte at index 6, and
        /// frames shorter than 7 bytes would throw. Settings replies fill LastDevSetting, reply 21
        /// gives the sheet count, and reply 22 gives the group layout and then starts the data
        /// request.
        /// </summary>
        private void MainWindow_OnReceiveData(byte[] readBuff)
        {
            byte Cmd = readBuff[6];
            // Stored for every frame, settings replies included; TimeOutTimer_Tick uses it to
            // decide which request to resend.
            meterParser2.meterData.Cmd = Cmd;
            switch (Cmd)
            {
                case 0x3C: //60 是否硬件循环记录
                    // Logging mode is on only when byte 8 is exactly 1.
                    if (readBuff[8] == 1)
                    {
                        LastDevSetting.CirculateLogging = true;
                    }
                    else
                    {
                        LastDevSetting.CirculateLogging = false;
                    }

                    break;
                case 0x3E: //62 采样间隔
                    // Sampling interval comes as a float at bytes 7-10, read in the machine's byte
                    // order, and is truncated to whole seconds (for example 2.9 becomes 2).
                    LastDevSetting.SampleTime = (int)BitConverter.ToSingle(readBuff, 7);
                    break;
                case 0x0F: //15自动断电
                    // Auto power-off is off only when bytes 7 and 8 are both 0xff; any other pair
                    // counts as on.
                    if (readBuff[7] == 0xff && readBuff[8] == 0xff)
                    {
                        LastDevSetting.AutoPowerOff = false;
                    }
                    else
                    {
                        LastDevSetting.AutoPowerOff = true;
                    }

                    break;
                case 21:
                    {
                        byte first = readBuff[7];
                        byte second = readBuff[8];
                        // Sheet count is big-endian across bytes 7 and 8. For example, 0x01, 0x02
                        // gives 0x0102 = 258.
                        int Group = ((first & 0xFF) << 8 | (second));
                        meterParser2.meterData.GroupCount = Group;
                        Debug.WriteLine("命令码15,组数:" + Group);
                        TimeOutTimer.Stop();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // AllGroupNum is the only copy of this count that the download dialog
                            // reads, so case 22 can later overwrite meterData.GroupCount without
                            // changing the list.
                            AllGroupNum = meterParser2.meterData.GroupCount;
                        }), null);
                    }
                    break;
                case 22:
                    {
                        // Groups from an earlier sheet are dropped so values are matched only to
                        // this sheet's groups.
                        meterParser2.meterData.Group.Clear();
                        meterParser2.meterData.GroupNum = LastGroupNum;

                        //采样时间戳
                        byte[] temp = new byte[4];
                        // Bytes 7-10 hold a big-endian 32-bit time in seconds. Reversing them into
                        // temp lets the little-endian BitConverter read it, and the product below
                        // turns it into milliseconds, the unit the row times are built in.
                        temp[3] = readBuff[7];
                        temp[2] = readBuff[8];
                        temp[1] = readBuff[9];
                        temp[0] = readBuff[10];
                        long timestamp = BitConverter.ToUInt32(temp, 0);
                        meterParser2.meterData.Timestamp = timestamp * 1000;

                        //采样间隔
                        byte[] temp2 = new byte[4];
                        // Bytes 11-14 hold the sampling interval in seconds as a float, copied in
                        // reversed order like the time stamp.
                        temp2[3] = readBuff[11];
                        temp2[2] = readBuff[12];
                        temp2[1] = readBuff[13];
                        temp2[0] = readBuff[14];
                        meterParser2.meterData.SamplingTime = Common.GetFloat(temp2, 0, false);

                        //产品组数
                        meterParser2.meterData.GroupCount = readBuff[20];

                        //具体组                          
                        for (int i = 22, j = 0; j < meterParser2.meterData.GroupCount; j++)
                        {
                            GroupData item = new GroupData();

                            item.Flag = readBuff[i++];
                            item.Unit = readBuff[i++];
                            item.CLV = Common.GetFloat(readBuff, i);
                            i += 4;
                            item.LLV = Common.GetFloat(readBuff, i);
                            i += 4;
                            // Each group keeps the sheet's start time and interval, so
                            // ActivationTimer_Tick can work out a row's time from its group alone.
                            item.Timestamp = meterParser2.meterData.Timestamp;
                            item.SamplingTime = meterParser2.meterData.SamplingTime;
                            meterParser2.meterData.Group.Add(item);
                        }

                        Debug.WriteLine("命令码16");

                        // The group-info reply has arrived, so its resend timer stops before the
                        // data request is made.
                        TimeOutTimer.Stop();

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // A dummy Button named btnTest3 makes btnTest_Click send the data
                            // request for the same sheet, which opens the modal progress dialog.
                            Button b1 = new Button();
                            b1.Name = "btnTest3";
                            btnTest_Click(b1, null);
                        }), null);
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets the three WinForms context-menu items from the current language resources each time
        /// the menu opens, so a language change shows up without rebuilding the menu. The menu must
        /// have at least three items.
        /// </summary>
        private void contextMenu_Popup(object sender, EventArgs e)
        {
            var menu = sender as System.Windows.Forms.ContextMenu;
            menu.MenuItems[0].Text = this.FindResource("menuCopy") as string;
            menu.MenuItems[1].Text = this.FindResource("menuSave2") as string;
            menu.MenuItems[2].Text = this.FindResource("menuRestoreScale") as string;
        }

        /// <summary>
        /// Fires when a log-info or group-info request got no reply within a second. Cmd is the
        /// last command received, so: 0 resends log info, 21 (count received) resends group info,
        /// and 22 (groups received) resends the data request. Any other last command, such as a
        /// settings reply, stops without resending.
        /// </summary>
        private void TimeOutTimer_Tick(object sender, EventArgs e)
        {
            TimeOutTimer.Stop();
            // Only Status messages reach the status bar in DisplayMsg, so this error text is
            // logged to Debug output only.
            string msg = "TimeOut！";
            Debug.WriteLine(msg);
            DisplayMsg(MsgType.Error, msg + IsConnect);
            switch (meterParser2.meterData.Cmd)
            {
                case 0:
                    Button b1 = new Button();
                    b1.Name = "btnTest";
                    btnTest_Click(b1, null);
                    break;
                case 21:
                    Button b2 = new Button();
                    b2.Name = "btnTest2";
                    btnTest_Click(b2, null);
                    break;
                case 22:
                    Button b3 = new Button();
                    b3.Name = "btnTest3";
                    btnTest_Click(b3, null);
                    break;
            }
        }
        /// <summary>
        /// Ends a data download that has run for 130 seconds: fills the bar, hides the dialog,
        /// re-enables the download button and reports the timeout.
        /// </summary>
        private void TimeOutTimer2_Tick(object sender, EventArgs e)
        {
            UpdatePogress(100,100);
            TimeOutTimer2.Stop();
            progressWindow.Hide();
            btnTest2.IsEnabled = true;

            var msg = this.FindResource("msgTimeout") as string;
            MessageBox.Show(msg);
            DisplayMsg(MsgType.Error, msg + IsConnect);
        }

        /// <summary>
        /// Builds the tooltip text for a graph point. Bar curves get an empty string. iPt is
        /// zero-based and shown plus one, and it indexes both the X-axis text labels and
        /// Common.ObsCurveColect, so those must stay in step with the curve's points. The unit is
        /// taken from the first curve's label.
        /// </summary>
        private string zedControl1_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            string temp = "";
            if (!curve.IsBar)
            {
                string time = pane.XAxis.Scale.TextLabels[iPt];
                var timeLabel = this.FindResource("strTime") as string;
                var valueLabel = this.FindResource("strValue") as string;
                var unitLabel = this.FindResource("strUnit") as string;
                var unit = pane.CurveList[0].Label.Text;
                temp = $"No.:{iPt+1}\r\n{timeLabel}:{time}\r\n{valueLabel}:{Common.ObsCurveColect[iPt].Value}\r\n{unitLabel}:{unit}";
            }
            return temp;
        }

        /// <summary>
        /// Runs on a WMI thread. A creation event means a device was added and a deletion event
        /// means it was removed; for each device that matches, the work is queued to the UI thread
        /// with BeginInvoke, one call per match.
        /// </summary>
        private void USBEventHandler(object sender, EventArrivedEventArgs e)
        {
            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
            {
                System.Diagnostics.Debug.WriteLine("插入");
                foreach (USBControllerDevice Device in USBMonitor.WhoUSBControllerDevice(e))
                {
                    if (Device.Dependent.ToLower().Contains(StrPIDVID)
                        && Device.Dependent.ToLower().Contains("usb"))
                    {
                        Dispatcher.BeginInvoke(new USBMonitorBeginInvokeDelegate(usbInsert), null);
                    }
                }
            }
            else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
            {
                foreach (USBControllerDevice Device in USBMonitor.WhoUSBControllerDevice(e))
                {
                    if (Device.Dependent.ToLower().Contains(StrPIDVID)
                        && Device.Dependent.ToLower().Contains("usb"))
                    {
                        Dispatcher.BeginInvoke(new USBMonitorBeginInvokeDelegate(usbRemove), null);
                    }
                }
            }
        }

        /// <summary>
        /// Closes a port whose USB device may already be gone. Finalizers of the port and its
        /// stream are suppressed, so they do not run later against the dead handle. The stream's
        /// event loop is stopped first, then the stream and the port are closed, and any exception
        /// from either close is ignored.
        /// </summary>
        private static void SafeDisconnect(SerialPort port, Stream internalSerialStream)
        {
            GC.SuppressFinalize(port);
            GC.SuppressFinalize(internalSerialStream);
            ShutdownEventLoopHandler(internalSerialStream);
            try
            {
                internalSerialStream.Close();
            }
            catch (Exception)
            {
            }
            try
            {
                port.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses reflection on the serial stream's private event-runner fields to stop its
        /// event-waiting loop. If any of the fields is not found, it returns without doing
        /// anything, and any exception is swallowed.
        /// </summary>
        private static void ShutdownEventLoopHandler(Stream internalSerialStream)
        {
            try
            {
                var eventRunnerField = internalSerialStream.GetType().GetField("eventRunner",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (eventRunnerField == null)
                    return;

                var eventRunner = eventRunnerField.GetValue(internalSerialStream);
                var eventRunnerType = eventRunner.GetType();

                var endSerialEventLoop = eventRunnerType.GetField("endEventLoop",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                var eventLoopEnded = eventRunnerType.GetField("eventLoopEndedSignal",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                var waitCommEventWakeupHandle = eventRunnerType.GetField("waitCommEventWaitHandle",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (endSerialEventLoop == null || eventLoopEnded == null || waitCommEventWakeupHandle == null)
                    return;

                var eventLoopEndedSignal =
                    (WaitHandle)eventLoopEnded.GetValue(eventRunner);
                var waitCommEventWakeup =
                    (ManualResetEvent)waitCommEventWakeupHandle.GetValue(eventRunner);


                // announce the end of the event loop
                endSerialEventLoop.SetValue(eventRunner, true);

                // wake the event loop until it signals that it has ended
                do
                {
                    // Each pass wakes the loop and then waits up to 2 s for it to signal that it
                    // ended. If the loop never signals, this keeps trying without end.
                    waitCommEventWakeup.Set();
                } while (!eventLoopEndedSignal.WaitOne(2000));
            }
            catch (Exception)
            {
            }
        }

        public delegate void DisplayMsgDelegate(
            MsgType msgType,
            string msg);

        /// <summary>
        /// Used to move USB events from the WMI thread onto the UI thread.
        /// </summary>
        private delegate void USBMonitorBeginInvokeDelegate();
        #region 逻辑代码
        /// <summary>
        /// Lists the COM ports that belong to the device (10C4/EA60, the same ids as StrPIDVID),
        /// opens the first one and sends the log-info request. It runs on a USB arrival and once at
        /// start-up, for a device that was already plugged in.
        /// </summary>
        private void usbInsert()
        {
            System.Diagnostics.Debug.WriteLine("-----------------usbInsert----------------------------");
            cbo_COM.Items.Clear();
            string[] ports = SerialPort.GetPortNames();
            var coms = Common.ComPortNames("10C4", "EA60");
            foreach (var str in ports)
            {
                // Only ports that appear in both the system list and the device's port list are
                // offered, so other serial devices are ignored.
                if (coms.Contains(str))
                {
                    cbo_COM.Items.Add(str);
                }
            }

            if (cbo_COM.Items.Count >= 1)
            {
                cbo_COM.SelectedIndex = 0;
                staConnector.Content = cbo_COM.Items[0];
                string strPortName = cbo_COM.SelectedItem.ToString();
                // Any earlier manager is closed before it is replaced, so the port can be opened
                // again.
                if (comMgr != null)
                    comMgr.ClosePort();
                comMgr = new ComManager(strPortName);
                comMgr.CurrentTransmissionType = ComManager.TransmissionType.Hex;
                ReceiveDataInd = new ComManager.FP_ReceiveDataInd(RxDataHandler);
                comMgr.DisplayMsgCallback = new DisplayMsgDelegate(DisplayMsg);

                if (comMgr.OpenPort())
                {
                    IsConnect = true;
                    // The receive callback is attached only after the port has opened
                    // successfully.
                    comMgr.fp_RxDataInd = ReceiveDataInd;  
                    Button btn = new Button();
                    btn.Name = "btnTest";
                    // Starts the download chain at once by asking for log info; the reply 21 fills
                    // AllGroupNum.
                    btnTest_Click(btn, null);

                    var str = this.FindResource("msgOpenCom") as string;
                    DisplayMsg(MsgType.Status,
                        string.Format(str, strPortName));
                }
            }
            else
            {
                var msg = this.FindResource("msgNotFound") as string;
                DisplayMsg(MsgType.Status,
                    msg);
            }
        }

        //数据接收事件处理函数实现，并进行数据搜索匹配
        private void RxDataHandler(byte[] data, uint length)
        {
            // Runs on the ComManager's receive path. All work is handed to the UI thread, where
            // meterParser2 is only touched by code running on that thread.
            if (!formClosing)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    #region 连续解析

                    meterParser2.Enqueue(data);
                    // Command 23 chunks are only buffered and time-stamped; ActivationTimer_Tick
                    // parses them and uses the time stamp to tell when the transfer has ended.
                    if (meterParser2.GetCMD() == 23)
                    {
                        LastReceiveDataTime = DateTime.Now;
                        return;
                    }

                    #endregion

                    // Splits out every complete frame in the buffer, so several frames that arrive
                    // in one chunk are each passed to OnReceiveData.
                    while (meterParser2.Find())
                    {
                        int frameLength = meterParser2.GetLength();
                        byte[] buff = new byte[frameLength];
                        meterParser2.Dequeue(buff, 0, frameLength);
                        OnReceiveData(buff);
                    }
                }), null);
            }
        }
        /// <summary>
        /// Shows a message in the status bar without blocking the caller: it starts a task that
        /// queues the update onto the UI thread. Only Status messages are displayed, and every
        /// other type is dropped.
        /// </summary>
        void DisplayMsg(MsgType msgType, string msg)
        {
            Task.Factory.StartNew(() =>
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    switch (msgType)
                    {
                        case MsgType.Status:
                            staMsg.Content = msg;
                            break;
                        default:
                            break;
                    }
                }), null);
            });
        }
        /// <summary>
        /// Handles removal of the device. It closes the port with SafeDisconnect, because a normal
        /// close can block on a vanished device, then drops the manager. The status text is reset
        /// only if a manager existed.
        /// </summary>
        private void usbRemove()
        {
            System.Diagnostics.Debug.WriteLine("-----------------usbRemove----------------------------");
            IsConnect = false;
            if (comMgr != null)
            { 
                if (comMgr.comPort != null && comMgr.comPort.IsOpen)
                {
                    SafeDisconnect(comMgr.comPort, comMgr.comPort.BaseStream);
                }
                comMgr = null;
                try
                {
                    cbo_COM.Items.Clear();
                    var msg = this.FindResource("msgNotFound") as string;
                    DisplayMsg(MsgType.Status, msg);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Sends one step of the download chain, chosen by the Name of the sender (real buttons or
        /// dummy ones built in code). Log-info and group-info requests start the one-second resend
        /// timer. The data request instead clears the rows, starts the 130 s limit and blocks in
        /// the modal progress dialog until ActivationTimer_Tick or TimeOutTimer2_Tick hides it.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            bool isValid = false;
            byte[] send = new byte[] { };
            if (IsConnect)
            {
                var btntag = sender as Button;
                switch (btntag.Name)
                {
                    case "btnTest":
                        send = USBCMD.GetDataLogInfo();
                        isValid = true;
                        break;
                    case "btnTest2":
                        if (SelectDownLoad != -1)
                        {
                            // The sheet number is kept so the finished tab can be named after it.
                            LastGroupNum = SelectDownLoad;
                            // The byte cast keeps only the low 8 bits of the sheet number.
                            send = USBCMD.GetDataLogGroupInfo((byte)SelectDownLoad);
                            isValid = true;
                        }
                        else
                        {
                            var str = this.FindResource("msgGroup") as string;
                            MessageBox.Show(str);
                        }
                        break;
                    case "btnTest3":
                        if (SelectDownLoad != -1)
                        {
                            send = USBCMD.GetDataLogGroupData((byte)SelectDownLoad);
                            // Parsing state is reset for the new sheet: values cleared, read
                            // position back to the 7-byte header, and the one-second silence
                            // window started from now.
                            meterParser2.meterData.Data.Clear();
                            Last17PrasePoint = 7;
                            LastReceiveDataTime = DateTime.Now;
                            isValid = true;
                        }
                        else
                        {
                            var str = this.FindResource("msgGroup") as string;
                            MessageBox.Show(str);
                        }
                        break;
                    default:

                        break;
                }


                if (isValid)
                {
                    if (comMgr != null)
                    {
                        if (comMgr.comPort.IsOpen)
                        {
                            comMgr.WriteData(send);

                            // The data request is modal until ActivationTimer hides the dialog,
                            // and it has no retry timer. TimeOutTimer2 ends it if no data arrives.
                            if (btntag.Name == "btnTest3")
                            {
                                btnTest2.IsEnabled = false;
                                Common.ObsCollect.Clear();
                                TimeOutTimer2.Start();
                                progressWindow.ShowDialog();
                            }
                            else
                            {
                                // TimeOutTimer_Tick resends this request if no reply stops the
                                // timer within a second.
                                TimeOutTimer.Start();
                            }
                        }
                    }
                }
            }
            else
            {
                var msg = this.FindResource("msgNotFound") as string;
                MessageBox.Show(msg);
            }
        }
        /// <summary>
        /// Applies the saved language, sets the progress dialog's owner (it is shown with
        /// ShowDialog later), connects to a device that is already plugged in, and then starts the
        /// heartbeat timer.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            xmlConfig xml = new xmlConfig();
            xml.IniReset();
            var str = xml.ReadConfig("Language");
            App.UpdateCulture(str);

            progressWindow.Owner = this; 
            usbInsert();
            ActivationTimer.Start();
        }
        #endregion

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sets the progress bar to current/total as a percentage on the UI thread; for example, 25
        /// of 200 gives 12.5. The division is done in double, so a total of 0 gives infinity or NaN
        /// rather than a divide-by-zero error, and any exception from setting the bar is swallowed.
        /// </summary>
        public void UpdatePogress(int current,int total)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    progressWindow.progress.Value = current * 100d / total;
                }
                catch
                {
                }
            }), null);
        }

        /// <summary>
        /// Exports the selected sheet. The file type follows the dialog's 1-based FilterIndex: 1 is
        /// xlsx, 2 is csv and 3 is txt. Writing runs on a background task, and the result is shown
        /// in a message box. Nothing happens if no tab is selected.
        /// </summary>
        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            Page_DataSheet sheet = null;
            if (Tab_DataSheet.SelectedIndex != -1)
            {
                sheet = (Tab_DataSheet.SelectedItem as MControls.TabItem).Content as Page_DataSheet;
                Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();
                sf.FileName = sheet.lblFileName.Content as string;
                sf.Filter= "*.xlsx|*.xlsx|*.csv|*.csv|*.txt|*.txt";
                var bRet = sf.ShowDialog();
                if (bRet == true)
                {
                    Task.Factory.StartNew(() =>
                    {
                        string fileName = sf.FileName;
                        ModelHandler<Cut_ListData> modelHandler = new ModelHandler<Cut_ListData>();
                        // All rows of the sheet are converted to Cut_ListData and turned into a
                        // DataTable before export.
                        var list = ToResultModelLst(sheet.ObsAllColect);
                        var dtCases = modelHandler.FillDataTable(list.ToList());
                        bool isSave = false;
                        switch (sf.FilterIndex)
                        {
                            case 1:
                                isSave = NPOIHelper.ExportDTtoExcel(dtCases, null, fileName);
                                break;
                            case 2:
                                 isSave = CsvHelper.dt2csv(dtCases, fileName);
                                break;
                            case 3:
                                 isSave = TxtHelper.dt2txt(dtCases, fileName);
                                break;
                        }
                        if (isSave)
                        {
                            var str = this.FindResource("msgExport") as string;
                            MessageBox.Show(str,"", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            var str = this.FindResource("msgExport2") as string;
                            MessageBox.Show(str, "", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Converts each row with an explicit cast to Cut_ListData, keeping the order.
        /// </summary>
        public static IList<Cut_ListData> ToResultModelLst(IList<ListData> lst)
        {
            IList<Cut_ListData> result = new List<Cut_ListData>();
            foreach (ListData data in lst)
                result.Add((Cut_ListData)data);
            return result;
        }
        /// <summary>
        /// Handles the menu entries by the clicked item's Name. menuFile runs the export with a
        /// null sender, menuHelp2 opens the help file for the checked language, and the language
        /// items save the choice and switch the culture at once.
        /// </summary>
        private void menuFile_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            switch (menuItem.Name)
            {
                case "menuFile":
                    {
                        btnReport_Click(null, new RoutedEventArgs());
                    }
                    break;
                case "menuExit":
                    {
                        Close();
                    }
                    break;
                case "menuHelp2":
                    {
                        // An exception from opening the help file, for example when it is missing,
                        // is swallowed.
                        try
                        {
                          if (menuZh.IsChecked)
                            {
                                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\help\\help_zh.chm");
                            }
                          else
                            {
                                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\help\\help_en.chm");
                            }
                          
                           
                        }
                        catch
                        {

                        }
                    }
                    break;
                case "menuAbout":
                    {
                        var str = System.Windows.Forms.Application.ProductVersion;
                        str = string.Format("{0}： {1}","Version",str);
                        System.Windows.MessageBox.Show(str);
                    }
                    break;
                case "menuZh":
                    {
                        xmlConfig xml = new xmlConfig();
                        xml.WriteConfig("Language", "zh-CN");
                        App.UpdateCulture("zh-CN");
                        menuZh.IsChecked = true;
                        menuEn.IsChecked = false;
                    }
                    break;
                case "menuEn":
                    {
                        xmlConfig xml = new xmlConfig();
                        xml.WriteConfig("Language", "en-US");
                        App.UpdateCulture("en-US");

                        menuZh.IsChecked = false;
                        menuEn.IsChecked = true;
                    }
                    break;
                case "menuLanguage":
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Ticks the saved language on load. Any value other than "en-US", including a missing one,
        /// ticks Chinese.
        /// </summary>
        private void menuLanguage_Loaded(object sender, RoutedEventArgs e)
        {
            xmlConfig xml = new xmlConfig();
            var str = xml.ReadConfig("Language");
            if (str == "en-US")
            {
                menuEn.IsChecked = true;
                menuZh.IsChecked = false;
            }
            else
            {
                menuEn.IsChecked = false;
                menuZh.IsChecked = true;
            }
        }

        private void Window_Closing(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
           
        }

        /// <summary>
        /// Marks the window as closing before stopping the timers, watcher and port, so callbacks
        /// that are already queued do nothing. Environment.Exit then ends the process, background
        /// threads included.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            formClosing = true;
            progressWindow.Close();
            TimeOutTimer.Stop();
            TimeOutTimer2.Stop();
            ActivationTimer.Stop();
            myUsb.RemoveUSBEventWatcher();
            if (comMgr != null)
            {
                comMgr.ClosePort();
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// Opens an exported sheet from a UTF-16 tab-separated file. A header row starting "No",
        /// "Value" with exactly 7 columns must appear within the first 4 lines, and every line
        /// after it must have at least 7 columns and an integer in the first one. Any other file
        /// shows msgFileError and adds no tab.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "*.csv|*.csv";
            var bRet = openFileDialog.ShowDialog();
            if (bRet == true)
            {
                        var sr = new System.IO.StreamReader(openFileDialog.FileName, Encoding.Unicode, false);
                        int num = 0;
                        sr.Peek();
                        bool isData = false;
                        var lstData = new List<ListData>();

                        bool isAllVrms = true;
                        bool isAllImms = true;
                    // The inner loop reads one line per pass. Lines before the header go round
                    // again with continue, and a header or data line breaks out so the outer loop
                    // can check for end of file.
                    while (sr.Peek() > 0)
                        {
                            while (true)
                            {
                                var line = sr.ReadLine();
                                num++;
                                
                                string[] str = line.Split('\t');



                                if (isData)
                                {
                                    int no;
                                    if (str.Length < 7 || !int.TryParse(str[0], out no))
                                    {
                                        MessageBox.Show(this.FindResource("msgFileError").ToString());
                                        sr.Close();
                                        return;
                                    }
                                    ListData detail = new ListData()
                                    {
                                        No = no,
                                        Value = str[1],
                                        Unit = str[2],
                                        Flag = str[3],
                                        CLV = str[4],
                                        LLV = str[5],
                                        Time = str[6]
                                    };

                                    if (detail.Unit != "V~")
                                    {
                                        isAllVrms = false;
                                    }
                                    if (detail.Unit != "A~")
                                    {
                                        isAllImms = false;
                                    }
                                    lstData.Add(detail);
                                }
                                else
                                {
                                    if (str.Length == 7 && str[0] == "No" &&
                                        str[1] == "Value")
                                    {
                                        isData = true;
                                    }
                                    else
                                    {
                                        // Fails once five lines have been read without a header,
                                        // or when the file ends first.
                                        if (num >= 5 || sr.Peek() < 0)
                                        {
                                            //不符合条件
                                            MessageBox.Show(this.FindResource("msgFileError").ToString());
                                            sr.Close();
                                            return;
                                        }
                                        continue;
                                    }
                                }

                                break;
                            }
                        }
                        sr.Close();

                        MControls.TabItem item1 = new MControls.TabItem();
                        item1.Value = openFileDialog.SafeFileName;
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = System.IO.Path.GetFileName(item1.Value.ToString());
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        textBlock.TextWrapping = TextWrapping.NoWrap;
                        item1.Header = textBlock;

                        #region 添加Group
                        // The file has no group records, so groups are rebuilt from the units: one
                        // 0x08 group when every row is V~, one 0x0A group when every row is A~,
                        // and a fixed set of nine otherwise. A file with a header but no rows
                        // counts as all V~.
                        MeterData meterData = new MeterData();
                        if (isAllVrms)
                        {
                            meterData.Group.Add(new GroupData() { Unit = 0x08, Flag=0});
                        }
                        else if(isAllImms)
                        {
                            meterData.Group.Add(new GroupData() { Unit = 0x0A, Flag = 0 });
                        }
                        else
                        {
                            meterData.Group.Add(new GroupData() { Unit = 0x08, Flag = 0x05 });
                            meterData.Group.Add(new GroupData() { Unit = 0x08, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 0x0A, Flag = 0x05 });
                            meterData.Group.Add(new GroupData() { Unit = 0x0A, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 59, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 60, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 55, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 56, Flag = 0 });
                            meterData.Group.Add(new GroupData() { Unit = 21, Flag = 0 });

                        }
                        #endregion


                        item1.Content = new Page_DataSheet(meterData, lstData, openFileDialog.FileName);


             
                Tab_DataSheet.Items.Add(item1);
            }
        }

        /// <summary>
        /// Sends the time picked in the WinTime dialog to the device, but only when the dialog is
        /// confirmed and the device is connected.
        /// </summary>
        private void btnCorrectTime_Click(object sender, RoutedEventArgs e)
        {
            WinTime time = new WinTime();
            time.Owner = this;
            var result = time.ShowDialog();
            if (result == true)
            {
                if (IsConnect) //如果设备连接
                {
                    var send = USBCMD.SetDataTime(time.Time);
                    comMgr.WriteData(send);
                }
            }
        }

        /// <summary>
        /// Reads the three settings from the device on a background task, then shows the settings
        /// dialog on the UI thread and writes back whatever is confirmed. Without a connection, the
        /// dialog shows the last known LastDevSetting.
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                if (IsConnect)
                {
                    // A fresh object is used so values from an earlier read are not shown for this
                    // device; the replies 0x3C, 0x3E and 0x0F fill it in.
                    LastDevSetting = new DevSetting();
                    comMgr.WriteData(USBCMD.GetCirculateLog());
                    // The 200 ms pauses space out the requests and give the replies time to arrive
                    // before the dialog reads LastDevSetting; a reply that comes later is not
                    // shown.
                    Thread.Sleep(200);
                    comMgr.WriteData(USBCMD.GetSampleTime());
                    Thread.Sleep(200);
                    comMgr.WriteData(USBCMD.GetAutoPowerOff());
                    Thread.Sleep(200);
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    WinSetting setting = new WinSetting(LastDevSetting);
                    setting.Owner = this;
                    var result = setting.ShowDialog();
                    if (result == true)
                    {
                        DevSetting config = setting.config;
                        if (IsConnect) //如果设备连接
                        {
                            comMgr.WriteData(USBCMD.SetCirculateLog(config.CirculateLogging));
                            // These pauses run inside the Dispatcher.Invoke, so the UI thread is
                            // blocked for about 400 ms while the settings are written.
                            Thread.Sleep(200);
                            comMgr.WriteData(USBCMD.SetSampleTime(config.SampleTime));
                            Thread.Sleep(200);
                            comMgr.WriteData(USBCMD.SetAutoPowerOff(config.AutoPowerOff, 600));
                        }
                    }
                }), null);
            });
        }

        /// <summary>
        /// Asks the device again for its sheet count, then lists "DataSheet 1" to "DataSheet N"
        /// from AllGroupNum and starts the group-info request for the chosen one. If the reply is
        /// slower than 200 ms, the list shows the earlier count.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                if (IsConnect)
                {
                    comMgr.WriteData(USBCMD.GetDataLogInfo());
                    Thread.Sleep(200);
                }


                this.Dispatcher.Invoke(new Action(() =>
                {
                    WinDownload download = new WinDownload();
                    download.Owner = this;
                    for (int i = 0; i < AllGroupNum; i++)
                    {
                        download.Cbo_Group.Items.Add("DataSheet " + (i + 1));
                    }
                    if (AllGroupNum > 0)
                        download.Cbo_Group.SelectedIndex = 0;
                    var result = download.ShowDialog();
                    if (result == true)
                    {
                        if (IsConnect) //如果设备连接
                        {
                            if (download.Cbo_Group.SelectedIndex != -1)
                            {
                                // The list is zero-based and the device's sheet numbers start at
                                // 1, so index 0 becomes sheet 1.
                                SelectDownLoad = download.Cbo_Group.SelectedIndex + 1;
                                Button b2 = new Button();
                                b2.Name = "btnTest2";
                                btnTest_Click(b2, null);
                            }
                        }
                    }
                }), null);
            });
        }

        /// <summary>
        /// Closes the tooltip of the sheet being left, so it does not stay open over the newly
        /// selected tab.
        /// </summary>
        private void Tab_DataSheet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count != 0)
            {
                var item = e.RemovedItems[0] as MControls.TabItem;
                if (item != null)
                {
                    var content = item.Content as Page_DataSheet;
                    content.tootip.IsOpen = false;
                }
            }
        }
    }
}
