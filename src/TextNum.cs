using System.Windows.Controls;

namespace DT_195
{
    /// <summary>
    /// A text box for a number.
    /// </summary>
    public class TextNum : TextBox
    {
        public TextNum()
        {
            MinWidth = 40;
        }

        /// <summary>
        /// The number in the text, 0 when it isn't one.
        /// </summary>
        public double Num
        {
            get
            {
                double num;
                return double.TryParse(Text, out num) ? num : 0;
            }
            set
            {
                Text = value.ToString();
            }
        }
    }
}
