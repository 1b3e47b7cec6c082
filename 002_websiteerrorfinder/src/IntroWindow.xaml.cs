using System.Windows;
using System.Windows.Controls;

namespace website_error_finder
{
    /// <summary>
    /// Interaction logic for IntroWindow.xaml
    /// </summary>
    public partial class IntroWindow : Window
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the main window again when the intro closes, whether Continue or the window's
        /// close button was used.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            //go back to the main window
            Application.Current.MainWindow.Show();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
