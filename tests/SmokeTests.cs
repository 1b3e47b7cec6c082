using Xunit;

public class SmokeTests
{
    [Fact]
    public void RelativeRootRelativeAndAbsoluteLinksBecomeCrawlable()
    {
        var checker = new bloated_image_finder_np.Checker();
        Assert.Equal("http://site.test/a/b.html", checker.makeSureLinkIsCrawlable("http://site.test/a/index.html", "b.html", "site.test", "http"));
        Assert.Equal("http://site.test/c.html", checker.makeSureLinkIsCrawlable("http://site.test/a/index.html", "/c.html", "site.test", "http"));
        Assert.Equal("https://other.test/d", checker.makeSureLinkIsCrawlable("http://site.test/a/index.html", "https://other.test/d", "site.test", "http"));
    }
}
