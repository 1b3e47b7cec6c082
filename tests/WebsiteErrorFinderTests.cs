/*
 * Tests PerformCheckOnURL, PageErrorChecker and downloadFullURL against a local TestSite. The
 * tests share static state: Settings.Default, DataHolder's counter and download cache, and
 * CrawlConnectionManager's last request time. So parallel runs are turned off, and the
 * constructor, run before each test, resets that state.
 */
using System.Linq;
using Xunit;
using website_error_finder;
using Settings = website_error_finder.Properties.Settings;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WebsiteErrorFinderTests
{
    public WebsiteErrorFinderTests()
    {
        Logger.LoggerOn = false;
        DataHolder.ErrorsFound = 0;
        DataHolder.DownloadCache.Clear();
        Settings.Default.CheckForBrokenImages = true;
        Settings.Default.CheckForBrokenCSS = true;
        Settings.Default.CheckForBrokenJavaScript = true;
        Settings.Default.CheckForCommonErrorsOnPage = true;
        Settings.Default.CheckForBrokenPages = true;
        Settings.Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages = true;
        // Messages are separated by newlines; the first test expects a match on page text that
        // differs only in case.
        Settings.Default.CommonErrorMessages = "An Error has occurred" + System.Environment.NewLine + "mysql connection";
        Settings.Default.RequestDelayCount = 0;
    }

    private static URLCheckResultObject Check(TestSite site, string path) =>
        new Checker().PerformCheckOnURL(new URLsToCheckObject { URLAddress = site.Root + path, Host = site.Host }, null);

    [Fact]
    public void PageCheckReportsBrokenFilesAndErrorTextAndHandsOnOnlyTheSitesPages()
    {
        using var site = new TestSite();
        site.Add("/docs/index.html", "<html><head><link rel='stylesheet' href='gone.css'><script src='gone.js'></script></head><body>" +
            "<a href='page2.html'>next</a><a href='http://other.test/x'>away</a><a href='#top'>top</a>" +
            "<img src='gone.png'><img src='logo.png'><p>An error has occurred</p></body></html>");
        site.Add("/docs/logo.png", "logo");

        var result = Check(site, "/docs/index.html");

        // Only gone.png fails among the images because logo.png is served, and errors come as
        // images, CSS, JavaScript, then page text.
        Assert.Equal(new[] { "Image download error", "CSS download error", "JavaScript download error", "Common error message (An Error has occurred)" },
            result.Errors.Select(e => e.Issue));
        // ErrorsFound was reset to 0, so the four errors take ids 1 to 4.
        Assert.Equal(new[] { 1, 2, 3, 4 }, result.Errors.Select(e => e.ErrorId));
        Assert.Equal(site.Root + "/docs/gone.css", result.Errors[1].URLForResource);
        // The other host fails the host comparison and "#top" fails isItAHtmlFile, leaving
        // page2.html made absolute under /docs.
        Assert.Equal(new[] { site.Root + "/docs/page2.html" }, result.NewListOFURLSToCheck.Select(l => l.destinationURL));
        // The cache keeps every resource tried, failed or not, in fetch order by absolute address;
        // entry 1 is logo.png with its four bytes.
        Assert.Equal(new[] { "/docs/gone.png", "/docs/logo.png", "/docs/gone.css", "/docs/gone.js" }.Select(p => site.Root + p),
            DataHolder.DownloadCache.Select(c => c.Key));
        Assert.Equal(4, DataHolder.DownloadCache[1].Value.Length);

        site.Add("/", "<a href='docs/index.html'>docs</a>");
        // With the bare root address the last slash is the one in "://", so the relative link goes
        // after the whole root.
        Assert.Equal(new[] { site.Root + "/docs/index.html" }, Check(site, "").NewListOFURLSToCheck.Select(l => l.destinationURL));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FailedPageIsReportedOnlyWhenBrokenPagesAreChecked(bool checkForBrokenPages)
    {
        using var site = new TestSite();
        Settings.Default.CheckForBrokenPages = checkForBrokenPages;
        // Starting the counter at 7 shows the page error takes the next id, 8.
        DataHolder.ErrorsFound = 7;

        var result = Check(site, "/missing.html");

        Assert.True(result.didErrorOccur);
        Assert.Empty(result.NewListOFURLSToCheck);
        if (checkForBrokenPages)
        {
            var problem = Assert.Single(result.Errors);
            Assert.Equal(("Page download error", 8, site.Root + "/missing.html", site.Root + "/missing.html"),
                (problem.Issue, problem.ErrorId, problem.URLAddress, problem.URLForResource));
        }
        else
            Assert.Empty(result.Errors);
    }

    [Fact]
    public void PageRequestWaitsForTheCrawlDelay()
    {
        using var site = new TestSite();
        Settings.Default.RequestDelayCount = 1;
        // A request marked as just sent with a one-second delay makes the check wait at least 1000
        // ms, after which the stored time is recent.
        CrawlConnectionManager.LastConnectionTimeForCrawl = System.DateTime.UtcNow;
        var clock = System.Diagnostics.Stopwatch.StartNew();

        Check(site, "/missing.html");

        Assert.True(clock.ElapsedMilliseconds >= 1000);
        Assert.True(CrawlConnectionManager.LastConnectionTimeForCrawl > System.DateTime.UtcNow.AddSeconds(-1));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFileFoundOnceIsNotFetchedAgainAndAMissingOneIsReportedOnceOnlyWhenSoSet(bool onlyShowEachErrorOnce)
    {
        using var site = new TestSite();
        Settings.Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages = onlyShowEachErrorOnce;
        site.Add("/ok.css", "body{}");
        string html = "<link rel='stylesheet' href='ok.css'><script src='gone.js'></script>";

        // Both checks share DataHolder's cache, so the second page finds ok.css there and the site
        // sees one request for it.
        var first = new PageErrorChecker().PerformErrorCheckOnHTML(html, site.Root + "/a.html");
        var second = new PageErrorChecker().PerformErrorCheckOnHTML(html, site.Root + "/b.html");

        Assert.Equal(1, site.Hits["/ok.css"]);
        Assert.Equal(site.Root + "/a.html", Assert.Single(first).URLAddress);
        // With the setting on, gone.js is fetched once and reported only for the first page; with
        // it off it is fetched again and gets id 2.
        if (onlyShowEachErrorOnce)
        {
            Assert.Equal(1, site.Hits["/gone.js"]);
            Assert.Empty(second);
        }
        else
        {
            Assert.Equal(2, site.Hits["/gone.js"]);
            Assert.Equal(2, Assert.Single(second).ErrorId);
        }
    }

    [Fact]
    public void DownloadKeepsTheBodySeekableOrTellsTheHttpError()
    {
        using var site = new TestSite();
        site.Add("/style.css", "p{}");

        // With readAsStream the body is a seekable MemoryStream, three bytes for "p{}"; the 404
        // comes from the response status in the WebException.
        var found = new Checker().downloadFullURL(site.Root + "/style.css", true);
        var missing = new Checker().downloadFullURL(site.Root + "/none.css", true);

        Assert.False(found.error);
        Assert.True(found.htmlStream.CanSeek);
        Assert.Equal(3, found.htmlStream.Length);
        Assert.True(missing.error);
        Assert.Equal("404", missing.httpCode);
        Assert.NotEmpty(missing.details);
    }
}
