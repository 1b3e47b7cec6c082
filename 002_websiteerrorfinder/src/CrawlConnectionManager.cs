using System;
using website_error_finder.Properties;

namespace website_error_finder
{
    /// <summary>
    /// Spaces out crawl requests so that consecutive ones start at least RequestDelayCount seconds
    /// apart.
    /// </summary>
    public static class CrawlConnectionManager
    {
        public static DateTime LastConnectionTimeForCrawl;

        /// <summary>
        /// Blocks the calling thread, so never call it on the UI thread; it always returns true.
        /// </summary>
        public static bool CanWeSentRequestYet()
        {
            //sleep if the time is not right
            do
            {
                // Always sleeps at least one 200 ms step, even when the delay is zero or has
                // already passed.
                System.Threading.Thread.Sleep(200);
            } while (CrawlConnectionManager.LastConnectionTimeForCrawl.AddSeconds(Settings.Default.RequestDelayCount) > DateTime.UtcNow);

            //tell the class what the last connection time was
            LastConnectionTimeForCrawl = DateTime.UtcNow;

            return true;
        }
    }
}
