/*
 * Checks one page: waits for its turn under the crawl delay, downloads it through downloadFullURL,
 * hands the HTML to PageErrorChecker and returns the problems found with the same-site links to
 * crawl next. downloadFullURL turns every exception into fields of a URLDownloadResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using HtmlAgilityPack;
using website_error_finder.Properties;

namespace website_error_finder
{
    public class Checker
    {
        public URLCheckResultObject PerformCheckOnURL(URLsToCheckObject URL, MainWindow mainWindow)
        {
            URLCheckResultObject URLCheckResultObject = new URLCheckResultObject();
            URLCheckResultObject.Host = URL.Host;
            URLCheckResultObject.URLAddress = URL.URLAddress;

            CrawlConnectionManager.CanWeSentRequestYet();
            URLDownloadResult urlDownloadResult = downloadFullURL(URL.URLAddress);
            if (urlDownloadResult.error || urlDownloadResult.html == null)
            {
                URLCheckResultObject.didErrorOccur = true;
                if (Settings.Default.CheckForBrokenPages)
                {
                    URLCheckResultObject.Errors.Add(new PageProblem { ErrorId = Interlocked.Increment(ref DataHolder.ErrorsFound), Issue = "Page download error", URLAddress = URL.URLAddress, URLForResource = URL.URLAddress });
                }
                return URLCheckResultObject;
            }

            URLCheckResultObject.Errors = new PageErrorChecker().PerformErrorCheckOnHTML(urlDownloadResult.html, URL.URLAddress);
            // Only absolute links on the crawled host are handed on, so the crawl stays on the site.
            URLCheckResultObject.NewListOFURLSToCheck = findInternalUrls(URL.URLAddress, urlDownloadResult.html)
                .Where(link => isItAHtmlFile(link.destinationURL) && new Uri(link.destinationURL).Host == URL.Host).ToList();

            return URLCheckResultObject;
        }

        public List<LinkObject> findInternalUrls(string currentURL, string html)
        {
            List<LinkObject> listOfUrlLinks = new List<LinkObject>();
            Uri urlToCheck = null;

            try
            {
                urlToCheck = new Uri(currentURL);
            }
            catch (Exception)
            {
                return listOfUrlLinks;
            }

            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);

            HtmlNodeCollection anchorNodes = htmlDocument.DocumentNode.SelectNodes("//a[@href]");
            if (anchorNodes != null)
            {
                foreach (HtmlNode htmlNode in anchorNodes)
                {
                    LinkObject linkObject = new LinkObject();
                    linkObject.sourceURL = currentURL;
                    linkObject.anchorText = htmlNode.InnerHtml;
                    linkObject.destinationURL = makeSureLinkIsCrawlable(currentURL, htmlNode.Attributes["href"].Value, urlToCheck.Host, urlToCheck.Scheme);
                    listOfUrlLinks.Add(linkObject);
                }
            }

            return listOfUrlLinks;
        }

        public string makeSureLinkIsCrawlable(string currentURL, string link, string domain, string scheme)
        {
            if (link.StartsWith(@"/"))
            {
                // A link starting with two slashes names its own host and takes only the scheme.
                return link.StartsWith(@"//") ? scheme + ":" + link : scheme + "://" + domain + link;
            }
            else if (link.StartsWith(@"#"))
            {
                return link;
            }
            else if (link.Contains("https") || link.Contains("http"))
            {
                return link;
            }
            else
            {
                // When the last slash is the scheme's, as in "http://site.com", the link goes after
                // the whole address.
                int lastindex = currentURL.LastIndexOf("/");
                if (lastindex == currentURL.IndexOf("://") + 2)
                    lastindex = currentURL.Length;
                return currentURL.Substring(0, lastindex) + "/" + link;
            }
        }

        public bool isItAHtmlFile(string url)
        {
            Uri uriOfUrlToCheck;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uriOfUrlToCheck))
                return false;
            if (url.Contains("@"))
                return false;
            return true;
        }

        /// <summary>
        /// With readAsStream the body is kept in htmlStream as a seekable stream, so cached
        /// resources can be read again; otherwise it is kept as text in html.
        /// </summary>
        public URLDownloadResult downloadFullURL(string websiteURL, bool readAsStream = false)
        {
            URLDownloadResult result = new URLDownloadResult();
            result.error = false;
            result.details = string.Empty;

            try
            {
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (WebClient client = new WebClient())
                {
                    System.Net.WebRequest.DefaultWebProxy = null;
                    client.Credentials = new CredentialCache();

                    if (readAsStream)
                        result.htmlStream = new MemoryStream(client.DownloadData(websiteURL));
                    else
                        result.html = client.DownloadString(websiteURL);
                }
            }
            catch (WebException ex)
            {
                result.error = true;
                result.details = ex.Message;
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                    result.httpCode = ((int)response.StatusCode).ToString();
            }
            catch (Exception ex)
            {
                result.error = true;
                result.details = ex.Message;
            }

            return result;
        }
    }
}
