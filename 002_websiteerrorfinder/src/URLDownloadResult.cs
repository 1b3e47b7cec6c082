/*
 * Declares a class of public fields with no behaviour that carries the outcome of one URL
 * download, including any redirect.
 */
namespace website_error_finder
{
    public class URLDownloadResult
    {
        public bool error;
        public string html;
        public System.IO.Stream htmlStream;
        public string httpCode;
        public string errorType;
        public string details;
        public double downloadTime;
        public string directedTo;
        public string URLBeforeRedirect;
    }
}
