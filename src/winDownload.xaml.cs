/*
 * A modal dialog: OK sets DialogResult true, which closes it and makes ShowDialog return true;
 * Cancel closes it without one, so ShowDialog returns false.
 */
using System.Windows;

namespace DT_195
{
    public partial class WinDownload : Window
    {
        public WinDownload()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
