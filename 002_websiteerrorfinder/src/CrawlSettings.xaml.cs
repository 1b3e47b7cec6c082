/*
 * Provides a modal dialog for editing the delay between requests and the number of concurrent
 * crawl tasks kept in application settings. The constructor fills both text boxes from the
 * settings, centres on the main window and waits in ShowDialog. Saving parses each value in turn,
 * and a failed parse shows an error window and leaves this dialog open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using HtmlAgilityPack;
using System.Collections.Concurrent;
using website_error_finder.Properties;

namespace website_error_finder
{
    /// <summary>
    /// Interaction logic for CrawlSettings.xaml
    /// </summary>
    public partial class CrawlSettings : MetroWindow
    {
        public MainWindow _mainWindow;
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

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> errorMessages = new List<string>();

            try
            {
                // Each value is persisted as soon as it parses, so a valid delay with an invalid
                // task count keeps the new delay saved while the second error is reported.
                Settings.Default.RequestDelayCount = int.Parse(this.RequestDelayTextbox.Text);
                Settings.Default.Save();
            }
            catch (Exception)
            {
                // int.Parse throws on empty text, non-digits such as "abc", or values beyond int
                // range such as "99999999999", which all land here.
                errorMessages.Add("Please enter a valid number for the delay between requests");
                new ShowErrors(this, errorMessages);
                return;
            }

            try
            {
                Settings.Default.ConcurrentRequestTaskCount = int.Parse(this.ConcurrentRequestTasksTextbox.Text);
                Settings.Default.Save();
            }
            catch (Exception)
            {
                errorMessages.Add("Please enter a valid number for number of concurrent crawl tasks ro run");
                new ShowErrors(this, errorMessages);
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
