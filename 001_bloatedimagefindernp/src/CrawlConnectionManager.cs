/*
 * Paces crawl requests against one shared timestamp and the RequestDelayCount setting.
 */
using System;

namespace bloated_image_finder_np
{
    public static class CrawlConnectionManager
    {
        /// <summary>
        /// Holds DateTime.MinValue until assigned, so the first call sees a gap of many days and
        /// returns true.
        /// </summary>
        public static DateTime LastConnectionTimeForCrawl;

        public static bool CanWeSentRequestYet()
        {
            var timeDiff = DateTime.Now - LastConnectionTimeForCrawl;

            // The components are tested one by one rather than the total: with RequestDelayCount
            // 2, 2.5 s elapsed gives Seconds 2 and returns false, 3.1 s returns true, and 1 min 0
            // s returns true through Minutes.
            if (timeDiff.Days > 0 || timeDiff.Hours > 0 || timeDiff.Minutes > 0 || timeDiff.Seconds > bloated_image_finder_np.Properties.Settings.Default.RequestDelayCount)
            {                
                return true;
            }
            return false;
        }
    }
}
