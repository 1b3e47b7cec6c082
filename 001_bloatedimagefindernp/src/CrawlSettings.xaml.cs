/*
 * Partial settings window that keeps a reference back to the main window.
 */
using MahApps.Metro;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using bloated_image_finder_np.Properties;
using System.Windows.Controls;

namespace bloated_image_finder_np
{
    public partial class CrawlSettings : MetroWindow
    {
        /// <summary>
        /// Assigned from outside so the settings window can reach the main window's members.
        /// </summary>
        public MainWindow _mainWindow;

        /// <summary>
        /// The dialog is modal and opens from the constructor, so the constructor returns only
        /// after the window has closed.
        /// </summary>
        public CrawlSettings(MainWindow mainWindow)
        {
            InitializeComponent();

            _mainWindow = mainWindow;
            this.RequestDelayTextbox.Text = Settings.Default.RequestDelayCount.ToString();
            this.ConcurrentRequestTasksTextbox.Text = Settings.Default.ConcurrentRequestTaskCount.ToString();
            this.Owner = Window.GetWindow(mainWindow);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowDialog();
        }

        /// <summary>
        /// A value that is not a number is shown through ShowErrors and the dialog stays open.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Settings.Default.RequestDelayCount = int.Parse(this.RequestDelayTextbox.Text);
                Settings.Default.Save();
            }
            catch (Exception)
            {
                new ShowErrors(this, new List<string>() { "Please enter a valid number for the delay between requests" });
                return;
            }

            try
            {
                Settings.Default.ConcurrentRequestTaskCount = int.Parse(this.ConcurrentRequestTasksTextbox.Text);
                Settings.Default.Save();
            }
            catch (Exception)
            {
                new ShowErrors(this, new List<string>() { "Please enter a valid number for number of concurrent crawl tasks ro run" });
                return;
            }

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
