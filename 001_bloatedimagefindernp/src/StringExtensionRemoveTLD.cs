using System;
using System.Linq;

namespace bloated_image_finder_np
{
    //removes x.co.uk to return x
    public static class StringExtensionRemoveTLD
    {
        /// <summary>
        /// Only the ending is removed, so "www.comet.com" gives "comet". A null source throws when
        /// EndsWith is called.
        /// </summary>
        public static string RemoveTLDandAnySubdomains(this string source)
        {
            if (source.EndsWith(".ac.uk"))
                source = source.Remove(source.Length - 6);
            else if (source.EndsWith(".co.uk"))
                source = source.Remove(source.Length - 6);
            else if (source.EndsWith(".com"))
                source = source.Remove(source.Length - 4);
            else if (source.EndsWith(".org.uk"))
                source = source.Remove(source.Length - 7);
            else if (source.EndsWith(".org"))
                source = source.Remove(source.Length - 4);
            else if (source.EndsWith(".net"))
                source = source.Remove(source.Length - 4);
            else if (source.EndsWith(".ca"))
                source = source.Remove(source.Length - 3);

            if (source.Contains("www."))
                source = source.Replace("www.", "");
            return source;
        }
    }
}
