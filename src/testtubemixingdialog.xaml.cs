using System.Windows;
using System.Windows.Controls;

namespace TankerTrain
{
    /// <summary>
    /// Interaction logic for TestTubeMixingDialog.xaml
    /// </summary>
    public partial class TestTubeMixingDialog : Window
    {
        public TestTubeMixingDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Propierty that returns true if the checkBox1 is checked
        /// </summary>
        public bool Number1Checked
        {
            get
            {
                // IsChecked is a nullable bool, so comparing with true turns both unchecked and
                // the indeterminate null state into false.
                return this.checkBox1.IsChecked == true;
            }
        }

        /// <summary>
        /// Propierty that returns true if the checkBox2 is checked
        /// </summary>
        public bool Number2Checked
        {
            get
            {
                return this.checkBox2.IsChecked == true;
            }
        }

        /// <summary>
        /// Propierty that returns true if the checkBox3 is checked
        /// </summary>
        public bool Number3Checked
        {
            get
            {
                return this.checkBox3.IsChecked == true;
            }
        }

        /// <summary>
        /// Event handler for buttonOK_Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads the Number1Checked to Number3Checked properties after the dialog
            // closes, which works because the check boxes keep their state.
            this.Close();
        }
    }
}
