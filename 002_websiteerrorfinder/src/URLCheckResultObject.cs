/*
 * Plain data holders used by the crawl. They cover a per-page check result with the links found
 * and problems raised, a URL queued for checking with its host, a link with its source,
 * destination and anchor text, and a single reported problem.
 */
using HtmlAgilityPack;
using System.Collections.Concurrent;
using System.Collections.Generic;
using static website_error_finder.Properties.Settings;

namespace website_error_finder {
    public class URLCheckResultObject {

        public int URLID { get; set; }
        public string URLAddress { get; set; }
        public List<LinkObject> NewListOFURLSToCheck = new List<LinkObject>();
        public List<PageProblem> Errors = new List<PageProblem>();
        public string Host;
        public int Checkcounter = 0;

        public bool didErrorOccur = false;

    }
    public class URLsToCheckObject {

        public string URLAddress;
        public string Host;

    }
    public class LinkObject {
        public string sourceURL;
        public string destinationURL;
        public string anchorText;

    }

    public class PageProblem {

        public int ErrorId { get; set; }
        /// <summary>
        /// These strings default to empty, not null, so a problem that sets only some fields still
        /// has readable text in the rest.
        /// </summary>
        public string URLAddress { get; set; } = "";
        public string URLForResource { get; set; } = "";
        public string Issue { get; set; } = "";

    }


}
