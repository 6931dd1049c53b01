/*
 * Wraps a TextBox and a TextBlock defined in the XAML so callers can set the input text and the
 * overlaid watermark text through plain properties that read and write those inner controls
 * directly.
 */
using System.Windows.Controls;

namespace Peltano.Cloud.Outlook.AddIn.Controls
{
    /// <summary>
    /// Interaction logic for WatermarkTextBox.xaml
    /// </summary>
    public partial class WatermarkTextBox : UserControl
    {
        public WatermarkTextBox()
        {
            InitializeComponent();
        }

        public TextBox TextBox
        {
            get { return TextBoxControl; }
            private set { }
        }

        public string Text
        {
            get { return TextBoxControl.Text; }
            set { TextBoxControl.Text = value; }
        }

        public string WatermarkText
        {
            get { return WatermarkTextBlock.Text; }
            set { WatermarkTextBlock.Text = value; }
        }
    }
}
