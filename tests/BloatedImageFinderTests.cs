/*
 * Unit tests for the image rules, the format sniffers and the crawler's link and download helpers.
 * Inputs are built in memory or served by a local TestSite. Image encodes a solid red picture in a
 * chosen format, and Read fills an ImageCheckResult from it. Several tests write Settings.Default
 * values before calling the rule that reads them.
 */
using System;
using System.IO;
using System.Linq;
using ImageMagick;
using Xunit;
using bloated_image_finder_np;
using Settings = bloated_image_finder_np.Properties.Settings;

public class BloatedImageFinderTests
{
    private readonly PageImagesChecker checker = new PageImagesChecker();

    /// <summary>
    /// Width and height default to 300 by 200, and ToByteArray encodes in the given format, so the
    /// stream holds that format's real header bytes.
    /// </summary>
    private static MemoryStream Image(MagickFormat format, uint width = 300, uint height = 200)
    {
        using var image = new MagickImage(MagickColors.Red, width, height);
        return new MemoryStream(image.ToByteArray(format));
    }

    /// <summary>
    /// Reads the image as PerformImageCheckOnHTML does when Magick.NET knows the format.
    /// </summary>
    private static ImageCheckResult Read(string address, Stream stream)
    {
        var info = new MagickImageInfo(stream);
        // MagickImageInfo reads the header and moves the stream, so the position goes back to 0
        // before the stream is stored for the signature checks.
        stream.Position = 0;
        return new ImageCheckResult { URLForImageAbsolute = address, Stream = stream, ContentLength = stream.Length,
            width = info.Width, height = info.Height, Compression = info.Compression.ToString() };
    }

    [Fact]
    public void GifIsALargeFormatByItsAddressOrItsContent()
    {
        // The address ends in ".GIF", which matches after ToLower and GetLast(4); with no Stream
        // the content check is never reached.
        Assert.True(checker.checkIfGifIsTooLarge(new ImageCheckResult { URLForImageAbsolute = "http://site.test/anim.GIF" }));
        Assert.True(checker.checkIfGifIsTooLarge(Read("http://site.test/image?id=1", Image(MagickFormat.Gif))));
        Assert.False(checker.checkIfGifIsTooLarge(Read("http://site.test/photo.png", Image(MagickFormat.Png))));
    }

    [Fact]
    public void SizeRuleCountsKilobytesAboveTheSetting()
    {
        Settings.Default.KBSizeToCheckfor = 200;
        // With the setting at 200 the limit is 200 * 1024 = 204800 bytes: one byte more breaks the
        // rule, exactly the limit does not.
        Assert.True(checker.checkIfImageSpecificSize(new ImageCheckResult { ContentLength = 200 * 1024 + 1 }));
        Assert.False(checker.checkIfImageSpecificSize(new ImageCheckResult { ContentLength = 200 * 1024 }));
        // A null ContentLength makes the lifted > comparison false, so an image of unknown length
        // never breaks this rule.
        Assert.False(checker.checkIfImageSpecificSize(new ImageCheckResult { ContentLength = null }));
    }

    [Fact]
    public void UncompressedBitmapBreaksTheCompressionRuleAndPngDoesNot()
    {
        Assert.True(checker.checkIfImageHasNoCompression(Read("http://site.test/a.bmp", Image(MagickFormat.Bmp))));
        Assert.False(checker.checkIfImageHasNoCompression(Read("http://site.test/a.png", Image(MagickFormat.Png))));
        // An empty Compression, as a fallback decoder leaves it, never equals the enum's name.
        Assert.False(checker.checkIfImageHasNoCompression(new ImageCheckResult { Compression = "" }));
    }

    [Fact]
    public void PixelRuleFlagsEitherSideAboveItsLimitAndNotUnknownSizes()
    {
        Settings.Default.ImagesOverWidth = 1200;
        Settings.Default.ImagesOverHeight = 800;
        Assert.True(checker.checkIfImageMaxSize(Read("http://site.test/wide.png", Image(MagickFormat.Png, 1201, 10))));
        Assert.True(checker.checkIfImageMaxSize(new ImageCheckResult { width = 10, height = 801 }));
        Assert.False(checker.checkIfImageMaxSize(new ImageCheckResult { width = 1200, height = 800 }));
        // A default result has width and height 0, as for an image whose size was never read, so
        // it stays under both limits.
        Assert.False(checker.checkIfImageMaxSize(new ImageCheckResult()));
    }

    [Fact]
    public void SniffersKnowEachFormatAndLeaveTheStreamAtTheStart()
    {
        // GIF matches none of the four sniffers, so every comparison expects false for it, yet
        // Magick.NET still reads it as an image.
        foreach (var format in new[] { MagickFormat.Png, MagickFormat.Bmp, MagickFormat.Jpeg, MagickFormat.WebP, MagickFormat.Gif })
        {
            var stream = Image(format);
            // Starting away from 0 shows that each sniffer seeks to the start itself, and that the
            // position is 0 again after all six calls.
            stream.Position = 5;
            Assert.Equal(format == MagickFormat.Png, checker.IsPng(stream));
            Assert.Equal(format == MagickFormat.Bmp, checker.IsBmp(stream));
            Assert.Equal(format == MagickFormat.Jpeg, checker.IsJpeg(stream));
            Assert.Equal(format == MagickFormat.WebP, checker.IsWebP(stream));
            Assert.True(checker.contentIsAnImage(stream));
            Assert.True(checker.CanWeReadImage(stream));
            Assert.Equal(0, stream.Position);
        }

        var empty = new MemoryStream();
        // An empty stream has Length 0, so it is not readable; MagickImageInfo throws on it, and
        // contentIsAnImage turns that into false.
        Assert.False(checker.CanWeReadImage(empty));
        Assert.False(checker.contentIsAnImage(empty));
        // ReadAtLeast returns fewer bytes than the header needs instead of throwing, so every
        // sniffer answers false.
        Assert.False(checker.IsPng(empty) || checker.IsBmp(empty) || checker.IsJpeg(empty) || checker.IsWebP(empty));
        Assert.False(checker.contentIsAnImage(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
    }

    [Fact]
    public void DecodeWebPReadsTheSizeOfAVp8ImageAndNothingElse()
    {
        // The test expects DecodeWebP to take the pixel size from the WebP bytes Magick.NET wrote
        // and to give 0 by 0 for a PNG.
        var size = PageImagesChecker.DecodeWebP(new BinaryReader(Image(MagickFormat.WebP, 300, 200)));
        Assert.Equal((300, 200), (size.Width, size.Height));

        size = PageImagesChecker.DecodeWebP(new BinaryReader(Image(MagickFormat.Png)));
        Assert.Equal((0, 0), (size.Width, size.Height));
    }

    [Fact]
    public void LinksAreMadeAbsoluteAndOnlyWebAddressesAreCrawled()
    {
        var crawler = new Checker();
        // The anchor without href is skipped by the //a[@href] query, so six anchors give five
        // links in document order.
        var links = crawler.findInternalUrls("http://site.test/a/index.html",
            "<a href='b.html'>b</a><a href='/c.html'>c</a><a href='http://other.test/d'>d</a><a href='#top'>t</a><a href='mailto:me@site.test'>m</a><a>none</a>");

        // "b.html" goes after the last slash of the page address and "/c.html" after scheme and
        // host. Absolute and "#" links are kept. The mailto link neither starts with a slash nor
        // contains "http", so it is joined as a relative one.
        Assert.Equal(new[] { "http://site.test/a/b.html", "http://site.test/c.html", "http://other.test/d", "#top", "http://site.test/a/mailto:me@site.test" },
            links.Select(l => l.destinationURL));
        // "#top" is not an absolute URI and the mailto result contains "@", so only the first
        // three pass; the other host is dropped later in PerformCheckOnURL.
        Assert.Equal(new[] { true, true, true, false, false }, links.Select(l => crawler.isItAHtmlFile(l.destinationURL)));
        Assert.Empty(crawler.findInternalUrls("not a url", "<a href='b.html'>b</a>"));
    }

    [Fact]
    public void DownloadGivesThePageOrAnErrorForAMissingOne()
    {
        using var site = new TestSite();
        site.Add("/index.html", "<p>hello</p>");

        var page = new Checker().downloadFullURL(site.Root + "/index.html");
        var missing = new Checker().downloadFullURL(site.Root + "/missing.html");

        Assert.False(page.error);
        Assert.Equal("<p>hello</p>", page.html);
        Assert.True(missing.error);
        Assert.Null(missing.html);
        Assert.Contains("404", missing.details);
    }

    [Fact]
    public void RequestsWaitForTheDelaySetting()
    {
        // With a two-second delay, a request one second after the last is too early and one 3.1
        // seconds after is allowed; the delay returns to 0 so later requests do not wait.
        Settings.Default.RequestDelayCount = 2;
        CrawlConnectionManager.LastConnectionTimeForCrawl = DateTime.Now.AddSeconds(-1);
        Assert.False(CrawlConnectionManager.CanWeSentRequestYet());
        CrawlConnectionManager.LastConnectionTimeForCrawl = DateTime.Now.AddSeconds(-3.1);
        Assert.True(CrawlConnectionManager.CanWeSentRequestYet());
        Settings.Default.RequestDelayCount = 0;
    }

    [Fact]
    public void StringHelpersTrimTheDomainAndTakeTheTail()
    {
        Assert.Equal("example", "www.example.co.uk".RemoveTLDandAnySubdomains());
        Assert.Equal("comet", "www.comet.com".RemoveTLDandAnySubdomains());
        Assert.Equal("jpeg", "image.jpeg".GetLast(4));
    }

    [Fact]
    public void RelativeRootRelativeAndAbsoluteLinksBecomeCrawlable()
    {
        var crawler = new Checker();
        Assert.Equal("http://site.test/a/b.html", crawler.makeSureLinkIsCrawlable("http://site.test/a/index.html", "b.html", "site.test", "http"));
        Assert.Equal("http://site.test/c.html", crawler.makeSureLinkIsCrawlable("http://site.test/a/index.html", "/c.html", "site.test", "http"));
        Assert.Equal("https://other.test/d", crawler.makeSureLinkIsCrawlable("http://site.test/a/index.html", "https://other.test/d", "site.test", "http"));
        // Here the last slash is the one in "://", at index 6 = IndexOf("://") 4 + 2, so the link
        // is appended to the whole address.
        Assert.Equal("http://site.test/b.html", crawler.makeSureLinkIsCrawlable("http://site.test", "b.html", "site.test", "http"));
    }
}
