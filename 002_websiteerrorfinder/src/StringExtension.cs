/*
 * Adds a string extension that returns the last tail_length characters, or the whole string if it
 * is shorter.
 */
namespace website_error_finder
{
    public static class StringExtension
    {
        public static string GetLast(this string source, int tail_length)
        {
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }
    }
}
