/*
 * Holds the main window's per-run state: a cancellation source and token, completion flags for the
 * crawl and for the pass over cached pages, a crawled-page counter and a load flag.
 * CheckForInternetConnection probes a fixed endpoint and reports failure only through a modal
 * message box.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MahApps.Metro.Controls;
using System.Threading.Channels;
using System.Net.Http;
using System.Net;
using MahApps.Metro.Controls.Dialogs;
using System.Net.Mail;
using HtmlAgilityPack;

namespace bloated_image_finder_np
{
    //important also: there are multiple DataGrids that are all synced to the same data source, so if you add to one, they are all updated

    //there are three buttons that all do things slightly differently - main check website, and it has double function as the same button to stop checking, 2nd
    //button to check page history without checking site, and 3rd button to check current crawled website for problems again - the site will load from disk and not be re-crawled
    //initial var are set once the check completes so values are kept to reload the website and it will reload from disk if previously crawled

    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// A CancellationToken is a struct tied to the source it came from, so cancelling
        /// tokenSource2 reaches ct only if ct was taken from tokenSource2.Token.
        /// </summary>
        public CancellationTokenSource tokenSource2;
        public CancellationToken ct;
        public bool EndOfCheck;  //End of whole check
        public bool EndOfSecondaryCheck; //End of check on files caches by crawler
        public int PagesCrawledCounter;
        public bool LoadedMainWindow;

        /// <summary>
        /// Opens and immediately disposes a read on the probe address; any exception, including DNS
        /// failure, timeout or error status, shows the message box. It returns nothing, so callers
        /// cannot learn the outcome.
        /// </summary>
        public void CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://clients3.google.com/generate_204")) //we used to use google.com but every time we hit this every 30s it was caching a new version of IE in the corp network with each website we called
                    return;
            }
            catch
            { 
                System.Windows.MessageBox.Show("No internet avaialble. This program needs internet access to work and to check webistes - pleae connect and retry.", "No Internet", (System.Windows.MessageBoxButton.OK),System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
