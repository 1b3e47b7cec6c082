/*
 * Provides a modal dialog for editing the saved common error messages. The constructor loads the
 * setting into the text box, centres on the main window and waits in ShowDialog. Save writes the
 * text back and persists it, and Cancel closes without changing the setting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using HtmlAgilityPack;
using System.Collections.Concurrent;
using website_error_finder.Properties;

namespace website_error_finder
{
    /// <summary>
    /// Interaction logic for CommonErrorStrings.xaml
    /// </summary>
    public partial class CommonErrorStrings : MetroWindow
    {
        public MainWindow _mainWindow;
        public CommonErrorStrings(MainWindow mainWindow)
        {
            InitializeComponent();

            _mainWindow = mainWindow;
            this.CommonErrorMessagesTextBox.Text = Properties.Settings.Default.CommonErrorMessages;
            this.Owner = Window.GetWindow(mainWindow);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog runs inside the constructor, so creating this window blocks the caller
            // until the dialog closes.
            this.ShowDialog();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            //save the result
            Settings.Default.CommonErrorMessages = this.CommonErrorMessagesTextBox.Text;
            Settings.Default.Save();
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }


}
