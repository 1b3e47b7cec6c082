using System;
using System.Collections.Concurrent;
using System.Windows;

namespace website_error_finder
{
    public static class Logger
    {
        //holds the log in memory
        public static BlockingCollection<LoggerEntry> ActivityLogList = new BlockingCollection<LoggerEntry>();
        public static bool LoggerOn = true;


        /// <summary>
        /// Updates the label on the UI thread and waits for it, then records the entry even after
        /// cancellation.
        /// </summary>
        public static void AddToActivityLog(string MessageToAddToLog)
        {
            if (LoggerOn == false)
                return;

            //UI related things
            Application.Current.Dispatcher.Invoke(() => {
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

                //dont continue showing up GUI stuff - save it to do at the end for stopping the crawl
                if (mainWindow.ct.IsCancellationRequested)
                    return;

                //make the latest entry the current entry
                mainWindow.CurrentActionLabel.Content = "Current activity: " + MessageToAddToLog;
            });

            // BlockingCollection makes adding from several crawl threads safe; the time is stored
            // as UTC.
            ActivityLogList.Add(new LoggerEntry() { EventTime = DateTime.UtcNow.ToLongTimeString(), EventMessage = MessageToAddToLog });
        }
    }

    public class LoggerEntry
    {
        public string EventTime { get; set; }
        public string EventMessage { get; set; }
    }
}
