/*
 * Shows one recorded meter file as per-quantity data tables and as a ZedGraph chart that can plot
 * up to three of those quantities at once, each on its own Y axis. The constructor splits the
 * interleaved rows by group, filling one row collection, one point list and a min/max pair per
 * quantity, then binds the tables and hides the tabs and checkboxes of quantities that have no
 * rows. Each checkbox change edits CurrentCurveList, whose order decides which curve slot and
 * which Y axis a quantity uses, and then calls LoadData. LoadData rebuilds the curves, the summary
 * text and the axis ranges. The Paint handler redraws the axis labels on every repaint, and
 * MouseMove maps the nearest plotted point back to its table row for the tooltip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using NPOI.HSSF.UserModel;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using ZedGraph;
using System.Drawing;

namespace DT_195
{
    /// <summary>
    /// Page_DataSheet.xaml 的交互逻辑
    /// </summary>
    public partial class Page_DataSheet : UserControl
    {
        /// <summary>
        /// Nine point lists, one per NameIndex value, holding (XDate, value) pairs in row order.
        /// Each row of a quantity adds exactly one point, "OL" rows included, so point i always
        /// matches row i of that quantity's row collection.
        /// </summary>
        public List<PointPairList> dataList = new List<PointPairList>();

        /// <summary>
        /// Every row passed to the constructor, in its original interleaved order, for the combined
        /// table.
        /// </summary>
        public ObservableCollection<ListData> ObsAllColect = new ObservableCollection<ListData>();
        /// <summary>
        /// Per-quantity row collections, each bound to its own list control. ZedControl1_MouseMove
        /// indexes them by point number, so rows must stay in the same order as the points in
        /// dataList.
        /// </summary>
        public ObservableCollection<ListData> ObsVPeakColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsVColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsIPeakColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsIColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsKWColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObskVAColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsKWhColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsPFColect = new ObservableCollection<ListData>();
        public ObservableCollection<ListData> ObsHzColect = new ObservableCollection<ListData>();

        /// <summary>
        /// One shared tooltip that ZedControl1_MouseMove fills and opens or closes on each mouse
        /// move over the chart.
        /// </summary>
        public ToolTip tootip = new ToolTip();

        private double minDateTime = Double.MaxValue;
        private double maxDateTime = Double.MinValue;
        /// <summary>
        /// Running min/max of the numeric (non-"OL") values of each quantity. The starting values
        /// double.MaxValue and double.MinValue stand for "no numeric sample", and LoadData shows
        /// "OL" for any bound still at its starting value.
        /// </summary>
        private double minVPeak = Double.MaxValue;
        private double maxVPeak = Double.MinValue;
        private double minV = Double.MaxValue;
        private double maxV = Double.MinValue;
        private double minIPeak = Double.MaxValue;
        private double maxIPeak = Double.MinValue;
        private double minI = Double.MaxValue;
        private double maxI = Double.MinValue;
        private double minKW = Double.MaxValue;
        private double maxKW = Double.MinValue;
        private double minkVA = Double.MaxValue;
        private double maxkVA = Double.MinValue;
        private double minKWh = Double.MaxValue;
        private double maxKWh = Double.MinValue;
        private double minPF = Double.MaxValue;
        private double maxPF = Double.MinValue;
        private double minHz = Double.MaxValue;
        private double maxHz = Double.MinValue;

        /// <summary>
        /// Copies of the min/max pairs above. LoadData reads these, not the pairs above, to set the
        /// Y axis range of each plotted curve.
        /// </summary>
        private double minVPeak_Graph = Double.MaxValue;
        private double maxVPeak_Graph = Double.MinValue;
        private double minV_Graph = Double.MaxValue;
        private double maxV_Graph = Double.MinValue;
        private double minIPeak_Graph = Double.MaxValue;
        private double maxIPeak_Graph = Double.MinValue;
        private double minI_Graph = Double.MaxValue;
        private double maxI_Graph = Double.MinValue;
        private double minKW_Graph = Double.MaxValue;
        private double maxKW_Graph = Double.MinValue;
        private double minkVA_Graph = Double.MaxValue;
        private double maxkVA_Graph = Double.MinValue;
        private double minKWh_Graph = Double.MaxValue;
        private double maxKWh_Graph = Double.MinValue;
        private double minPF_Graph = Double.MaxValue;
        private double maxPF_Graph = Double.MinValue;
        private double minHz_Graph = Double.MaxValue;
        private double maxHz_Graph = Double.MinValue;

        /// <summary>
        /// Display names used in the summary text and in each curve's Tag, which ZedControl1_Paint
        /// draws as the axis label, for example "V(V)" once the unit is known.
        /// </summary>
        private string nameVPeak = "V PEAK";
        private string nameV = "V";
        private string nameIPeak = "I PEAK";
        private string nameI = "I";
        private string nameKW = "KW";
        private string namekVA = "kVA";
        private string nameKWh = "KWh";
        private string namePF = "PF";
        private string nameHz = "Hz";
        /// <summary>
        /// Units copied from the first row of each quantity in the constructor; they stay empty
        /// when a quantity has no rows.
        /// </summary>
        private string unitVPeak = "";
        private string unitV = "";
        private string unitIPeak = "";
        private string unitI = "";
        private string unitKW = "";
        private string unitkVA = "";
        private string unitKWh = "";
        private string unitPF = "";
        private string unitHz = "";
        private bool IsInitUnit = false;

        /// <summary>
        /// NameIndex values of the checked quantities, in the order they were checked and at most
        /// three. Position i selects curve slot i in the pane and the axis for that slot: 0 is
        /// YAxis, 1 is Y2Axis and 2 is YAxisList[1].
        /// </summary>
        private List<int> CurrentCurveList = new List<int>();

        /// <summary>
        /// Member values double as dataList indices. ZedControl1_MouseMove lists the row collections
        /// in this order, so reordering breaks it.
        /// </summary>
        public enum NameIndex
        {
            /// <summary>
            /// VPeak is 0 and Hz is 8, which is why the constructor creates exactly nine dataList
            /// entries.
            /// </summary>
            VPeak,
            V, 
            IPeak,
            I, 
            KW,
            kVA,
            KWh,
            PF,
            Hz
        }

        /// <summary>
        /// showData is laid out as samples of all groups in turn: with G = meterData.Group.Count,
        /// row j + i*G is sample i of group j. For example, with G = 3 and 6 rows, group 1 owns
        /// rows 1 and 4. The constructor throws on a Time or Value it cannot parse.
        /// </summary>
        public Page_DataSheet(MeterData meterData, List<ListData> showData, string fileName)
        {
            InitializeComponent();

            // One empty point list per NameIndex member, so later dataList[(int)NameIndex.X]
            // lookups never go out of range.
            for (int i = 0; i < 9; i++)
            {
                dataList.Add(new PointPairList());
            }

            // The combined table keeps every row, including rows of groups whose Unit matches no
            // case below.
            for (int i = 0; i < showData.Count; i++)
                ObsAllColect.Add(showData[i]);

            // Each group is routed by its Unit code, and by Flag for codes 8 and 10, to one
            // quantity. A Unit that matches no case gets no per-quantity list, point list or tab.
            for (int j = 0; j < meterData.Group.Count; j++)
            {
                GroupData item = meterData.Group[j];
                switch (item.Unit)
                {
                    case 8:
                        if (item.Flag == 5)
                        {
                            // Samples per group is the integer quotient showData.Count / G, so
                            // trailing rows that do not fill a whole round are skipped; for
                            // example 7 rows with G = 3 give 2 samples per group.
                            for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                            {
                                // The first sample sets the start of the X axis and every later
                                // sample overwrites the end. With only one sample per group,
                                // maxDateTime keeps its starting value.
                                if (i == 0)
                                    minDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                else
                                    maxDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                ObsVPeakColect.Add(showData[j + i * meterData.Group.Count]);
                                // The unit always comes from the first row added, so it is re-read
                                // on every pass but never changes after the first.
                                unitVPeak = ObsVPeakColect[0].Unit;
                                // "OL" rows get no numeric value: they are left out of min/max but
                                // still plotted, so that point numbering stays aligned with the
                                // table rows.
                                if (showData[j + i * meterData.Group.Count].Value != "OL")
                                {
                                    minVPeak = Math.Min(minVPeak, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                    maxVPeak = Math.Max(maxVPeak, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                    // The graph range follows the running min/max after each
                                    // numeric sample.
                                    minVPeak_Graph = minVPeak;
                                    maxVPeak_Graph = maxVPeak;

                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    // XDate converts implicitly to the double date value that
                                    // ZedGraph plots on a date X axis.
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.VPeak].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                }
                                else
                                {
                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    // ZedGraph treats double.MaxValue as a missing value
                                    // (PointPair.Missing), so an "OL" sample leaves a gap in the
                                    // curve instead of a spike.
                                    dataList[(int)NameIndex.VPeak].Add(xDate, double.MaxValue);
                                }
                            }                            
                        }
                        else
                        {
                            // Same steps as the Flag 5 branch, but feeding the V collection,
                            // bounds and point list.
                            for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                            {
                                if (i == 0)
                                    minDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                else
                                    maxDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                ObsVColect.Add(showData[j + i * meterData.Group.Count]);
                                unitV = ObsVColect[0].Unit;
                                if (showData[j + i * meterData.Group.Count].Value != "OL")
                                {
                                    minV = Math.Min(minV, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                    maxV = Math.Max(maxV, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                    minV_Graph = minV;
                                    maxV_Graph = maxV;

                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.V].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                }
                                else
                                {
                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.V].Add(xDate, double.MaxValue);
                                }
                            }                            
                        }
                        break;
                    // Unit code 10 mirrors code 8: Flag 5 fills IPeak, anything else fills I.
                    // Unlike the other three such branches, the IPeak branch does not write
                    // minDateTime or maxDateTime.
                    case 10:
                        if (item.Flag == 5)
                        {
                            for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                            {
                                ObsIPeakColect.Add(showData[j + i * meterData.Group.Count]);
                                unitIPeak = ObsIPeakColect[0].Unit;
                                if (showData[j + i * meterData.Group.Count].Value != "OL")
                                {
                                    minIPeak = Math.Min(minIPeak, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                    maxIPeak = Math.Max(maxIPeak, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                    minIPeak_Graph = minIPeak;
                                    maxIPeak_Graph = maxIPeak;

                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.IPeak].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                }
                                else
                                {
                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.IPeak].Add(xDate, double.MaxValue);
                                }
                            }                            
                        }
                        else
                        {
                            for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                            {
                                if (i == 0)
                                    minDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                else
                                    maxDateTime = new XDate(DateTime.Parse(showData[j + i * meterData.Group.Count].Time));
                                ObsIColect.Add(showData[j + i * meterData.Group.Count]);
                                unitI = ObsIColect[0].Unit;
                                if (showData[j + i * meterData.Group.Count].Value != "OL")
                                {
                                    minI = Math.Min(minI, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                    maxI = Math.Max(maxI, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                    minI_Graph = minI;
                                    maxI_Graph = maxI;

                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.I].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                }
                                else
                                {
                                    DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                    double xDate = new XDate(time);
                                    dataList[(int)NameIndex.I].Add(xDate, double.MaxValue);
                                }
                            }                            
                        }
                        break;
                    // Codes 59, 60, 55, 56 and 21 each feed one quantity (KW, kVA, KWh, PF and Hz)
                    // with the same per-row steps and no Flag test, and they leave the X-axis
                    // bounds untouched.
                    case 59:
                        for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                        {
                            ObsKWColect.Add(showData[j + i * meterData.Group.Count]);
                            unitKW = ObsKWColect[0].Unit;
                            if (showData[j + i * meterData.Group.Count].Value != "OL")
                            {
                                minKW = Math.Min(minKW, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                maxKW = Math.Max(maxKW, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                minKW_Graph = minKW;
                                maxKW_Graph = maxKW;

                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.KW].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                            }
                            else
                            {
                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.KW].Add(xDate, double.MaxValue);
                            }
                        }                        
                        break;
                    case 60:
                        for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                        {
                            ObskVAColect.Add(showData[j + i * meterData.Group.Count]);
                            unitkVA = ObskVAColect[0].Unit;
                            if (showData[j + i * meterData.Group.Count].Value != "OL")
                            {
                                minkVA = Math.Min(minkVA, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                maxkVA = Math.Max(maxkVA, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                minkVA_Graph = minkVA;
                                maxkVA_Graph = maxkVA;

                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.kVA].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                            }
                            else
                            {
                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.kVA].Add(xDate, double.MaxValue);
                            }
                        }
                        break;
                    case 55:
                        for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                        {
                            ObsKWhColect.Add(showData[j + i * meterData.Group.Count]);
                            unitKWh = ObsKWhColect[0].Unit;
                            if (showData[j + i * meterData.Group.Count].Value != "OL")
                            {
                                minKWh = Math.Min(minKWh, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                maxKWh = Math.Max(maxKWh, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                minKWh_Graph = minKWh;
                                maxKWh_Graph = maxKWh;

                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.KWh].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                            }
                            else
                            {
                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.KWh].Add(xDate, double.MaxValue);
                            }
                        }
                        break;
                    case 56:
                        for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                        {
                            ObsPFColect.Add(showData[j + i * meterData.Group.Count]);
                            unitPF = ObsPFColect[0].Unit;
                            if (showData[j + i * meterData.Group.Count].Value != "OL")
                            {
                                minPF = Math.Min(minPF, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                maxPF = Math.Max(maxPF, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                minPF_Graph = minPF;
                                maxPF_Graph = maxPF;

                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.PF].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                            }
                            else
                            {
                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.PF].Add(xDate, double.MaxValue);
                            }
                        }
                        break;
                    case 21:
                        for (int i = 0; i < showData.Count / meterData.Group.Count; i++)
                        {
                            ObsHzColect.Add(showData[j + i * meterData.Group.Count]);
                            unitHz = ObsHzColect[0].Unit;
                            if (showData[j + i * meterData.Group.Count].Value != "OL")
                            {
                                minHz = Math.Min(minHz, double.Parse(showData[j + i * meterData.Group.Count].Value));
                                maxHz = Math.Max(maxHz, double.Parse(showData[j + i * meterData.Group.Count].Value));

                                minHz_Graph = minHz;
                                maxHz_Graph = maxHz;

                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.Hz].Add(xDate, double.Parse(showData[j + i * meterData.Group.Count].Value));
                            }
                            else
                            {
                                DateTime time = DateTime.Parse(showData[j + i * meterData.Group.Count].Time);
                                double xDate = new XDate(time);
                                dataList[(int)NameIndex.Hz].Add(xDate, double.MaxValue);
                            }
                        }
                        break;
                }
            }

            // The ItemsSource bindings use the collections filled above; because they are
            // ObservableCollections, any later Add also shows up in the tables.
            listAll.ItemsSource = ObsAllColect;
            listVPeak.ItemsSource = ObsVPeakColect;
            listV.ItemsSource = ObsVColect;
            listIPeak.ItemsSource = ObsIPeakColect;
            listI.ItemsSource = ObsIColect;
            listKW.ItemsSource = ObsKWColect;
            listkVA.ItemsSource = ObskVAColect;
            listKWh.ItemsSource = ObsKWhColect;
            listPF.ItemsSource = ObsPFColect;
            listHz.ItemsSource = ObsHzColect;

            #region ZedGraph初始化
            // Common.InitZedGraph prepares zedControl1 before the handlers are attached. The later
            // code indexes CurveList[0..2], YAxisList[1] and Y2AxisList[0], so the pane it builds
            // must have those.
            Common.InitZedGraph(zedControl1);
            // The Paint handler re-creates the axis labels on every repaint, and MouseMove drives
            // the point tooltip.
            zedControl1.Paint += new System.Windows.Forms.PaintEventHandler(ZedControl1_Paint);
            zedControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(ZedControl1_MouseMove);

            // Menu item 0 restores the zoom and item 1 saves a PNG; the handlers are attached by
            // index, so the two Add calls must keep this order. FindResource throws if either
            // string resource is missing.
            System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();
            cm.MenuItems.Add(this.FindResource("menuRestoreScale").ToString());
            cm.MenuItems.Add(this.FindResource("menuItemSave").ToString());
            cm.MenuItems[0].Click += new EventHandler(RestoreScale);
            cm.MenuItems[1].Click += new EventHandler(saveImg);
            zedControl1.ContextMenu = cm;
            #endregion
            lblFileName.Content = fileName;

            // Starts from all nine quantities and subtracts one for each quantity that has no
            // rows, hiding its checkbox and tab.
            int num = 9;
            if (ObsVPeakColect.Count == 0)
            {
                chkVPeak.Visibility = Visibility.Collapsed;
                tabVPEAK.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObsIPeakColect.Count == 0)
            {
                chkIPeak.Visibility = Visibility.Collapsed;
                tabIPEAK.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObsVColect.Count == 0)
            {
                chkV.Visibility = Visibility.Collapsed;
                tabV.Visibility = Visibility.Collapsed;
                num--;
            }
            else
            {
                chkV.IsChecked = true;
            }
            if (ObsIColect.Count == 0)
            {
                chkI.Visibility = Visibility.Collapsed;
                tabI.Visibility = Visibility.Collapsed;
                num--;
            }
            else
            {
                chkI.IsChecked = true;
            }
            if (ObsHzColect.Count == 0)
            {
                chkHz.Visibility = Visibility.Collapsed;
                tabHz.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObsPFColect.Count == 0)
            {
                chkPF.Visibility = Visibility.Collapsed;
                tabPF.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObsKWColect.Count == 0)
            {
                chkKW.Visibility = Visibility.Collapsed;
                tabKW.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObskVAColect.Count == 0)
            {
                chkkVA.Visibility = Visibility.Collapsed;
                tabkVA.Visibility = Visibility.Collapsed;
                num--;
            }
            if (ObsKWhColect.Count == 0)
            {
                chkKWh.Visibility = Visibility.Collapsed;
                tabKWh.Visibility = Visibility.Collapsed;
                num--;
            }

            // The combined tab is shown only when at least two quantities have rows; for example,
            // a file holding only V and Hz keeps num = 2 and so still shows it.
            if (num < 2)
            {
                tabALL.Visibility = Visibility.Collapsed;
            }
        }

        #region 還原圖表視角
        /// <summary>
        /// Undoes every zoom and pan step recorded for the pane and returns to the scale set by the
        /// last AxisChange.
        /// </summary>
        private void RestoreScale(object sender, EventArgs e)
        {
            zedControl1.ZoomOutAll(zedControl1.GraphPane);
        }
        #endregion

        #region 圖表方塊控制按鈕:選中和反選
        /// <summary>
        /// The axis is chosen by how many quantities are already checked, before this one is added:
        /// the first goes on YAxis, the second on Y2Axis (whose scale and tics are switched on
        /// here), the third on YAxisList[1]. LoadData then fills the matching curve slot.
        /// </summary>
        private void chkData_Checked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            Axis showedAxis = zedControl1.GraphPane.YAxis;
            // A fourth check is refused and the box is unchecked again.
            switch (CurrentCurveList.Count)
            {
                case 0: // 0個已選的項目。則啟用Y軸曲線
                    showedAxis = zedControl1.GraphPane.YAxis;
                    break;
                case 1: // 1個已選的項目。則啟用Y2軸曲線
                    showedAxis = zedControl1.GraphPane.Y2Axis;
                    showedAxis.Scale.IsVisible = true;
                    showedAxis.MajorTic.IsOutside = true;
                    break;
                case 2: // 2個已選的項目。則啟用Y3軸曲線
                    showedAxis = zedControl1.GraphPane.YAxisList[1];
                    break;
                case 3: // 3個已選項目為最大值。超出此值則彈出一個訊息框來做提示
                    MessageBox.Show(this.FindResource("msgShowCurves").ToString());
                    CheckBox chkBox = fe as CheckBox;
                    // The handler is detached while the box is reset, because otherwise
                    // chkData_UnChecked would run with three entries and hide the third curve,
                    // although this box was never added to the list.
                    chkBox.Unchecked -= chkData_UnChecked;
                    chkBox.IsChecked = false;
                    chkBox.Unchecked += chkData_UnChecked;
                    return;
            }
            showedAxis.IsVisible = true;            // 控制是否顯示曲線上的Y軸
            // The quantity comes from the checkbox's x:Name, so renaming a checkbox in the XAML
            // without changing this switch makes the check add nothing.
            switch (fe.Name)
            {
                case "chkVPeak":
                    CurrentCurveList.Add((int)NameIndex.VPeak);
                    break;
                case "chkV":
                    CurrentCurveList.Add((int)NameIndex.V);
                    break;
                case "chkIPeak":
                    CurrentCurveList.Add((int)NameIndex.IPeak);
                    break;
                case "chkI":
                    CurrentCurveList.Add((int)NameIndex.I);
                    break;
                case "chkKW":
                    CurrentCurveList.Add((int)NameIndex.KW);
                    break;
                case "chkkVA":
                    CurrentCurveList.Add((int)NameIndex.kVA);
                    break;
                case "chkKWh":
                    CurrentCurveList.Add((int)NameIndex.KWh);
                    break;
                case "chkPF":
                    CurrentCurveList.Add((int)NameIndex.PF);
                    break;
                case "chkHz":
                    CurrentCurveList.Add((int)NameIndex.Hz);
                    break;
            }
            LoadData();
        }

        private void chkData_UnChecked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            Axis showedAxis = zedControl1.GraphPane.YAxis;
            switch (CurrentCurveList.Count)
            {
                // An empty list means nothing is plotted, so there is nothing to hide or remove.
                case 0: // 要控制的曲線項目為0時反選，則不動作
                    return;
                case 1: // 選中項目數為1時反選，則只有Y軸曲線
                    showedAxis = zedControl1.GraphPane.YAxis;
                    zedControl1.GraphPane.CurveList[0].IsVisible = false;
                    break;
                case 2: // 選中項目數為2時反選，則有Y和Y2軸曲線
                    // With two entries, the Y2 scale and tics are turned off along with the second
                    // curve, undoing what chkData_Checked turned on.
                    showedAxis = zedControl1.GraphPane.Y2Axis;
                    zedControl1.GraphPane.CurveList[1].IsVisible = false;
                    showedAxis.Scale.IsVisible = false;
                    showedAxis.MajorTic.IsOutside = false;
                    break;
                case 3: // 選中項目數為3時反選，則有Y、Y2和Y3軸曲線
                    showedAxis = zedControl1.GraphPane.YAxisList[1];
                    zedControl1.GraphPane.CurveList[2].IsVisible = false;
                    showedAxis.IsVisible = false;
                    break;
            }

            // List.Remove drops only the first match and returns false when the value is absent,
            // so an unknown name changes nothing.
            switch (fe.Name)
            {
                case "chkVPeak":
                    CurrentCurveList.Remove((int)NameIndex.VPeak);
                    break;
                case "chkV":
                    CurrentCurveList.Remove((int)NameIndex.V);
                    break;
                case "chkIPeak":
                    CurrentCurveList.Remove((int)NameIndex.IPeak);
                    break;
                case "chkI":
                    CurrentCurveList.Remove((int)NameIndex.I);
                    break;
                case "chkKW":
                    CurrentCurveList.Remove((int)NameIndex.KW);
                    break;
                case "chkkVA":
                    CurrentCurveList.Remove((int)NameIndex.kVA);
                    break;
                case "chkKWh":
                    CurrentCurveList.Remove((int)NameIndex.KWh);
                    break;
                case "chkPF":
                    CurrentCurveList.Remove((int)NameIndex.PF);
                    break;
                case "chkHz":
                    CurrentCurveList.Remove((int)NameIndex.Hz);
                    break;
            }
            // Rebuilding is needed because the remaining quantities may have moved to lower slots.
            LoadData();
        }
        #endregion
        
        #region 加载数据
        /// <summary>
        /// Rebuilds the chart from CurrentCurveList: for each slot i it binds that quantity's point
        /// list to CurveList[i], sets the label in Tag, shows the curve, adds a MIN/MAX line to the
        /// summary, and widens the axis of slot i to fit. Curves in slots at or above Count are not
        /// touched here; chkData_UnChecked hides them before calling.
        /// </summary>
        private void LoadData()
        {
            // The summary starts with the file name and the start and end times, each formatted
            // yy/MM/dd HH:mm:ss from the XDate bounds.
            string text = "";
            text += String.Format("{0}{1}\r\n", this.FindResource("lblFileName"), lblFileName.Content);
            text += String.Format("{0}{1}\r\n", this.FindResource("lblStatrTime"), 
                new XDate(minDateTime).ToString("yy/MM/dd HH:mm:ss"));
            text += String.Format("{0}{1}\r\n", this.FindResource("lblEndTime"),
                new XDate(maxDateTime).ToString("yy/MM/dd HH:mm:ss"));
            // 初始化zedgraph控件的配置信息
            for (int i = 0; i < CurrentCurveList.Count; i++)
            {
                // Default range 0 to 1 and "OL" text are used when a quantity has no numeric
                // sample.
                double graphMax = 1;
                double graphMin = 0;
                String max = "OL";
                String min = "OL";
                // Slot i takes the quantity stored at position i, so the same quantity can land in
                // a different slot after another one is unchecked.
                switch (CurrentCurveList[i])
                {
                    case (int)NameIndex.VPeak:// CurveList[i]项的新数据源
                        // Points are assigned by reference, not copied: the curve draws from the
                        // dataList entry that the constructor filled.
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.VPeak];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameVPeak, unitVPeak);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值，以及图表上的范围
                        if (minVPeak != double.MaxValue) min = minVPeak.ToString("F2");
                        if (maxVPeak != double.MinValue) max = maxVPeak.ToString("F2");
                        if (minVPeak_Graph != double.MaxValue && maxVPeak_Graph != double.MaxValue)
                        {
                            graphMax = maxVPeak_Graph;
                            graphMin = minVPeak_Graph;
                        }
                        // Produces a line such as "V,MIN:220.00V,MAX:240.00V", using two decimals
                        // from F2 and the unit read from the data.
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n", 
                            nameVPeak, min, unitVPeak, max, unitVPeak);
                        break;
                    case (int)NameIndex.V:// CurveList[i]项的新数据源
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.V];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameV, unitV);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值，以及图表上的范围
                        if (minV != double.MaxValue) min = minV.ToString("F2");
                        if (maxV != double.MinValue) max = maxV.ToString("F2");
                        if (minV_Graph != double.MaxValue && maxV_Graph != double.MaxValue)
                        {
                            graphMax = maxV_Graph;
                            graphMin = minV_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n", 
                            nameV, min, unitV, max, unitV);
                        break;
                    case (int)NameIndex.IPeak:// CurveList[i]项的新数据源
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.IPeak];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameIPeak, unitIPeak);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值，以及图表上的范围
                        if (minIPeak != double.MaxValue) min = minIPeak.ToString("F2");
                        if (maxIPeak != double.MinValue) max = maxIPeak.ToString("F2");
                        if (minIPeak_Graph != double.MaxValue && maxIPeak_Graph != double.MaxValue)
                        {
                            graphMax = maxIPeak_Graph;
                            graphMin = minIPeak_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n", 
                            nameIPeak, min, unitIPeak, max, unitIPeak);
                        break;
                    case (int)NameIndex.I:// CurveList[i]项的新数据源
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.I];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameI, unitI);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minI != double.MaxValue) min = minI.ToString("F2");
                        if (maxI != double.MinValue) max = maxI.ToString("F2");
                        if (minI_Graph != double.MaxValue && maxI_Graph != double.MaxValue)
                        {
                            graphMax = maxI_Graph;
                            graphMin = minI_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            nameI, min, unitI, max, unitI);
                        break;
                    case (int)NameIndex.KW:
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.KW];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameKW, unitKW);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minKW != double.MaxValue) min = minKW.ToString("F2");
                        if (maxKW != double.MinValue) max = maxKW.ToString("F2");
                        if (minKW_Graph != double.MaxValue && maxKW_Graph != double.MaxValue)
                        {
                            graphMax = maxKW_Graph;
                            graphMin = minKW_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            nameKW, min, unitKW, max, unitKW);
                        break;
                    case (int)NameIndex.kVA:
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.kVA];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", namekVA, unitkVA);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minkVA != double.MaxValue) min = minkVA.ToString("F2");
                        if (maxkVA != double.MinValue) max = maxkVA.ToString("F2");
                        if (minkVA_Graph != double.MaxValue && maxkVA_Graph != double.MaxValue)
                        {
                            graphMax = maxkVA_Graph;
                            graphMin = minkVA_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            namekVA, min, unitkVA, max, unitkVA);
                        break;
                    case (int)NameIndex.KWh:
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.KWh];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameKWh, unitKWh);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minKWh != double.MaxValue) min = minKWh.ToString("F2");
                        if (maxKWh != double.MinValue) max = maxKWh.ToString("F2");
                        if (minKWh_Graph != double.MaxValue && maxKWh_Graph != double.MaxValue)
                        {
                            graphMax = maxKWh_Graph;
                            graphMin = minKWh_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            nameKWh, min, unitKWh, max, unitKWh);
                        break;
                    case (int)NameIndex.PF:
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.PF];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", namePF, unitPF);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minPF != double.MaxValue) min = minPF.ToString("F2");
                        if (maxPF != double.MinValue) max = maxPF.ToString("F2");
                        if (minPF_Graph != double.MaxValue && maxPF_Graph != double.MaxValue)
                        {
                            graphMax = maxPF_Graph;
                            graphMin = minPF_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            namePF, min, unitPF, max, unitPF);
                        break;
                    case (int)NameIndex.Hz:
                        zedControl1.GraphPane.CurveList[i].Points = dataList[(int)NameIndex.Hz];
                        // 此项的图例标签
                        zedControl1.GraphPane.CurveList[i].Tag =
                            String.Format("{0}({1})", nameHz, unitHz);
                        // 此项曲线可视
                        zedControl1.GraphPane.CurveList[i].IsVisible = true;
                        // 此项的最大最小值
                        if (minHz != double.MaxValue) min = minHz.ToString("F2");
                        if (maxHz != double.MinValue) max = maxHz.ToString("F2");
                        if (minHz_Graph != double.MaxValue && maxHz_Graph != double.MaxValue)
                        {
                            graphMax = maxHz_Graph;
                            graphMin = minHz_Graph;
                        }
                        text += String.Format("{0},MIN:{1}{2},MAX:{3}{4}\r\n",
                            nameHz, min, unitHz, max, unitHz);
                        break;
                }
                // The Y axis of slot i is only ever widened. A bound is kept if it already covers
                // the data, otherwise it is set one unit past it. For example, with YAxis at 0..1
                // and V data in 220..240, Min stays 0 and Max becomes 241; unchecking later does
                // not shrink it until RestoreScale or new values reset it.
                switch (i)
                {
                    case 0:
                        zedControl1.GraphPane.YAxis.Scale.Min =
                            (zedControl1.GraphPane.YAxis.Scale.Min <= graphMin) ?
                            zedControl1.GraphPane.YAxis.Scale.Min : graphMin - 1;
                        zedControl1.GraphPane.YAxis.Scale.Max =
                            (zedControl1.GraphPane.YAxis.Scale.Max >= graphMax) ?
                            zedControl1.GraphPane.YAxis.Scale.Max : graphMax + 1;
                        break;
                    case 1:
                        zedControl1.GraphPane.Y2Axis.Scale.Min =
                            (zedControl1.GraphPane.Y2Axis.Scale.Min <= graphMin) ?
                            zedControl1.GraphPane.Y2Axis.Scale.Min : graphMin - 1;
                        zedControl1.GraphPane.Y2Axis.Scale.Max =
                            (zedControl1.GraphPane.Y2Axis.Scale.Max >= graphMax) ?
                            zedControl1.GraphPane.Y2Axis.Scale.Max : graphMax + 1;
                        break;
                    case 2:
                        zedControl1.GraphPane.YAxisList[1].Scale.Min =
                            (zedControl1.GraphPane.YAxisList[1].Scale.Min <= graphMin) ?
                            zedControl1.GraphPane.YAxisList[1].Scale.Min : graphMin - 1;
                        zedControl1.GraphPane.YAxisList[1].Scale.Max =
                            (zedControl1.GraphPane.YAxisList[1].Scale.Max >= graphMax) ?
                            zedControl1.GraphPane.YAxisList[1].Scale.Max : graphMax + 1;
                        break;
                }
            }
            // The summary box is overwritten on each call, so it lists only the currently checked
            // quantities.
            txtDataInfo.Text = text;
            // 刷新图表，使得更改设置后的图表应用更改
            zedControl1.GraphPane.XAxis.Scale.Min = minDateTime;
            zedControl1.GraphPane.XAxis.Scale.Max = maxDateTime;
            zedControl1.AxisChange();
            zedControl1.Refresh();
        }
        #endregion

        #region 加载和刷新ZedGraph控件
        /// <summary>
        /// Re-creates the three axis-label text objects on each repaint, placing them from the
        /// measured axis widths. Slot 0 is red and sits near the left axis, slot 2 is green and
        /// sits beside it, and slot 1 is blue and sits near the right axis.
        /// </summary>
        private void ZedControl1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            GraphPane pane = zedControl1.GraphPane;
            float axis1Width = 0f;
            float axis2Width = 0f;
            float axis3Width = 0f;
            // The pane's scale factor grows and shrinks with the control size, and the label font
            // below is scaled by it to stay in proportion.
            float mFontSize = pane.CalcScaleFactor();
            // CalcSpace returns the space the axis needs in pixels; the returned value is what is
            // kept, not the out argument.
            axis1Width = zedControl1.GraphPane.YAxis.CalcSpace(e.Graphics, zedControl1.GraphPane, zedControl1.GraphPane.CalcScaleFactor(), out axis1Width);
            // The second and third widths stay 0 when the pane has a single left-hand Y axis.
            if (zedControl1.GraphPane.YAxisList.Count != 1)
            {
                axis2Width = zedControl1.GraphPane.YAxisList[1].CalcSpace(e.Graphics, zedControl1.GraphPane, zedControl1.GraphPane.CalcScaleFactor(), out axis2Width);
                axis3Width = zedControl1.GraphPane.Y2AxisList[0].CalcSpace(e.Graphics, zedControl1.GraphPane, zedControl1.GraphPane.CalcScaleFactor(), out axis3Width);
            }
            // Widths are turned into fractions of the pane width; for example, a 60 px axis on a
            // 600 px pane gives x1 = 0.1.
            double x1 = axis1Width / zedControl1.GraphPane.Rect.Width;
            double x2 = axis2Width / zedControl1.GraphPane.Rect.Width;
            double x3 = axis3Width / zedControl1.GraphPane.Rect.Width;
            float extraOffset = 0;

            // Half the measured width of each visible left-side label is added as a fraction of
            // the pane width, so the slot 0 label is pushed further right when both left-side
            // labels are shown.
            Font labelFont = new Font("Arial", 12 * mFontSize);
            if (zedControl1.GraphPane.CurveList[2].IsVisible)
                extraOffset += e.Graphics.MeasureString
                        (zedControl1.GraphPane.CurveList[2].Tag.ToString(), labelFont).Width / (zedControl1.GraphPane.Rect.Width * 2);
            if (zedControl1.GraphPane.CurveList[0].IsVisible)
                extraOffset += e.Graphics.MeasureString
                        (zedControl1.GraphPane.CurveList[0].Tag.ToString(), labelFont).Width / (zedControl1.GraphPane.Rect.Width * 2);
            // The GDI font wraps an unmanaged handle and is created on every paint, so it is
            // released right after measuring.
            labelFont.Dispose();

            // Clearing first keeps labels from piling up across repaints, but it also removes any
            // other GraphObj added to this pane.
            zedControl1.GraphPane.GraphObjList.Clear();

            // Each label is added only while its curve slot is visible, so a hidden slot also
            // loses its label.
            if (zedControl1.GraphPane.CurveList[0].IsVisible)
            {
                TextObj label1 = new TextObj(zedControl1.GraphPane.CurveList[0].Tag.ToString(),
                    (x1 + extraOffset), 0.02, CoordType.AxisXYScale, AlignH.Center, AlignV.Top);
                label1.FontSpec.Border.IsVisible = false;
                //zedChartY區域字體顏色，myPane.
                label1.FontSpec.FontColor = Common.fontRed;
                // 文字顯示在曲線之後
                label1.ZOrder = ZOrder.E_BehindCurves;
                // The label fill is set to a fixed light grey.
                label1.FontSpec.Fill.Color = System.Drawing.Color.FromArgb(248, 249, 251);
                zedControl1.GraphPane.GraphObjList.Add(label1);
            }
            if (zedControl1.GraphPane.CurveList[2].IsVisible)
            {
                TextObj label1 = new TextObj(zedControl1.GraphPane.CurveList[2].Tag.ToString(),
                    (x1 * 1.1), 0.02, CoordType.AxisXYScale, AlignH.Center, AlignV.Top);
                label1.FontSpec.Border.IsVisible = false;
                label1.FontSpec.FontColor = Common.fontGreen;
                label1.ZOrder = ZOrder.E_BehindCurves;
                label1.FontSpec.Fill.Color = System.Drawing.Color.FromArgb(248, 249, 251);
                zedControl1.GraphPane.GraphObjList.Add(label1);
            }
            // The slot 1 label is placed left of the right-hand axis at 1 - 1.5 * x3; for example,
            // x3 = 0.1 gives 0.85.
            if (zedControl1.GraphPane.CurveList[1].IsVisible)
            {
                // Add some descriptive text to the upper right of the graph
                TextObj label = new TextObj(zedControl1.GraphPane.CurveList[1].Tag.ToString(),
                    (1 - x3 - x3 / 2), 0.02, CoordType.AxisXYScale, AlignH.Center, AlignV.Top);
                label.FontSpec.Border.Width = 0;
                label.FontSpec.Border.IsVisible = false;
                label.FontSpec.FontColor = Common.fontBlue;
                label.FontSpec.Fill.Color = System.Drawing.Color.FromArgb(248, 249, 251);
                label.ZOrder = ZOrder.E_BehindCurves;
                zedControl1.GraphPane.GraphObjList.Add(label);
            }
        }
        #endregion
        
        /// <summary>
        /// Shows the nearest point of a visible curve under the mouse in the tooltip, in the form
        /// of MainWindow.zedControl1_PointValueEvent; elsewhere the tooltip closes. Point i of a
        /// curve is row i of its quantity's list.
        /// </summary>
        private void ZedControl1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the first Count slots are searched, and of those only the visible ones, so
            // stale hidden curves in higher slots are never picked.
            CurveList visibleCurves = new CurveList();
            for (int i = 0; i < CurrentCurveList.Count; i++)
            {
                if (zedControl1.GraphPane.CurveList[i].IsVisible)
                    visibleCurves.Add(zedControl1.GraphPane.CurveList[i]);
            }
            CurveItem curve;
            int iPt;
            // On success, curve is the nearest curve and iPt is the point's index within it.
            if (zedControl1.GraphPane.FindNearestPoint(new PointF(e.X, e.Y), visibleCurves, out curve, out iPt))
            {
                // The array order must match NameIndex, so that a NameIndex value can index
                // straight into it.
                ObservableCollection<ListData>[] rows = { ObsVPeakColect, ObsVColect, ObsIPeakColect, ObsIColect,
                    ObsKWColect, ObskVAColect, ObsKWhColect, ObsPFColect, ObsHzColect };
                // The curve's position in the full CurveList is its slot, CurrentCurveList maps
                // the slot to a quantity, and iPt is the row index, because "OL" rows were plotted
                // too.
                ListData row = rows[CurrentCurveList[zedControl1.GraphPane.CurveList.IndexOf(curve)]][iPt];
                // The tooltip shows a 1-based sample number with the row's time, value and unit,
                // with the labels taken from resources.
                tootip.Content = $"No.:{iPt + 1}\r\n{this.FindResource("strTime")}:{row.Time}\r\n" +
                    $"{this.FindResource("strValue")}:{row.Value}\r\n{this.FindResource("strUnit")}:{row.Unit}";
                tootip.IsOpen = true;
            }
            else
            {
                // Away from every point the tooltip is closed, so it is hidden while the mouse
                // moves over empty chart area.
                tootip.IsOpen = false;
            }
        }

        #region 截圖，保存圖片是png格式
        /// <summary>
        /// Renders the chart control into a bitmap, copies a region of the aspect ratio computed
        /// below into a 24-bit image, and writes it to the chosen path. Any exception, such as a
        /// failed write, is shown in a message box instead of being thrown.
        /// </summary>
        private void saveImg(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                // The filter offers only *.png, but the chosen name is passed to Save unchanged.
                sfd.Filter = "*.png|*.png";
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    int width1 = zedControl1.Width;
                    int height1 = zedControl1.Height;
                    double rt1 = (Convert.ToDouble(width1)) / (Convert.ToDouble(height1));

                    int width2 = zedControl1.Width;
                    int height2 = zedControl1.Height;
                    double rt2 = (Convert.ToDouble(width2)) / (Convert.ToDouble(height2));
                    int image_width = 0;
                    int image_height = 0;
                    int picture_frame = 0;
                    if (rt1 > rt2)
                    {
                        image_width = zedControl1.Width - picture_frame * 2;
                        image_height = height1 * image_width / width1 - picture_frame * 2;
                        Bitmap bm = new Bitmap(zedControl1.Width, zedControl1.Height);
                        zedControl1.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, zedControl1.Width, zedControl1.Height));
                        Bitmap image = new Bitmap(image_width, image_height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        System.Drawing.Graphics dest_gp = System.Drawing.Graphics.FromImage(image);
                        dest_gp.DrawImage(bm, new System.Drawing.Rectangle(0, 0, image_width, image_height), new System.Drawing.Rectangle(0, (zedControl1.Height - image_height) / 2, image_width, image_height), System.Drawing.GraphicsUnit.Pixel);
                        dest_gp.Dispose();
                        image.Save(sfd.FileName);
                        image.Dispose();
                        bm.Dispose();
                    }
                    else
                    {
                        // With picture_frame 0 the height is the full control height and the width
                        // works out to width1 * Height / height1 = Width. For example, 800x400
                        // gives an 800x400 crop taken from offset 0, which is the whole control.
                        image_height = zedControl1.Height - picture_frame * 2;
                        image_width = width1 * image_height / height1 - picture_frame * 2;
                        // The control is first drawn at full size, and the crop is then copied out
                        // of that bitmap.
                        Bitmap bm = new Bitmap(zedControl1.Width, zedControl1.Height);
                        zedControl1.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, zedControl1.Width, zedControl1.Height));
                        Bitmap image = new Bitmap(image_width, image_height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        System.Drawing.Graphics dest_gp = System.Drawing.Graphics.FromImage(image);
                        dest_gp.DrawImage(bm, new System.Drawing.Rectangle(0, 0, image_width, image_height), new System.Drawing.Rectangle((zedControl1.Width - image_width) / 2, 0, image_width, image_height), System.Drawing.GraphicsUnit.Pixel);
                        // The Graphics and both bitmaps are disposed once the file is written, to
                        // release their GDI handles.
                        dest_gp.Dispose();
                        image.Save(sfd.FileName);
                        image.Dispose();
                        bm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
