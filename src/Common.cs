using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Microsoft.Win32;
using ZedGraph;

namespace DT_195
{
    public static class Common
    {
        /// <summary>
        /// 0 whole seconds, 1 and 2 milliseconds: how the times of the last download are shown.
        /// </summary>
        public static int Mode = 0;
        /// <summary>
        /// The rows of the download in progress.
        /// </summary>
        public static ObservableCollection<ListData> ObsCollect = new ObservableCollection<ListData>();
        public static ObservableCollection<ListData> ObsCurveColect = new ObservableCollection<ListData>();

        /// <summary>
        /// Colours of chart slots 0, 1 and 2: the curve, its axis and its label.
        /// </summary>
        public static Color fontRed = Color.Red;
        public static Color fontBlue = Color.Blue;
        public static Color fontGreen = Color.Green;

        /// <summary>
        /// The float in the 4 bytes at startIndex. The meter sends them high byte first, so by
        /// default they are reversed before conversion.
        /// </summary>
        public static float GetFloat(byte[] data, int startIndex, bool reverse = true)
        {
            byte[] temp = new byte[4];
            Array.Copy(data, startIndex, temp, 0, 4);
            if (reverse)
                Array.Reverse(temp);
            return BitConverter.ToSingle(temp, 0);
        }

        /// <summary>
        /// The COM port names of the devices with this VID and PID, from
        /// HKLM\SYSTEM\CurrentControlSet\Enum\*\VID_xxxx&amp;PID_xxxx\*\Device Parameters.
        /// </summary>
        public static List<string> ComPortNames(string VID, string PID)
        {
            List<string> ports = new List<string>();
            string deviceId = string.Format("VID_{0}&PID_{1}", VID, PID);
            using (RegistryKey enumKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum"))
            {
                if (enumKey == null)
                    return ports;
                foreach (string bus in enumKey.GetSubKeyNames())
                {
                    using (RegistryKey busKey = enumKey.OpenSubKey(bus))
                    {
                        foreach (string device in busKey.GetSubKeyNames())
                        {
                            if (!device.StartsWith(deviceId, StringComparison.OrdinalIgnoreCase))
                                continue;
                            using (RegistryKey deviceKey = busKey.OpenSubKey(device))
                            {
                                foreach (string instance in deviceKey.GetSubKeyNames())
                                {
                                    using (RegistryKey parameters = deviceKey.OpenSubKey(instance + @"\Device Parameters"))
                                    {
                                        string portName = parameters == null ? null : parameters.GetValue("PortName") as string;
                                        if (!string.IsNullOrEmpty(portName))
                                            ports.Add(portName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ports;
        }

        /// <summary>
        /// Three hidden curves with empty point lists: slot 0 on the Y axis, slot 1 on Y2 and slot
        /// 2 on a second Y axis, over a date X axis. Page_DataSheet draws the labels itself, so
        /// there is no legend.
        /// </summary>
        public static void InitZedGraph(ZedGraphControl zedGraph)
        {
            GraphPane pane = zedGraph.GraphPane;
            pane.Title.IsVisible = false;
            pane.Legend.IsVisible = false;
            pane.XAxis.Title.IsVisible = false;
            pane.XAxis.Type = AxisType.Date;

            Axis[] axes = { pane.YAxis, pane.Y2Axis, pane.YAxisList[pane.AddYAxis("")] };
            Color[] colors = { fontRed, fontBlue, fontGreen };
            for (int i = 0; i < axes.Length; i++)
            {
                LineItem curve = pane.AddCurve("", new PointPairList(), colors[i], SymbolType.None);
                curve.IsVisible = false;
                curve.IsY2Axis = i == 1;
                curve.YAxisIndex = i == 2 ? 1 : 0;
                axes[i].Title.IsVisible = false;
                axes[i].Color = colors[i];
                axes[i].Scale.FontSpec.FontColor = colors[i];
                axes[i].MajorTic.Color = colors[i];
                axes[i].MinorTic.Color = colors[i];
            }
            pane.Y2Axis.Scale.IsVisible = false;
            pane.YAxisList[1].IsVisible = false;
            zedGraph.AxisChange();
        }
    }
}
