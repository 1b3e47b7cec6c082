/*
 * Adds GetLast, which returns the last tail_length characters of a string.
 */
namespace bloated_image_finder_np
{
    public static class StringExtension
    {
        /// <summary>
        /// "image.jpeg".GetLast(4) returns "jpeg"; a tail at least as long as the string returns it
        /// whole, and a negative tail makes Substring throw.
        /// </summary>
        public static string GetLast(this string source, int tail_length)
        {
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }
    }
}
