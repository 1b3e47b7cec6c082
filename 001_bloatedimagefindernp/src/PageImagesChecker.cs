/*
 * Finds the images on one page and reports which ones break the enabled size, dimension, format
 * and compression rules. PerformImageCheckOnHTML works in two passes: first it collects each img
 * with a src, resolves its address against the page's scheme and host, fetches the image or reuses
 * a stream from the shared DataHolder.ImageDownloadCache, and reads width, height and compression
 * with Magick.NET or a format-specific decoder; then it runs every enabled setting against each
 * collected result, producing one ImageProblem per failed rule. DataHolder is static, so its
 * counters and cache carry over between pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Drawing;
using HtmlAgilityPack;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using ImageMagick;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;

namespace bloated_image_finder_np
{
    /// <summary>
    /// Static state shared by every page check in the process.
    /// </summary>
    public static class DataHolder
    {
        public static int ImageProblemsFound;
        public static int ImagesFound;
        /// <summary>
        /// Keyed by absolute image URL, so an image used on several pages is downloaded once and
        /// its stream rewound for reuse. It must be assigned before the first check, since
        /// FirstOrDefault on a null list throws ArgumentNullException.
        /// </summary>
        public static List<KeyValuePair<string, Stream>> ImageDownloadCache; //url, stream
    }

    public partial class PageImagesChecker
    {
        /// <summary>
        /// URL is the page address; its scheme and host are the base for image sources that begin
        /// with "/".
        /// </summary>
        public List<ImageProblem> PerformImageCheckOnHTML(string htmlToCheck, string URL)
        {
            List<ImageProblem> ImageProblems = new List<ImageProblem>();
            List<ImageCheckResult> ImageCheckResultsForURL = new List<ImageCheckResult>();

            HtmlDocument htmlImageDocument = new HtmlDocument();
            htmlImageDocument.LoadHtml(htmlToCheck);

            String imageTag;

            //for some sites the images are not stored in the <img> but on <picture> so we new get JUST <img att in the site as they will all be referenced by a <picture> tag
            // Only img elements carrying a src attribute are selected; SelectNodes returns null
            // when none match.
            HtmlNodeCollection imgNodes = htmlImageDocument.DocumentNode.SelectNodes("//img[@src]");

            if (imgNodes != null)
            {
                foreach (HtmlNode image in imgNodes)
                {

                    var imageResult = new ImageCheckResult();

                    // The element's own markup is re-parsed into a separate document so that
                    // SelectSingleNode("//img") below finds exactly this element.
                    imageTag = image.OuterHtml;

                    // A case-insensitive substring test over the whole tag, so any "svg" in src,
                    // alt, class or other attribute text skips the image, e.g. src="/logo.svg" or
                    // alt="svg icon".
                    if (!imageTag.ToLower().Contains("svg"))
                    {
                        HtmlDocument HtmlFromImage = new HtmlDocument();
                        HtmlFromImage.LoadHtml(imageTag);
                        try
                        {
                            string src = "";

                            HtmlNode node = HtmlFromImage.DocumentNode.SelectSingleNode("//img");

                            if (node.Attributes["src"] != null)
                            {
                                src = node.Attributes["src"].Value;
                            }
                            else if (node.Attributes["srcset"] != null) //this can be where they put more detail about images so only SOME USE this for different resolution images
                            {
                                //we cant care so much about medium.co - how do you measure the 'bloated' sizeif there are smaller, larger??
                                if (!URL.Contains("medium.com"))
                                    src = node.Attributes["srcset"].Value;
                            }
                            else if (node.Attributes["data-src"] != null)//sometimes the img source is stored in the data-src variable 
                            {
                                src = node.Attributes["data-src"].Value;
                            }

                            if (!string.IsNullOrEmpty(src))
                            {
                                bool isRelativeUrl = src.StartsWith("/");
                                using HttpClient httpClient = new HttpClient();
                                Stream imageStream;

                                if (isRelativeUrl)
                                {
                                    Uri myUri = new Uri(URL);
                                    string Host = myUri.Host;
                                    string scheme = myUri.Scheme;

                                    // A source starting with two slashes names its own host and
                                    // takes only the page's scheme.
                                    src = src.StartsWith("//") ? scheme + ":" + src : scheme + "://" + Host + src;

                                    Interlocked.Increment(ref DataHolder.ImagesFound);
                                }


                                // After the rewrite above, root-relative sources take this branch,
                                // so URLForImage and URLForImageAbsolute both hold the absolute
                                // form.
                                if (src.StartsWith("https:") || src.StartsWith("http:"))
                                {
                                    //we ALSO making it an absolute URL, so we can call it with no problems - the call the Download, whether its an aboslute URL or not, will all go well, but will break later
                                    imageResult.URLForImage = src;
                                    imageResult.URLForImageAbsolute = src;
                                }
                                else // if its a relative URL, we will make it a full URL.
                                {
                                    Uri myUri = new Uri(URL);

                                    // Resolved against the page's own address, so "img/a.png" on
                                    // "http://site/dir/page.html" becomes "http://site/dir/img/a.png".
                                    imageResult.URLForImage = src;
                                    imageResult.URLForImageAbsolute = new Uri(myUri, src).AbsoluteUri;
                                    src = imageResult.URLForImageAbsolute;
                                }

                                try
                                {

                                    // The cache holds KeyValuePair structs, so a miss returns a
                                    // default pair whose Value is null; that is what the test
                                    // below detects. The lookup scans the whole list.
                                    var alreadyDownloadedImage = DataHolder.ImageDownloadCache.FirstOrDefault(s => s.Key == imageResult.URLForImageAbsolute);

                                    if (alreadyDownloadedImage.Value != null)
                                    {
                                        imageStream = alreadyDownloadedImage.Value;
                                        // A stream read during an earlier check is left at its
                                        // end, so it is rewound before being measured again; its
                                        // length gives the size, as no request is made.
                                        imageStream.Position = 0;
                                        imageResult.ContentLength = imageStream.Length;
                                        Interlocked.Increment(ref DataHolder.ImagesFound);
                                    }
                                    else
                                    {
                                        // Blocking on the task keeps the method synchronous; a
                                        // failed request surfaces as an AggregateException caught
                                        // below. The body is held in a MemoryStream so the readers
                                        // below and a later cache hit can rewind it.
                                        var getTask = httpClient.GetByteArrayAsync(imageResult.URLForImageAbsolute);
                                        getTask.Wait();
                                        imageStream = new MemoryStream(getTask.Result);

                                        // A second request for the same URL, used only to read the
                                        // Content-Length header.
                                        var contents = httpClient.GetAsync(imageResult.URLForImageAbsolute);
                                        contents.Wait();

                                        var KVP = new KeyValuePair<string, Stream>(imageResult.URLForImageAbsolute, imageStream);

                                        if (!DataHolder.ImageDownloadCache.Contains(KVP))
                                            DataHolder.ImageDownloadCache.Add(KVP);

                                        // Content-Length is in bytes and is null when the server
                                        // sends no such header.
                                        imageResult.ContentLength = contents.Result.Content.Headers.ContentLength;
                                        if (imageResult.ContentLength == null)//if we cant get it from the web call, we use our stream to pull in the lenght
                                            imageResult.ContentLength = imageStream.Length;
                                    }

                                    // The result joins the list before its dimensions are read;
                                    // the steps below fill in the same object, so the rule pass
                                    // sees whatever they manage to set.
                                    imageResult.Stream = imageStream;
                                    ImageCheckResultsForURL.Add(imageResult);
                                }
                                catch (Exception)
                                {
                                    // Only this image is skipped; the page's other images are
                                    // still checked.
                                    continue;
                                }

                                if (contentIsAnImage(imageStream))  //its an image content type, but it may not read as an image with ImageMagick
                                {
                                    try
                                    {
                                        // MagickImageInfo reads the image header for width, height
                                        // and compression without decoding the pixels; if it
                                        // throws, those fields stay unset but the image still goes
                                        // through the rule pass.
                                        var imageInfo = new MagickImageInfo(imageResult.Stream);
                                        imageResult.width = imageInfo.Width;
                                        imageResult.height = imageInfo.Height;
                                        // Stored as the name of the compression enum value.
                                        imageResult.Compression = imageInfo.Compression.ToString();
                                    }
                                    catch (Exception) //some images throw a read error i think like .WEBP
                                    {

                                    }
                                }
                                else
                                {
                                    // Each fallback below tries one format decoder, and each
                                    // swallows its own failure, leaving the dimensions unset.
                                    if (CanWeReadImage(imageResult.Stream))
                                    {
                                        //PNG -  WE DONT KNOW HOW TO ALWAYS LOAD THESE SO NO DIMENSIONS THROW.
                                        if (IsPng(imageResult.Stream))
                                        {
                                            try
                                            {

                                                // BitmapImage decodes from StreamSource during
                                                // EndInit; PixelWidth and PixelHeight are decoded
                                                // pixel counts, independent of DPI.
                                                var myimage = new System.Windows.Media.Imaging.BitmapImage();
                                                myimage.BeginInit();
                                                myimage.StreamSource = imageResult.Stream;
                                                myimage.EndInit();

                                                imageResult.width = myimage.PixelWidth;
                                                imageResult.height = myimage.PixelHeight;

                                                imageResult.Compression = "";
                                            }

                                            catch (Exception) //some images throw a read error
                                            {

                                            }
                                        }

                                        else if (IsBmp(imageResult.Stream))
                                        {
                                            try
                                            {
                                                // GDI+ decodes the BMP from the stream's current
                                                // position.
                                                var bmp = new System.Drawing.Bitmap(imageResult.Stream);
                                                imageResult.width = bmp.Width;
                                                imageResult.height = bmp.Height;

                                                imageResult.Compression = "";
                                            }
                                            catch (Exception) 
                                            {

                                            }
                                        }
                                        else if (IsJpeg(imageResult.Stream))
                                        {
                                            try
                                            {
                                                using FileStream sourceStream = copyToTemporaryFile(imageResult.Stream);
                                                using Image jpegImage = Image.FromStream(sourceStream);

                                                imageResult.width = jpegImage.Width;
                                                imageResult.height = jpegImage.Height;
                                                imageResult.Compression = "";
                                            }

                                            catch (Exception) 
                                            {

                                            }
                                        }

                                        else if (IsWebP(imageResult.Stream))
                                        {

                                            try
                                            {
                                                // DecodeWebP reads from the stream's current
                                                // position and expects the RIFF header there; a
                                                // layout it does not accept gives 0 by 0.
                                                BinaryReader binaryReader= new BinaryReader(imageResult.Stream); 

                                                Size size = DecodeWebP(binaryReader);

                                                imageResult.width = size.Width;
                                                imageResult.height = size.Height;
                                                imageResult.Compression = "";
                                            }

                                            catch (Exception) //some images throw a read error
                                            {

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty download skips to the next img, but its result
                                        // is already in the list and still reaches the rule pass.
                                        if(imageResult.Stream.Length==0)
                                        {
                                            continue;
                                        }

                                      // The stream stays open, since the cache hands it to later pages.
                                      using (var sr = new StreamReader(imageResult.Stream, leaveOpen: true))
                                      {
                                        
                                            if (sr.EndOfStream)
                                            {
                                                continue;
                                            }

                                          try{
                                            
                                            // "as" yields null when the base stream is not a
                                            // MemoryStream; the exception that follows is
                                            // swallowed by the catch below, leaving dimensions
                                            // unset. EndOfStream has read ahead, so the copy
                                            // starts from the beginning and is rewound.
                                            MemoryStream bStream = sr.BaseStream as MemoryStream;
                                            var memoryStream = new MemoryStream();
                                            bStream.Position = 0;
                                            bStream.CopyTo(memoryStream);
                                            memoryStream.Position = 0;
                                            Interlocked.Increment(ref DataHolder.ImagesFound);
                                            Bitmap bitmapImage = new Bitmap(memoryStream);
                                            imageResult.width = bitmapImage.Width;
                                            imageResult.height = bitmapImage.Height;
                                            imageResult.Compression = "";
                                            }

                                            catch (Exception)
                                            {                                            
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                //this occurs sometimes - if the specific image img tag elemt isnt found within the image, or within the rendered picture
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            // Swallows per-image errors such as an unparsable page URL in new Uri,
                            // so processing moves on to the next img.
                        }
                    }
                }
            }

            // make the result - at this point the image objects have been read - as pixel height and width, type, or a load , read error 
            // we dont know if they are bloated or not, bloated means > X 


            foreach (ImageCheckResult imageCheckResult in ImageCheckResultsForURL)
            {
                // Each enabled rule is tested independently, so one image can produce up to four
                // problems.
                if (Properties.Settings.Default.CheckForLargeFormats)
                {
                    if (checkIfGifIsTooLarge(imageCheckResult))
                    {
                        //main problem
                        ImageProblem problem = new ImageProblem();
                        problem.URLForImage = imageCheckResult.URLForImageAbsolute;
                        problem.URLAddress = URL; 
                        problem.Issue = "Large format image - this image should be a link to text about the animation";
                        ImageProblems.Add(problem);
                    }
                }

                if (Properties.Settings.Default.CheckForImagesAboveSize)
                {
                    if (checkIfImageSpecificSize(imageCheckResult))
                    {
                        ImageProblem problem = new ImageProblem();

                        problem.URLForImage = imageCheckResult.URLForImageAbsolute;
                        problem.URLAddress = URL; 
                        // With the default KBSizeToCheckfor of 200 the text reads "Image is above
                        // 200KB".
                        problem.Issue = "Image is above " + Properties.Settings.Default.KBSizeToCheckfor.ToString() + "KB";
                        ImageProblems.Add(problem);
                    }
                }

                if (Properties.Settings.Default.CheckForImagesNotUsingCompression)
                {
                    if (checkIfImageHasNoCompression(imageCheckResult))
                    {
                        ImageProblem problem = new ImageProblem();

                        problem.URLForImage = imageCheckResult.URLForImageAbsolute;
                        problem.URLAddress = URL; 
                        problem.Issue = "Image is not using maximum compression";
                        ImageProblems.Add(problem);
                    }
                }

                // A single problem covers both limits; with the defaults the text reads "Image is
                // above 800 pixels (height) or 1200 pixels (width)".
                if (Properties.Settings.Default.CheckForImagesWithMoreThanPixels)
                {
                    if (checkIfImageMaxSize(imageCheckResult))
                    {
                        ImageProblem problem = new ImageProblem();

                        problem.URLForImage = imageCheckResult.URLForImageAbsolute;
                        problem.URLAddress = URL;
                        problem.Issue = "Image is above " + Properties.Settings.Default.ImagesOverHeight.ToString() + " pixels (height) or " + Properties.Settings.Default.ImagesOverWidth.ToString() + " pixels (width)";
                        ImageProblems.Add(problem);
                    }
                }
            }

            return ImageProblems;
        }

        /// <summary>
        /// Reads the 4-character "RIFF" tag, skips the 4-byte file size, expects the 8 characters
        /// "WEBPVP8 ", reads the chunk size, skips 3 bytes, checks 3 more, then reads width and
        /// height as 16-bit little-endian values. Any tag mismatch returns 0 by 0.
        /// </summary>
        public static Size DecodeWebP(BinaryReader binaryReader)
        {            
                int chunkSize;

                var riffChunk = new String(binaryReader.ReadChars(4));
                if (riffChunk != "RIFF")
                    return new Size(0, 0);

                binaryReader.ReadInt32();
                var mainChunk = new string(binaryReader.ReadChars(8));
                if (mainChunk != "WEBPVP8 ")
                    return new Size(0, 0);


                chunkSize = binaryReader.ReadInt32();
                var startingPoint = binaryReader.BaseStream.Position;

                binaryReader.ReadBytes(3);
                var start = binaryReader.ReadBytes(3);
                if (start[0] != 157 || start[1] != 1 || start[2] != 42)
                    return new Size(0, 0);


                // The mask is 16383 and keeps the low 14 bits, e.g. a raw 0xC258 becomes 0x0258,
                // which is 600.
                int width = binaryReader.ReadInt16() & ((1 << 14) - 1);
                int height = binaryReader.ReadInt16() & ((1 << 14) - 1);

                // Moves past the chunk: a chunk starting at position 20 with size 1000 leaves the
                // stream at 1020. This needs a seekable stream.
                binaryReader.BaseStream.Position = startingPoint + chunkSize;     

            return new Size(width, height);
        }

    }

    /// <summary>
    /// One row per failed rule: URLAddress is the page, URLForImage the absolute image address and
    /// Issue the rule's text.
    /// </summary>
    public class ImageProblem
    {
        public int ImageProblemId { get; set; }
        public string URLAddress { get; set; }
        public string URLForImage { get; set; }
        public string Issue { get; set; }
    }
}
