/*
 * Switches the main window's controls between a running-crawl state and an idle state. Both
 * methods run their changes through Dispatcher.Invoke, so worker threads can call them and they
 * return once the changes are applied. Starting a run also resets the progress labels and turns
 * logging on.
 */
using System;
using System.Windows;

namespace website_error_finder
{
    //disables/enables GUI for different parts of features
    public static class GUIManager
    {
        public static object LockGUI = new Object();

        //when checks are running
        public static void DisableUnusedGUIForRun()
        {
            Application.Current.Dispatcher.Invoke(() => {
                MainWindow mainWin = Application.Current.MainWindow as MainWindow;
                mainWin.MainMenu.IsEnabled = false;
                mainWin.StartButton.IsEnabled = false;
                mainWin.StopCheckButton.IsEnabled = true;
                mainWin.WebsiteURLTextBox.IsEnabled = false;

                mainWin.PagesCrawled.Content = "Pages crawled: 0";
                mainWin.RunDuration.Content = "Run Duration: 0";

                // LoggerOn is set before logging because AddToActivityLog returns early while it
                // is false, which would drop the start message.
                Logger.LoggerOn = true;
                Logger.AddToActivityLog("Starting checks...");
            });
        }

        //ready for start or if they are stopped
        public static void EnableGUIForRun()
        {
            Application.Current.Dispatcher.Invoke(() => {
                MainWindow mainWin = Application.Current.MainWindow as MainWindow;
                mainWin.MainMenu.IsEnabled = true;
                mainWin.StartButton.IsEnabled = true;
                mainWin.StopCheckButton.IsEnabled = false;
                mainWin.WebsiteURLTextBox.IsEnabled = true;
            });
        }
    }
}
