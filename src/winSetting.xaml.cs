/*
 * Dialog that shows a DevSetting for editing and returns the edited values in config when OK
 * succeeds. The constructor fills the number list with 1 to 60 and the unit list with second and
 * minute strings from resources, then selects controls from the passed setting; the caller reads
 * config after DialogResult becomes true.
 */
using System.Windows;
using System.Windows.Controls;

namespace DT_195
{
    public partial class WinSetting : Window
    {
        /// <summary>
        /// Stays a default DevSetting until OK is pressed; it is not filled from the setting passed
        /// to the constructor.
        /// </summary>
        public DevSetting config = new DevSetting();
        public WinSetting(DevSetting setting)
        {
            InitializeComponent();
            for (int i = 1; i <= 60; i++)
            {
                txtSampleTime.Items.Add(i);
            }


            txtSampleTimeUnit.Items.Add(this.FindResource("btnSecond") as string);
            txtSampleTimeUnit.Items.Add(this.FindResource("btnMinute") as string);
            if (setting.CirculateLogging)
            {
                btnLogOn.IsChecked = true;
            }
            else
            {
                btnLogOff.IsChecked = true;
            }
            // Values under 60 are shown in seconds, others in minutes, e.g. 300 shows 5 with
            // minutes selected; a count not in the 1 to 60 list leaves no number selected.
            if (setting.SampleTime < 60)
            {
                txtSampleTimeUnit.SelectedIndex = 0;
                txtSampleTime.SelectedItem = setting.SampleTime;
            }
            else
            {
                txtSampleTimeUnit.SelectedIndex = 1;
                txtSampleTime.SelectedItem = setting.SampleTime / 60;
            }

            if (setting.AutoPowerOff)
            {
                btnPowerOn.IsChecked = true;
            }
            else
            {
                btnPowerOff.IsChecked = true;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            config = new DevSetting();
            config.CirculateLogging = btnLogOn.IsChecked == true;
            // Without a selected number OK does nothing; minutes are stored as seconds, e.g. 5
            // minutes becomes 300.
            if (txtSampleTime.SelectedItem == null)
                return;
            int stime = int.Parse(txtSampleTime.SelectedItem.ToString());
            stime = txtSampleTimeUnit.SelectedIndex == 0 ? stime : stime * 60;
            config.SampleTime = stime;
            config.AutoPowerOff = btnPowerOn.IsChecked == true;
            // Setting DialogResult closes a dialog opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
