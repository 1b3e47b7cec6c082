using System;
using System.Linq;

namespace bloated_image_finder_np
{
    //removes x.co.uk to return x
    public static class StringExtensionRemoveTLD
    {
        /// <summary>
        /// The order of tests decides the result: ".co.uk" is tried before ".com", and ".com"
        /// before ".org.uk". A null source throws when Contains is called.
        /// </summary>
        public static string RemoveTLDandAnySubdomains(this string source)
        {
            if (source.Contains(".ac.uk"))
                source = source.Replace(".ac.uk", "");
            else if (source.Contains(".co.uk"))
                source = source.Replace(".co.uk", "");
            else if (source.Contains(".com"))
                source = source.Replace(".com", "");
            else if (source.Contains(".org.uk"))
                source = source.Replace(".org.uk", "");
            else if (source.Contains(".org"))
                source = source.Replace(".org", "");
            else if (source.Contains(".net"))
                source = source.Replace(".net", "");
            else if (source.Contains(".ca"))
                source = source.Replace(".ca", "");

            if (source.Contains("www."))
                source = source.Replace("www.", "");
            return source;
        }
    }
}
