/*
 * Holds the main window's per-run state: a cancellation source and token, completion flags for the
 * crawl and for the pass over cached pages, a crawled-page counter and a load flag.
 * CheckForInternetConnection probes a fixed endpoint and reports failure only through a modal
 * message box.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
using bloated_image_finder_np.Properties;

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
        /// tokenSource reaches ct only if ct was taken from tokenSource.Token.
        /// </summary>
        public CancellationTokenSource tokenSource;
        public CancellationToken ct;
        public bool EndOfCheck;  //End of whole check
        public bool EndOfSecondaryCheck; //End of check on files caches by crawler
        public int PagesCrawledCounter;
        public bool LoadedMainWindow;

        public MainWindow()
        {
            InitializeComponent();
            Logger.ActivityLogList = new BlockingCollection<LoggerEntry>();
            DataHolder.ImageDownloadCache = new List<KeyValuePair<string, Stream>>();
            GUIManager.LockGUI = new object();
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            EndOfCheck = true; // no check is running yet
            LoadRemembers();
            LoadedMainWindow = true;
            CheckForInternetConnection();
        }

        private void LoadRemembers()
        {
            URLForMainSearch.Text = Settings.Default.LastWebsiteEntered;
            CheckForLargeFormats.IsChecked = Settings.Default.CheckForLargeFormats;
            CheckForImagesAboveSize.IsChecked = Settings.Default.CheckForImagesAboveSize;
            CheckForImagesNotUsingCompression.IsChecked = Settings.Default.CheckForImagesNotUsingCompression;
            CheckForImagesWithMoreThanPixels.IsChecked = Settings.Default.CheckForImagesWithMoreThanPixels;
            OnlyShowEachImageOnceEvenIfItsOnMultiplePagesRadioButton.IsChecked = Settings.Default.OnlyShowEachImageOnceEvenIfItsOnMultiplePages;
            ShowSameImageMulipleTimesIfItsOnMultiplePagesRadioButton.IsChecked = Settings.Default.ShowSameImageMulipleTimesIfItsOnMultiplePages;
        }

        private void buttonCrawlSettings_Click(object sender, RoutedEventArgs e)
        {
            new CrawlSettings(this);
        }

        private void buttonShowHistoryList_Click(object sender, RoutedEventArgs e)
        {
            new ShowErrors(this, Logger.ActivityLogList.Select(l => l.EventTime + " " + l.EventMessage).ToList());
        }

        private void buttonShowErrorListInNewWindow_Click(object sender, RoutedEventArgs e)
        {
            new ShowErrors(this, ResultsGrid.Items.Cast<ImageProblem>().Select(p => p.URLAddress + " - " + p.URLForImage + " - " + p.Issue).ToList());
        }

        /// <summary>
        /// Starts a check of the site; while one runs the same button stops it.
        /// </summary>
        private void ButtonCheckWebsite_Click(object sender, RoutedEventArgs e)
        {
            if (!EndOfCheck)
            {
                Logger.AddToActivityLog("Tasks stopped by user");
                tokenSource.Cancel();
                return;
            }

            string host = "";
            if (!URLForMainSearch.Text.ToLower().StartsWith("http"))
            {
                URLForMainSearch.Text = "http://" + URLForMainSearch.Text;
            }
            try
            {
                host = new Uri(URLForMainSearch.Text).Host;
            }
            catch
            {
                new ShowErrors(this, new List<string>() { "This does not look like a full valid URL", "For example http://www.test.com" });
                return;
            }
            try
            {
                Dns.GetHostEntry(host);
            }
            catch (Exception)
            {
                new ShowErrors(this, new List<string>() { "DNS error - this does not appear to be a valid domain name", "For example http://www.test.com" });
                return;
            }

            Settings.Default.CheckForLargeFormats = (bool)CheckForLargeFormats.IsChecked;
            Settings.Default.CheckForImagesAboveSize = (bool)CheckForImagesAboveSize.IsChecked;
            Settings.Default.CheckForImagesNotUsingCompression = (bool)CheckForImagesNotUsingCompression.IsChecked;
            Settings.Default.CheckForImagesWithMoreThanPixels = (bool)CheckForImagesWithMoreThanPixels.IsChecked;
            Settings.Default.OnlyShowEachImageOnceEvenIfItsOnMultiplePages = (bool)OnlyShowEachImageOnceEvenIfItsOnMultiplePagesRadioButton.IsChecked;
            Settings.Default.ShowSameImageMulipleTimesIfItsOnMultiplePages = (bool)ShowSameImageMulipleTimesIfItsOnMultiplePagesRadioButton.IsChecked;
            Settings.Default.LastWebsiteEntered = URLForMainSearch.Text;
            Settings.Default.Save();

            // The image cache is kept, so a second check of the same site reuses downloaded images.
            EndOfCheck = false;
            ResultsGrid.Items.Clear();
            PagesCrawledCounter = 0;
            DataHolder.ImagesFound = 0;
            DataHolder.ImageProblemsFound = 0;
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            GUIManager.DisableUnusedGUIForRun();
            ButtonCheckWebsite.IsEnabled = true;
            ButtonCheckWebsite.Content = "Stop checking";
            Logger.AddToActivityLog("Starting checks...");

            string websiteAddress = URLForMainSearch.Text;
            bool onlyShowEachImageOnce = Settings.Default.OnlyShowEachImageOnceEvenIfItsOnMultiplePages;
            ConcurrentBag<string> URLsWeKnowAbout = new ConcurrentBag<string>() { websiteAddress.TrimEnd('/'), websiteAddress.TrimEnd('/') + "/" };
            List<URLsToCheckObject> UrlsToCrawl = new List<URLsToCheckObject>() { new URLsToCheckObject { URLAddress = websiteAddress, Host = host } };
            DateTime WhenStarted = DateTime.UtcNow;

            Task.Run(() =>
            {
                List<Task> listOfTasks = new List<Task>();
                for (int j = 0; j < Settings.Default.ConcurrentRequestTaskCount; j++)
                {
                    listOfTasks.Add(Task.Factory.StartNew(() =>
                    {
                        // An empty queue is polled up to six times in a row, half a second apart,
                        // since other workers may still add the links of pages they are fetching.
                        int retriesSoFar = 0;
                        while (!ct.IsCancellationRequested)
                        {
                            URLsToCheckObject UrlToCheck = null;
                            lock (UrlsToCrawl)
                            {
                                if (UrlsToCrawl.Count > 0)
                                {
                                    UrlToCheck = UrlsToCrawl[0];
                                    UrlsToCrawl.RemoveAt(0);
                                    retriesSoFar = 0;
                                }
                            }
                            if (UrlToCheck == null)
                            {
                                if (retriesSoFar++ < 6)
                                {
                                    Thread.Sleep(500);
                                    continue;
                                }
                                break;
                            }

                            while (!CrawlConnectionManager.CanWeSentRequestYet())
                                Thread.Sleep(100);
                            Logger.AddToActivityLog("Checking " + UrlToCheck.URLAddress + "....");
                            URLCheckResultObject result = new Checker().PerformCheckOnURL(UrlToCheck, this);
                            CrawlConnectionManager.LastConnectionTimeForCrawl = DateTime.Now;
                            Interlocked.Increment(ref PagesCrawledCounter);

                            if (result.NewListOFURLSToCheck != null)
                            {
                                foreach (LinkObject link in result.NewListOFURLSToCheck)
                                {
                                    string linkURL = link.destinationURL.TrimEnd('/');
                                    // Test and add under one lock, so two workers cannot both queue a link.
                                    lock (URLsWeKnowAbout)
                                    if (!URLsWeKnowAbout.Contains(linkURL))
                                    {
                                        URLsWeKnowAbout.Add(linkURL);
                                        lock (UrlsToCrawl)
                                            UrlsToCrawl.Add(new URLsToCheckObject { URLAddress = linkURL, Host = host });
                                    }
                                }
                            }

                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                foreach (ImageProblem problem in result.ImageProblems)
                                {
                                    if (onlyShowEachImageOnce && ResultsGrid.Items.Cast<ImageProblem>().Any(p => p.URLForImage == problem.URLForImage && p.Issue == problem.Issue))
                                        continue;
                                    ResultsGrid.Items.Insert(0, problem);
                                }
                            });
                        }
                    }, TaskCreationOptions.LongRunning));
                    Thread.Sleep(100);
                }

                Task.WaitAll(listOfTasks.ToArray());
                EndOfCheck = true;
                Logger.AddToActivityLog(ct.IsCancellationRequested ? "Task stopped by user." : "Search complete.");
                GUIManager.EnableGUIForRun();
                System.Windows.Application.Current.Dispatcher.Invoke(() => ButtonCheckWebsite.Content = "Check website");
            });

            // Refreshes the counters and run duration every half second, and once more at the end.
            Task.Run(() =>
            {
                bool finished;
                do
                {
                    finished = EndOfCheck;
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        PagesCrawled.Content = "Pages crawled: " + PagesCrawledCounter;
                        ImagesFoundCounterLabel.Content = "Images found: " + DataHolder.ImagesFound;
                        ProblemsFoundLabel.Content = "Problems found: " + DataHolder.ImageProblemsFound;
                        RunDuration.Content = "Run duration: " + (DateTime.UtcNow - WhenStarted).ToString(@"hh\:mm\:ss");
                    });
                    Thread.Sleep(500);
                } while (!finished);
            });
        }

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
