/*
 * Plain carriers for a link found on a page and for a page queued for checking.
 */
namespace bloated_image_finder_np
{
    public class LinkObject
    {
        /// <summary>
        /// The page the link was found on, its resolved target and its anchor markup, as set by
        /// findInternalUrls.
        /// </summary>
        public string sourceURL;
        public string destinationURL;
        public string anchorText;
    }

   /// <summary>
   /// PerformCheckOnURL copies both fields into its result.
   /// </summary>
   public class URLsToCheckObject
    {
        public string URLAddress;
        public string Host;
    }
}
