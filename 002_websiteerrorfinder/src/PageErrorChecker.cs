/*
 * Scans one page's HTML for broken resources and known error text, and returns the problems found
 * as PageProblem records. The markup is parsed with HtmlAgilityPack. Then, for each enabled
 * setting, every img src, stylesheet link href and script src is resolved to an absolute address
 * and looked up in the shared DataHolder.DownloadCache; Checker downloads it only on a cache miss.
 * Each resource taken up bumps DataHolder.FilesLoaded, and each problem takes its id from
 * DataHolder.ErrorsFound, both through Interlocked, so calls on different threads still draw
 * distinct values. Last, the raw HTML is searched for configured error phrases.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static website_error_finder.Properties.Settings;

namespace website_error_finder {
    public class PageErrorChecker {
        /// <summary>
        /// Returns an empty list, not null, when the HTML is null or fails to load. URL is the
        /// page's own address: it resolves relative resource paths and becomes URLAddress on every
        /// reported problem.
        /// </summary>
        public List<PageProblem> PerformErrorCheckOnHTML(string htmlToCheck, string URL) {
            var errors = new List<PageProblem>();

            if (htmlToCheck == null) return errors;

            var document = new HtmlDocument();
            // OptionFixNestedTags makes the parser repair badly nested tags before the XPath
            // queries below run.
            document.OptionFixNestedTags = true;
            try {
                document.LoadHtml(htmlToCheck);
            } catch {
                return errors;
            }

            // The three resource blocks below take the same steps and differ only in XPath,
            // attribute name and issue text, so a change to one usually belongs in all three.
            if (Default.CheckForBrokenImages) {
                // src is declared outside the loop, so the per-node catch writes whatever address
                // it last held.
                var src = "";
                try {
                    // SelectNodes returns null rather than an empty collection when nothing
                    // matches, which is why the null check follows.
                    var imageNodes = document.DocumentNode.SelectNodes("//img");
                    if (imageNodes != null) {
                        var checker = new Checker();
                        foreach (var node in imageNodes) {
                            var output = new URLDownloadResult();
                            try {
                                // Values of two characters or fewer, such as "#" or "/", are
                                // skipped before any counting or download.
                                if (node.Attributes["src"].Value == null || node.Attributes["src"].Value.Length <= 2) continue;
                                if (node.Attributes["src"].Value.StartsWith("//"))
                                    node.Attributes["src"].Value = "https:" + node.Attributes["src"].Value;

                                // The count is taken before resolution, so a node that is later
                                // skipped, because the page URL cannot be parsed or because the
                                // resource is already cached, still counts as loaded.
                                Interlocked.Increment(ref DataHolder.FilesLoaded);

                                try {
                                    // The Uri constructor accepts only absolute addresses here. A
                                    // relative value like images/a.png throws and falls through to
                                    // resolution against the page URL.
                                    new Uri(node.Attributes["src"].Value);
                                    src = node.Attributes["src"].Value;
                                } catch (Exception) {
                                    var domain = "";
                                    var scheme = "http";
                                    try {
                                        var uri = new Uri(URL);
                                        domain = uri.Host;
                                        scheme = uri.Scheme;
                                    } catch {
                                        // If the page URL itself is not a valid absolute URI, its
                                        // relative resources cannot be resolved and are skipped
                                        // without reporting a problem.
                                        continue;
                                    }
                                    // makeSureLinkIsCrawlable gets the page URL, the raw attribute
                                    // value and the page's host and scheme, and its result becomes
                                    // the key for both the cache and the report.
                                    src = checker.makeSureLinkIsCrawlable(URL, node.Attributes["src"].Value, domain, scheme);
                                }

                                var isFoundInCache = false;
                                var isFoundInCacheAlready = false;
                                // The cache is searched linearly by exact string key. The same
                                // file reached through differently written addresses therefore
                                // gets separate entries and separate downloads.
                                foreach (var item in DataHolder.DownloadCache) {
                                    if (item.Key == src) {
                                        if (Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                            isFoundInCacheAlready = true;
                                        // With the once-only setting off, only successful
                                        // downloads are cached, so a hit here reuses an earlier
                                        // good fetch and nothing is downloaded again.
                                        output.htmlStream = item.Value;
                                        isFoundInCache = true;
                                        break;
                                    }
                                }
                                // A failing resource enters the cache only when each error is shown
                                // once; otherwise it is fetched again on each page and reported on
                                // each of them.
                                if (isFoundInCacheAlready) continue;

                                if (!isFoundInCache) {
                                    output = checker.downloadFullURL(src, true);
                                    if (!output.error || Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                        DataHolder.DownloadCache.Add(new KeyValuePair<string, System.IO.Stream>(src, output.htmlStream));
                                }

                                if (output.error) {
                                    // ErrorId comes from the shared counter, so ids rise across
                                    // all pages and resource kinds rather than restarting per
                                    // page.
                                    errors.Add(new PageProblem { ErrorId = Interlocked.Increment(ref DataHolder.ErrorsFound), Issue = "Image download error", URLAddress = URL, URLForResource = src });
                                }


                                // Only nodes that reach this point are logged; skipped nodes and
                                // cached duplicates leave no activity entry.
                                Logger.AddToActivityLog("Checking image at " + src + "....");
                            } catch (Exception) {
                                // A failure on one node is swallowed after printing src, so one
                                // bad element does not stop the rest of the page from being
                                // checked.
                                Console.WriteLine(src);
                            }
                        }
                    }
                } catch {
                }
            }

            if (Default.CheckForBrokenCSS) {
                var src = "";
                try {
                    // The XPath compares rel as an exact, case-sensitive string. A rel with extra
                    // tokens or different capitals does not match and is not checked.
                    var CSSNodes = document.DocumentNode.SelectNodes("//link[@rel='stylesheet']");
                    if (CSSNodes != null) {
                        var checker = new Checker();
                        foreach (var node in CSSNodes) {
                            var output = new URLDownloadResult();
                            try {
                                // A link without an href throws here, which the per-node catch
                                // turns into a skip.
                                if (node.Attributes["href"].Value == null || node.Attributes["href"].Value.Length <= 2) continue;
                                if (node.Attributes["href"].Value.StartsWith("//"))
                                    node.Attributes["href"].Value = "https:" + node.Attributes["href"].Value;

                                Interlocked.Increment(ref DataHolder.FilesLoaded);

                                try {
                                    new Uri(node.Attributes["href"].Value);
                                    src = node.Attributes["href"].Value;
                                } catch (Exception) {
                                    var domain = "";
                                    var scheme = "http";
                                    try {
                                        var uri = new Uri(URL);
                                        domain = uri.Host;
                                        scheme = uri.Scheme;
                                    } catch {
                                        continue;
                                    }
                                    src = checker.makeSureLinkIsCrawlable(URL, node.Attributes["href"].Value, domain, scheme);
                                }
                                var isFoundInCache = false;
                                var isFoundInCacheAlready = false;
                                foreach (var item in DataHolder.DownloadCache) {
                                    if (item.Key == src) {
                                        if (Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                            isFoundInCacheAlready = true;
                                        output.htmlStream = item.Value;
                                        isFoundInCache = true;
                                        break;
                                    }
                                }
                                if (isFoundInCacheAlready) continue;

                                if (!isFoundInCache) {
                                    output = checker.downloadFullURL(src, true);
                                    if (!output.error || Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                        DataHolder.DownloadCache.Add(new KeyValuePair<string, System.IO.Stream>(src, output.htmlStream));
                                }

                                if (output.error) {
                                    errors.Add(new PageProblem { ErrorId = Interlocked.Increment(ref DataHolder.ErrorsFound), Issue = "CSS download error", URLAddress = URL, URLForResource = src });
                                }

                                Logger.AddToActivityLog("Checking CSS file at " + src + "....");
                            } catch (Exception) {
                                Console.WriteLine(src);
                            }
                        }
                    }
                } catch {
                }
            }

            if (Default.CheckForBrokenJavaScript) {
                var src = "";
                try {
                    // Inline scripts have no src, so they throw on the attribute lookup and the
                    // per-node catch skips them, just like a link without an href.
                    var scriptNodes = document.DocumentNode.SelectNodes("//script");
                    if (scriptNodes != null) {
                        var checker = new Checker();
                        foreach (var node in scriptNodes) {
                            var output = new URLDownloadResult();
                            try {
                                if (node.Attributes["src"].Value == null || node.Attributes["src"].Value.Length <= 2) continue;
                                if (node.Attributes["src"].Value.StartsWith("//"))
                                    node.Attributes["src"].Value = "https:" + node.Attributes["src"].Value;

                                Interlocked.Increment(ref DataHolder.FilesLoaded);

                                try {
                                    new Uri(node.Attributes["src"].Value);
                                    src = node.Attributes["src"].Value;
                                } catch (Exception) {
                                    var domain = "";
                                    var scheme = "http";
                                    try {
                                        var uri = new Uri(URL);
                                        domain = uri.Host;
                                        scheme = uri.Scheme;
                                    } catch {
                                        continue;
                                    }
                                    src = checker.makeSureLinkIsCrawlable(URL, node.Attributes["src"].Value, domain, scheme);
                                }
                                var isFoundInCache = false;

                                var isFoundInCacheAlready = false;

                                foreach (var item in DataHolder.DownloadCache) {
                                    if (item.Key == src) {
                                        if (Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                            isFoundInCacheAlready = true;
                                        output.htmlStream = item.Value;
                                        isFoundInCache = true;
                                        break;
                                    }
                                }
                                if (isFoundInCacheAlready) continue;

                                if (!isFoundInCache) {
                                    output = checker.downloadFullURL(src, true);
                                    if (!output.error || Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages)
                                        DataHolder.DownloadCache.Add(new KeyValuePair<string, System.IO.Stream>(src, output.htmlStream));
                                }
                                

                                if (output.error) {
                                    errors.Add(new PageProblem { ErrorId = Interlocked.Increment(ref DataHolder.ErrorsFound), Issue = "JavaScript download error", URLAddress = URL, URLForResource = src });
                                }

                                Logger.AddToActivityLog("Checking JavaScript file at " + src + "....");
                            } catch (Exception) {
                                Console.WriteLine(src);
                            }
                        }
                    }
                } catch {
                }
            }


            if (Default.CheckForCommonErrorsOnPage) {
                // Matching is case-insensitive: the page and each configured message are lowered.
                var loweredHtml = htmlToCheck.ToLower();
                // The phrases are one setting split on Environment.NewLine, with blank lines
                // dropped. The default value separates four phrases with \r\n, which splits into
                // four entries where NewLine is \r\n.
                foreach (string errorToCheck in Default.CommonErrorMessages.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)) {
                    // For example, a page containing "Please Try Again Later" matches "please try
                    // again later" and yields one problem whose Issue quotes the phrase as
                    // configured. Each phrase is reported at most once per page, however often it
                    // appears.
                    if (loweredHtml.Contains(errorToCheck.ToLower())) {
                        // URLForResource stays empty because the match is in the page itself, not
                        // in a linked file.
                        errors.Add(new PageProblem { ErrorId = Interlocked.Increment(ref DataHolder.ErrorsFound), Issue = "Common error message (" + errorToCheck + ")", URLAddress = URL, URLForResource = "" });
                    }
                }
            }

            // Problems appear in check order: images, stylesheets, scripts, then text matches.
            return errors;
        }
    }

}
