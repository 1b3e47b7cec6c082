/*
 * Collects timestamped activity messages into a static thread-safe collection that any thread can
 * add to.
 */
using System;
using System.Collections.Concurrent;

namespace bloated_image_finder_np
{
    public class LoggerEntry
    {
        /// <summary>
        /// Time of day only, formatted to milliseconds, e.g. "14:05:09.042".
        /// </summary>
        public string EventTime { get; set; }
        public string EventMessage { get; set; }
    }

    public static class Logger
    {
        /// <summary>
        /// Must be assigned before AddToActivityLog is first called, otherwise the Add throws
        /// NullReferenceException.
        /// </summary>
        public static BlockingCollection<LoggerEntry> ActivityLogList; //can be used on diff threads

        public static bool LoggerOn;

        /// <summary>
        /// AddToActivityLog does not consult LoggerOn. Add throws InvalidOperationException once
        /// CompleteAdding has been called on the collection.
        /// </summary>
        public static void AddToActivityLog(string MessageToAddToLog)
        {
            LoggerEntry logEntry = new LoggerEntry();
            logEntry.EventTime = DateTime.Now.TimeOfDay.ToString("hh\\:mm\\:ss\\.fff");
            logEntry.EventMessage = MessageToAddToLog;
            Logger.ActivityLogList.Add(logEntry);

        }
    }
}
