/*
 * Carries the outcome of downloadFullURL: the error flag, HTML body, status code text and message.
 */
using System.IO;

namespace bloated_image_finder_np
{
    public class URLDownloadResult
    {
        public bool error; //bool error ocurred
        public string html;
        public Stream htmlStream;
        /// <summary>
        /// Filled only from a WebException response and held as text, e.g. "404".
        /// </summary>
        public string httpCode;
        public string errorType;
        public string details;
        public double  downloadTime;
        public string directedTo;
        public string URLBeforeRedirect;
    }
}
