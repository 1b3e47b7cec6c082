using System.Collections.Generic;

namespace website_error_finder
{
    //maintains all the variables and data that needs to be shared across methods/features
    public static class DataHolder
    {
        public static int ErrorsFound = 0;
        public static int FilesLoaded = 0;

        /// <summary>
        /// Shared static state with no locking here, so callers on worker threads must coordinate
        /// their own access.
        /// </summary>
        public static List<KeyValuePair<string, System.IO.Stream>> DownloadCache = new List<KeyValuePair<string, System.IO.Stream>>();
    }
}
