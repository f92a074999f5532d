// Stand-in for the MTabControl control library (namespace MControls), which no package
// registry serves. It holds only what DT_195 uses: a tab control and a tab item that carries
// a value (MainWindow sets it to the sheet's name).
namespace MControls
{
    public class TabControl : System.Windows.Controls.TabControl
    {
    }

    public class TabItem : System.Windows.Controls.TabItem
    {
        public object Value { get; set; }
    }
}
