/*
 * Per-page outcome of PerformCheckOnURL: the page address and host, an error flag set when the
 * download fails, the image problems found and the retry bookkeeping.
 */
using System.Collections.Generic;

namespace bloated_image_finder_np
{
        public class URLCheckResultObject
        {
            public int URLID { get; set; }
            public string URLAddress { get; set; } //this is the full address
            public string Host; //this is the domain, but we use full anyway
            public List<LinkObject> NewListOFURLSToCheck;
            public int Checkcounter;//this is how many tries this URL has gone through, each URL gets 3 tries
            public bool didErrorOccur;//we only retry for errors, once we successfliy check a URLm, we dont go back since its checked
            /// <summary>
            /// PerformCheckOnURL creates this list before downloading, so it is empty rather than
            /// null for a page that failed.
            /// </summary>
            public List<ImageProblem> ImageProblems;
        }
}
