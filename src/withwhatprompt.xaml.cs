using System.Windows;

namespace TankerTrain
{
    /// <summary>
    /// Interaction logic for WithWhatPrompt.xaml
    /// </summary>
    public partial class WithWhatPrompt : Window
    {
        public WithWhatPrompt()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Property that returns the text typed in textBox1, an empty string when nothing was typed
        /// </summary>
        public string Response
        {
            get
            {
                return this.textBox1.Text;
            }
        }

        /// <summary>
        /// Event handler for buttonOK_Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads Response after the dialog closes; the text box keeps its text.
            this.Close();
        }
    }
}
