/*
 * The rest of PageImagesChecker: the result read for each image, the format sniffers used to pick a
 * decoder, and the four rules of the second pass, each returning true when the image breaks it.
 */
using System.IO;
using System.Linq;
using System.Text;
using ImageMagick;

namespace bloated_image_finder_np
{
    /// <summary>
    /// What is known of one image: its addresses, size in bytes, downloaded stream, pixel size
    /// (0 when unread) and the Magick compression name ("" when read by a fallback decoder).
    /// </summary>
    public class ImageCheckResult
    {
        public string URLForImage;
        public string URLForImageAbsolute;
        public long? ContentLength;
        public Stream Stream;
        public long width;
        public long height;
        public string Compression;
    }

    public partial class PageImagesChecker
    {
        public bool checkIfGifIsTooLarge(ImageCheckResult imageCheckResult)
        {
            return imageCheckResult.URLForImageAbsolute.ToLower().GetLast(4) == ".gif"
                || (imageCheckResult.Stream != null && HasSignature(imageCheckResult.Stream, 0, Encoding.ASCII.GetBytes("GIF8")));
        }

        public bool checkIfImageSpecificSize(ImageCheckResult imageCheckResult)
        {
            return imageCheckResult.ContentLength > Properties.Settings.Default.KBSizeToCheckfor * 1024L;
        }

        public bool checkIfImageHasNoCompression(ImageCheckResult imageCheckResult)
        {
            return imageCheckResult.Compression == CompressionMethod.NoCompression.ToString();
        }

        public bool checkIfImageMaxSize(ImageCheckResult imageCheckResult)
        {
            return imageCheckResult.height > Properties.Settings.Default.ImagesOverHeight
                || imageCheckResult.width > Properties.Settings.Default.ImagesOverWidth;
        }

        public bool contentIsAnImage(Stream stream)
        {
            try
            {
                new MagickImageInfo(stream);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                stream.Position = 0;
            }
        }

        public bool CanWeReadImage(Stream stream)
        {
            return stream.CanRead && stream.Length > 0;
        }

        public bool IsPng(Stream stream)
        {
            return HasSignature(stream, 0, 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A);
        }

        public bool IsBmp(Stream stream)
        {
            return HasSignature(stream, 0, Encoding.ASCII.GetBytes("BM"));
        }

        public bool IsJpeg(Stream stream)
        {
            return HasSignature(stream, 0, 0xFF, 0xD8, 0xFF);
        }

        public bool IsWebP(Stream stream)
        {
            return HasSignature(stream, 0, Encoding.ASCII.GetBytes("RIFF")) && HasSignature(stream, 8, Encoding.ASCII.GetBytes("WEBP"));
        }

        /// <summary>
        /// Copies the stream to a temporary file, deleted when closed, and returns it at position 0.
        /// </summary>
        public FileStream copyToTemporaryFile(Stream stream)
        {
            FileStream fileStream = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            stream.CopyTo(fileStream);
            fileStream.Position = 0;
            return fileStream;
        }

        /// <summary>
        /// Compares the bytes at offset with the signature, leaving the stream at position 0.
        /// </summary>
        private static bool HasSignature(Stream stream, int offset, params byte[] signature)
        {
            byte[] header = new byte[offset + signature.Length];
            stream.Position = 0;
            int read = stream.ReadAtLeast(header, header.Length, false);
            stream.Position = 0;
            return read == header.Length && header.Skip(offset).SequenceEqual(signature);
        }
    }
}
