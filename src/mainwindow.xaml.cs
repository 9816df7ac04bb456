using System.Windows;

namespace TankerTrain
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            // The control calls back through owner to grey out or restore the Save Game item.
            this.mainUserControl.owner = this;
        }

        /// <summary>
        /// Enables or disables the Save Game menu item
        /// </summary>
        /// <param name="enable"></param>
        public void EnableSaveGameMenuItem(bool enable)
        {
            this.saveGameMenuItem.IsEnabled = enable;
        }

        /// <summary>
        /// Event handler for the Load Game menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl.LoadGame();
        }

        /// <summary>
        /// Event handler for the Save Game menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.mainUserControl.SaveGame();
        }
    }
}
