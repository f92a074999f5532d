/*
 * Dialog for entering a date and time: it starts with the current time split across six number
 * controls and, on OK, rebuilds Time from them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DT_195
{
    public partial class WinTime : Window
    {
        public DateTime Time = DateTime.Now;
        public WinTime()
        {
            InitializeComponent();
            lblYear.Num = Time.Year;
            lblMonth.Num = Time.Month;
            lblDay.Num = Time.Day;
            lblHour.Num = Time.Hour;
            lblMinute.Num = Time.Minute;
            lblSecond.Num = Time.Second;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            int year = (int)lblYear.Num;
            int month = (int)lblMonth.Num;
            int day = (int)lblDay.Num;
            int hour = (int)lblHour.Num;
            int minute = (int)lblMinute.Num;
            int second = (int)lblSecond.Num;

            try
            {
                // The DateTime constructor throws on impossible combinations such as February 30;
                // the catch shows an error and keeps the dialog open with Time unchanged.
                Time = new DateTime(year, month, day, hour, minute, second);
                this.DialogResult = true;
            }
            catch
            {
                MessageBox.Show("Date error","Error",MessageBoxButton.OK,MessageBoxImage.Stop);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
