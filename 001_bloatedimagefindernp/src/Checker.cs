/*
 * Checks one page for heavy images and extracts its links. PerformCheckOnURL fetches the page
 * through downloadFullURL, hands the HTML and page address to PageImagesChecker, then stamps each
 * returned ImageProblem with the page address and adds one to the shared
 * DataHolder.ImageProblemsFound count per problem. downloadFullURL turns every exception into
 * fields of a URLDownloadResult, so callers test error and html instead of catching anything.
 * findInternalUrls parses HTML for anchors and normalises each href through
 * makeSureLinkIsCrawlable, and isItAHtmlFile screens candidate addresses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using HtmlAgilityPack;
using System.Web;
using System.Windows;
using System.Net.Security;
using System.Threading;
using ImageMagick;
using MahApps.Metro.Controls.Dialogs;

namespace bloated_image_finder_np
{
    public class Checker
    {
        /// <summary>
        /// Builds the result before downloading so that even a failed page returns an object with
        /// Host, URLAddress and an empty, non-null ImageProblems list.
        /// </summary>
        public URLCheckResultObject PerformCheckOnURL(URLsToCheckObject URL, MainWindow mainWindow)
        {
            URLCheckResultObject URLCheckResultObject = new URLCheckResultObject();
            URLCheckResultObject.ImageProblems = new List<ImageProblem>();
            URLCheckResultObject.Host = URL.Host;
            URLCheckResultObject.URLAddress = URL.URLAddress;

            PageImagesChecker pageImageChecker = new PageImagesChecker();
            // downloadFullURL does not throw; a failure shows up as error set to true, or as html
            // left null.
            URLDownloadResult urlDownloadResult = downloadFullURL(URL.URLAddress);
            if (urlDownloadResult.error || urlDownloadResult.html == null)
            {
                // The page is flagged and returned without any image work, so ImageProblems stays
                // empty for it.
                URLCheckResultObject.didErrorOccur = true;
                return URLCheckResultObject;
            }
            // The page address is passed along as the base that root-relative image sources are
            // resolved against.
            List <ImageProblem> possibleImageProblems = pageImageChecker.PerformImageCheckOnHTML(urlDownloadResult.html, URLCheckResultObject.URLAddress);

            foreach (ImageProblem possibleImageProblem in possibleImageProblems)
            {
                possibleImageProblem.URLAddress = URL.URLAddress;
                URLCheckResultObject.ImageProblems.Add(possibleImageProblem);
                // The counter is static and accumulates over every page checked, e.g. three
                // problems on this page raise it by three.
                Interlocked.Increment(ref DataHolder.ImageProblemsFound);
            }            

            // Only absolute links on the crawled host are handed on, so the crawl stays on the site.
            URLCheckResultObject.NewListOFURLSToCheck = findInternalUrls(URL.URLAddress, urlDownloadResult.html)
                .Where(link => isItAHtmlFile(link.destinationURL) && new Uri(link.destinationURL).Host == URL.Host).ToList();

            return URLCheckResultObject;
        }

        /// <summary>
        /// Returns one LinkObject for every &lt;a&gt; that has an href, whether it points to this
        /// host, another host or a fragment; no filtering by host happens here. If currentURL
        /// cannot be parsed as a URI, the list comes back empty.
        /// </summary>
        public List<LinkObject> findInternalUrls(string currentURL, string html)
        {
            List<LinkObject> listOfUrlLinks = new List<LinkObject>();
            Uri urlToCheck = null;

            try
            {
                // The Uri constructor throws on a relative or malformed address, which is why this
                // is wrapped and turned into an empty result.
                urlToCheck = new Uri(currentURL);
            }
            catch (Exception)
            {
                return listOfUrlLinks;
            }

            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);

            //now, first we add ALL <a href> 
            HtmlNodeCollection anchorNodes = htmlDocument.DocumentNode.SelectNodes("//a[@href]");

            // SelectNodes returns null rather than an empty collection when nothing matches, so
            // this check guards the loop.
            if (anchorNodes != null)
            {
                foreach (HtmlNode htmlNode in anchorNodes)
                {
                    HtmlAttribute href = htmlNode.Attributes["href"];

                    if (href != null)
                    {
                        string linkUrl = href.Value;
                        LinkObject linkObject = new LinkObject();
                        linkObject.sourceURL = currentURL;
                        // InnerHtml keeps any nested markup, so an anchor wrapping a span yields
                        // text such as "<span>Home</span>".
                        linkObject.anchorText = htmlNode.InnerHtml;
                        // The host and scheme come from the parsed page URL and are used to
                        // rebuild root-relative links.
                        linkObject.destinationURL = makeSureLinkIsCrawlable(currentURL, linkUrl, urlToCheck.Host, urlToCheck.Scheme);
                        listOfUrlLinks.Add(linkObject);
                    }
                }
            }

            return listOfUrlLinks;
        }

        public string makeSureLinkIsCrawlable(string currentURL, string link, string domain, string scheme)
        {
            if (link.StartsWith(@"/"))
            {
                // A link starting with two slashes names its own host and takes only the scheme.
                link = link.StartsWith(@"//") ? scheme + ":" + link : scheme + "://" + domain + link;
                return link;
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
                // currentURL must contain a slash; without one lastindex is -1 and Substring
                // throws ArgumentOutOfRangeException. When the last slash is the scheme's, as in
                // "http://site.com", the link goes after the whole address.
                int lastindex = currentURL.LastIndexOf("/");
                if (lastindex == currentURL.IndexOf("://") + 2)
                    lastindex = currentURL.Length;
                string newLink = currentURL.Substring(0, lastindex) + "/" + link;
                return newLink;
            }
        }

        /// <summary>
        /// Accepts a string only when it parses as an absolute URI and contains no "@"; e.g.
        /// "/about" is rejected as not absolute, and a mailto link is rejected by the "@" test. No
        /// extension or content type is examined.
        /// </summary>
        public bool isItAHtmlFile(string url)
        {
            Uri uriOfUrlToCheck;
            bool isItAUrl = Uri.TryCreate(url, UriKind.Absolute, out uriOfUrlToCheck);
            if (!isItAUrl)
                return false;
            if (url.Contains("@"))
                return false;
            return true;
        }


        public class InternalURL
        {
            public string url;
            public string urlResult;
            public bool hasBeenCrawled;
        }

        /// <summary>
        /// Every exception path returns a URLDownloadResult; on success error is false, details is
        /// empty and html holds the body.
        /// </summary>
        public URLDownloadResult downloadFullURL(string websiteURL, bool readAsStream = false)
        {
            URLDownloadResult result = new URLDownloadResult();
            result.error = false;
            result.details = string.Empty;

            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this restricts every
                // later connection in the process to TLS 1.2, not only this download.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (WebClient client = new WebClient())
                {
                    // Setting the static default proxy to null makes this and every later
                    // WebClient request in the process go direct rather than through the system
                    // proxy.
                    System.Net.WebRequest.DefaultWebProxy = null;
                    // An empty cache means no credentials are offered if a server asks for
                    // authentication.
                    client.Credentials = new CredentialCache();

                    client.DownloadStringCompleted += (s, e) =>
                    {
                        if (e.Error != null && e.Error is WebException)
                        {
                            WebException webErr = (WebException)e.Error;
                            if (webErr != null && webErr.Response != null)
                            {
                                HttpWebResponse response = (HttpWebResponse)webErr.Response;

                                if (response != null)
                                {
                                    int httpErrorCode = (int)response.StatusCode;
                                    result.httpCode = httpErrorCode.ToString();
                                }
                            }
                            else
                            {
                                result.details = "";
                            }
                        }
                    };

                    // DownloadString is synchronous and blocks the calling thread until the body
                    // arrives or an exception is thrown; the handler above is raised only for
                    // asynchronous downloads, so the WebException branch below reads the status.
                    result.html = client.DownloadString(websiteURL);
                }

            }
            catch (AggregateException eg)
                {
                    // Only the message of the last inner exception survives the loop; error stays
                    // false on this path, so callers detect it through html being null.
                    foreach (Exception ex in eg.InnerExceptions)
                    {
                        result.details = ex.Message;
                    }
                }
            catch (ArgumentNullException e)
            {
                // Raised when websiteURL is null.
                result.error = true;
                result.details = e.Message;
                return result;
            }
            catch (WebException ex)
            {
                // WebClient raises WebException for DNS or connection failures, timeouts and
                // non-success HTTP status codes alike; a status code is kept when there is one.
                result.error = true;
                result.details = ex.Message;
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                    result.httpCode = ((int)response.StatusCode).ToString();
                return result;
            }
            catch (OperationCanceledException)
            {
                // Cancellation and timeouts get a fixed message instead of the exception text.
                result.error = true;
                result.details = "Timed Out or Cancelled";
                return result;
            }
            catch (Exception ex)
            {
                result.error = true;
                result.details = ex.Message;
                return result;
            }

            // Reached on success and after the AggregateException branch.
            return result;
        }
    }
}
