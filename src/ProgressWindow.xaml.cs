using System.ComponentModel;
using System.Windows;

namespace DT_195
{
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MainWindow shows this one instance at every download, so its close button only hides
        /// it, which also ends ShowDialog.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (IsVisible)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
