/*
 * Runs a website crawl from a WPF window: the start handler checks the entered address, saves the
 * option settings, then starts a pool of worker tasks that share one queue of pages to check, a
 * supervisor task that waits for them, and a timer task that updates the counters. Workers pass
 * each page to Checker.PerformCheckOnURL, queue links not seen before and insert each problem
 * found at the top of ResultsGrid. One cancellation source stops all three kinds of task. Other
 * handlers stop a run, open result links, export the grid to CSV and open the settings windows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using HtmlAgilityPack;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using website_error_finder.Properties;
using Application = System.Windows.Application;

namespace website_error_finder
{
    public partial class MainWindow : MetroWindow
    {

        /// <summary>
        /// Token taken from tokenSource at the start of each run; the tasks read tokenSource
        /// directly rather than this copy.
        /// </summary>
        public CancellationToken ct;
        /// <summary>
        /// Replaced at every start, so a stop cancels only the current run; the initial instance
        /// lets Stop be clicked before any run without a null reference.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Set by the supervisor task once every worker has finished or a stop was requested; the
        /// timer task also polls it to know when to quit.
        /// </summary>
        public bool EndOfCheck = false;
        public bool EndOfSecondaryCheck = false;
        public bool LoadedMainWindow = true;
        /// <summary>
        /// Pages checked in the current run, shared by all workers and read by the timer task for
        /// the "Pages crawled" label.
        /// </summary>
        public int PagesCrawledCounter=0;
        public MainWindow()
        {
            // Settings are loaded after InitializeComponent because they are written into controls
            // it creates.
            InitializeComponent();
            LoadRemembers();
            // Returns at once; the connectivity check runs on a background task and reports
            // failure through a dialog.
            CheckForInternetConnection();
            IntroWindow i = new IntroWindow();
            i.IntroBrowser.Navigate("https://intro-pages.example/free-software/intro-page?software=website-error-finder");
            i.Show();
            // The main window is hidden while the intro window is shown.
            Application.Current.MainWindow.Hide();

        }

        private void LoadRemembers()
        {
            // Restores the last run's choices from the saved user settings; Start_Click writes
            // them back.
            OnlyShowEachErrorOnceEvenIfItsOnMultiplePagesRadioButton.IsChecked = Settings.Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages;
            ShowSameErrorMulipleTimesIfItsOnMultiplePagesRadioButton.IsChecked = Settings.Default.ShowSameErrorMulipleTimesIfItsOnMultiplePages;
            CheckForBrokenCSS.IsChecked = Settings.Default.CheckForBrokenCSS;
            CheckForBrokenImages.IsChecked = Settings.Default.CheckForBrokenImages;
            CheckForBrokenJavaScriptFiles.IsChecked = Settings.Default.CheckForBrokenJavaScript;
            CheckForBrokenPages.IsChecked = Settings.Default.CheckForBrokenPages;
            CheckForCommonErrorsOnPage.IsChecked = Settings.Default.CheckForCommonErrorsOnPage;
            WebsiteURLTextBox.Text = Settings.Default.LastWebsiteEntered;

        }

        public void CheckForInternetConnection()
        {
            // Runs off the UI thread because the download blocks; UI work from inside it has to go
            // through the dispatcher.
            Task.Run(() =>
            {
                // Sleeps at least one second, then keeps waiting while LoadedMainWindow is false,
                // so the check starts only once that flag is true.
                do
                {
                    Thread.Sleep(1000);
                } while (LoadedMainWindow == false);


                try
                {
                    using (var client = new WebClient())
                    {
                        var html = client.DownloadString("http://www.bing.com");

                        // A non-empty page counts as connected; an empty page ends the task with
                        // no message, since only an exception leads to the dialog.
                        if (html.Length > 0)
                        {
                            return;
                        }
                    }
                }
                catch (WebException)
                {
                    // The dialog is shown through the dispatcher because this code runs on a pool
                    // thread and the window belongs to the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                        {

                            MetroWindow mainWindow = Application.Current.MainWindow as MetroWindow;

                            mainWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Inverted;
                            DialogManager.ShowMessageAsync(mainWindow, "error",
                                "Internet connection must be present");
                        }
                    );
                }
                catch (Exception)

                {
                    // Any other failure, such as a name-resolution or I/O error not wrapped as a
                    // WebException, gets the same message.
                    Application.Current.Dispatcher.Invoke(() =>
                        {
                            MetroWindow mainWindow = Application.Current.MainWindow as MetroWindow;

                            mainWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Inverted;
                            DialogManager.ShowMessageAsync(mainWindow, "error",
                                "Internet connection must be present");
                        }
                    );


                }

            });
        }

        private void StopCheck(object sender, RoutedEventArgs e)
        {

            // Cancellation only sets a flag: each worker sees it at the top of its next loop, so a
            // page already being checked finishes first.
            Logger.AddToActivityLog("Tasks stopped by user");
            Logger.LoggerOn = false;
            tokenSource.Cancel();
            GUIManager.EnableGUIForRun();
        }

        private void exitThis(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void WebsiteURLTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Saved on every key release, so the last address is kept even if no check is started.
            Settings.Default.LastWebsiteEntered = WebsiteURLTextBox.Text;
            Settings.Default.Save();
        }

        private void showCrawlSettings(object sender, RoutedEventArgs e)
        {
            new CrawlSettings(this);
        }

        private void IdUnselect(object sender, RoutedEventArgs e)
        {
            ResultsGrid.UnselectAllCells();
            ResultsGrid.Items.Refresh();
        }

        private void DG_Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Opens the clicked result URL through the shell, which normally means the default
                // browser; any failure, such as a malformed address, is ignored.
                Process.Start(new ProcessStartInfo(((Hyperlink)e.OriginalSource).NavigateUri.ToString()) { UseShellExecute = true });
                ResultsGrid.UnselectAllCells();
                ResultsGrid.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }
        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // Set of every link already queued in this run, shared by the workers; it keeps a page
            // from being checked twice.
            ConcurrentBag<string> URLsWeKnowAbout = new ConcurrentBag<string>();
            EndOfCheck = false;
            // Counters, results and the download cache are reset before the new token source is
            // made, so a new run starts from zero.
            ResultsGrid.Items.Clear();
            PagesCrawledCounter = 0;
            DataHolder.ErrorsFound = 0;
            DataHolder.FilesLoaded = 0;
            DataHolder.DownloadCache.Clear();
            List<URLsToCheckObject> UrlsToCrawl = new List<URLsToCheckObject>();
            tokenSource = new CancellationTokenSource();
            ct = tokenSource.Token;
            string host = "";
            if (!WebsiteURLTextBox.Text.ToLower().StartsWith("http"))
            {
                WebsiteURLTextBox.Text = "http://" + WebsiteURLTextBox.Text;
            }
            try
            {
                host = new Uri(WebsiteURLTextBox.Text).Host;
            }
            catch
            {
                new ShowErrors(this, new List<string>() { "This does not look like a full valid URL", "For example http://www.test.com" });
                return;
            }

            try
            {
                // Only checks that the host resolves; an exception here stops the run before any
                // settings are saved or the GUI is disabled.
                System.Net.Dns.GetHostEntry(host);
            }
            catch (Exception)
            {
                new ShowErrors(this, new List<string>() { "DNS error - this does not appear to be a valid domain name", "For example http://www.test.com" });
                return;
            }

            Settings.Default.OnlyShowEachErrorOnceEvenIfItsOnMultiplePages = (bool)OnlyShowEachErrorOnceEvenIfItsOnMultiplePagesRadioButton.IsChecked;
            Settings.Default.ShowSameErrorMulipleTimesIfItsOnMultiplePages = (bool)ShowSameErrorMulipleTimesIfItsOnMultiplePagesRadioButton.IsChecked;
            Settings.Default.CheckForBrokenCSS = (bool)CheckForBrokenCSS.IsChecked;
            Settings.Default.CheckForBrokenImages = (bool)CheckForBrokenImages.IsChecked;
            Settings.Default.CheckForBrokenJavaScript = (bool)CheckForBrokenJavaScriptFiles.IsChecked;
            Settings.Default.CheckForBrokenPages = (bool)CheckForBrokenPages.IsChecked;
            Settings.Default.CheckForCommonErrorsOnPage = (bool)CheckForCommonErrorsOnPage.IsChecked;
            Settings.Default.LastWebsiteEntered = WebsiteURLTextBox.Text;
            Settings.Default.Save();

            GUIManager.DisableUnusedGUIForRun();

            UrlsToCrawl.Add(new URLsToCheckObject { URLAddress = WebsiteURLTextBox.Text, Host = host });
            // One trailing slash is removed so the start address matches how found links are
            // normalised below.
            if (WebsiteURLTextBox.Text.EndsWith("/"))
            {
                WebsiteURLTextBox.Text = WebsiteURLTextBox.Text.Substring(0, WebsiteURLTextBox.Text.Length - 1);
            }

            string websiteAddress = WebsiteURLTextBox.Text;
            // Both the form without and with a slash are marked as known, so links back to the
            // home page do not queue it again.
            URLsWeKnowAbout.Add(WebsiteURLTextBox.Text);
            URLsWeKnowAbout.Add(WebsiteURLTextBox.Text + "/");
            // The supervisor task starts the workers and waits for them, keeping the UI thread
            // free.
            Task.Run(() =>
            {

                List<URLsToCheckObject> UrlsToCrawl = new List<URLsToCheckObject>();
                UrlsToCrawl.Add(new URLsToCheckObject { URLAddress = websiteAddress, Host = host });
                List<Task> listOfTasks = new List<Task>();
                // Settings.Default.ConcurrentRequestTaskCount sets the worker count; with 0, no
                // worker starts and the run ends almost at once.
                for (int j = 0; j < Settings.Default.ConcurrentRequestTaskCount; j++)
                {
                    // LongRunning is used because each worker blocks with Thread.Sleep and
                    // synchronous checks for the whole run.
                    Task currentTask = Task.Factory.StartNew(() =>
                    {
                        // The retry count is reset after each successful take, so each worker
                        // tolerates six empty polls in a row.
                        int retriesSoFar = 0;
                        while (true)
                        {
                            // Each worker logs and re-enables the GUI by itself when stopped, so
                            // with several workers these steps run once per worker.
                            if (tokenSource.IsCancellationRequested == true)
                            {
                                Logger.AddToActivityLog("Tasks stopped by user.");
                                GUIManager.EnableGUIForRun();
                                Logger.LoggerOn = false;
                                return;
                            }



                            URLsToCheckObject UrlToCheck = null;
                            lock (UrlsToCrawl)
                            {
                                try
                                {
                                    // First throws on an empty list, and the catch turns that into
                                    // a timed retry; the take and remove happen under one lock so
                                    // two workers never get the same URL.
                                    UrlToCheck = UrlsToCrawl.First();
                                    UrlsToCrawl.RemoveAt(0);
                                    retriesSoFar = 0;
                                }
                                catch
                                {
                                    // Trace: the counter goes 1 to 6 over six empty polls with a
                                    // 500 ms sleep after each; the seventh empty poll breaks out
                                    // of the loop and that worker's task completes.
                                    if (retriesSoFar < 6)
                                    {
                                        retriesSoFar++;
                                        Thread.Sleep(500);
                                        continue;
                                    }
                                    else break;
                                }

                            }

                            // Work past this point is done outside the queue lock, so other
                            // workers can take URLs during the check.
                            Logger.AddToActivityLog("Checking " + UrlToCheck.URLAddress + "....");
                            URLCheckResultObject result = new Checker().PerformCheckOnURL(UrlToCheck, this);
                            // The counter is incremented atomically from several workers; its new
                            // value also becomes the result's URLID.
                            result.URLID = Interlocked.Increment(ref PagesCrawledCounter);

                            // A null list means the check found no links to follow, for example a
                            // page that failed to load.
                            if (result.NewListOFURLSToCheck != null)
                            {

                                foreach (LinkObject o in result.NewListOFURLSToCheck)
                                {
                                    string linkURL = o.destinationURL;

                                    if (linkURL.EndsWith("/"))
                                    {
                                        linkURL = linkURL.Substring(0, linkURL.Length - 1);
                                    }


                                    // Contains and Add are two separate steps on the bag, so they
                                    // are taken under one lock; otherwise two workers finding the
                                    // same link at once could both pass the test and queue it twice.
                                    lock (URLsWeKnowAbout)
                                    if (URLsWeKnowAbout.Contains(linkURL) == false)
                                    {

                                        // The queue lock is taken inside the known-set lock;
                                        // keeping this order in every place avoids deadlock
                                        // between the two locks.
                                        URLsWeKnowAbout.Add(linkURL);
                                        lock (UrlsToCrawl)
                                        {
                                            UrlsToCrawl.Add(new URLsToCheckObject
                                            { URLAddress = linkURL, Host = host });
                                        }
                                    }
                                }

                            }

                            // Errors are inserted at index 0 through the dispatcher, since
                            // ResultsGrid is owned by the UI thread; the newest problem shows
                            // first.
                            foreach (PageProblem PageProblem in result.Errors)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    ResultsGrid.Items.Insert(0, PageProblem);
                                    ResultsGrid.Items.Refresh();

                                });
                            }

                        }
                    }, TaskCreationOptions.LongRunning);



                    listOfTasks.Add(currentTask);
                    // Workers start 100 ms apart, giving the first ones time to add links before
                    // the others find the queue empty.
                    Thread.Sleep(100);



                }




                // Polls every 100 ms until all worker tasks have completed or a stop is requested,
                // then sets EndOfCheck for the timer task.
                while (EndOfCheck == false)
                {
                    Thread.Sleep(100);

                    bool sectionend = true;

                    foreach (Task task in listOfTasks)
                    {
                        if (task.IsCompleted == false)
                        {
                            sectionend = false;
                            break;
                        }
                    }

                    if (tokenSource.IsCancellationRequested == true)
                    {
                        sectionend = true;
                    }





                    EndOfCheck = sectionend;
                }
                // The log message tells a user stop apart from a crawl that ran out of links.
                if (tokenSource.IsCancellationRequested == true)
                {
                    Logger.AddToActivityLog("Task stopped by user.");
                }
                else
                {
                    Logger.AddToActivityLog("Search complete.");
                }

                // The GUI is re-enabled on both paths, after a finished crawl or a stop.
                GUIManager.EnableGUIForRun();



            }, tokenSource.Token);


            // The timer task refreshes the counters every 500 ms until a stop or EndOfCheck, then
            // returns without a final refresh.
            Task.Run(() =>
            {
                DateTime WhenStarted = DateTime.UtcNow;
                while (true)
                {
                    Thread.Sleep(500);
                    if (tokenSource.IsCancellationRequested == true)
                    {
                        Logger.AddToActivityLog("Tasks stopped by user.");
                        return;
                    }
                    if (EndOfCheck == true)
                    {

                        Logger.AddToActivityLog("Crawl complete.");
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Elapsed time is measured in UTC so clock changes during the run do not
                        // change it.
                        var span = DateTime.UtcNow - WhenStarted;

                        string h = span.Hours.ToString();
                        string m = span.Minutes.ToString();
                        string s = span.Seconds.ToString();
                        // Each part is padded to two digits; for example 1 hour, 5 minutes, 9
                        // seconds shows as 01:05:09.
                        if (h.Length == 1)
                            h = "0" + h;

                        if (m.Length == 1)
                            m = "0" + m;
                        if (s.Length == 1)
                            s = "0" + s;
                        // These counters are written by the workers and by other classes and are
                        // only read here for display.
                        PagesCrawled.Content = "Pages crawled: " + PagesCrawledCounter.ToString();

                        ImagesFoundCounterLabel.Content =   "Errors found: " + DataHolder.ErrorsFound.ToString();
                        FilesLoadedLabel.Content = "Files (css,img,js) loaded: " + DataHolder.FilesLoaded.ToString();
                        RunDuration.Content = string.Format("Run duration: {0}:{1}:{2}", h, m, s);


                    });

                }
            }, tokenSource.Token);

        }




        /// <summary>
        /// Does the same as StopCheck; the two handlers are separate entry points for the stop
        /// action.
        /// </summary>
        private void StopCheckButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.AddToActivityLog("Tasks stopped by user");
            Logger.LoggerOn = false;
            tokenSource.Cancel();
            GUIManager.EnableGUIForRun();

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With an empty grid, the user gets a message and no file dialog opens.
            if (ResultsGrid.Items.Count == 0)
            {
                new ShowErrors(this, new List<string>() { "There are no results to export" });

                return;
            }

            // Text values are quoted, with their own quotes doubled, so a comma in a URL or issue
            // text stays in its column.
            String textToExport = "\"ID\",\"Page URL\",\"Resource URL\",\"Issue\"\r\n";
            // Rows are written in grid order, which is newest first because results are inserted
            // at the top.
            foreach (PageProblem p in ResultsGrid.Items)
            {
                textToExport = textToExport + p.ErrorId.ToString() + ",\"" + p.URLAddress.Replace("\"", "\"\"") + "\",\"" + p.URLForResource.Replace("\"", "\"\"") + "\",\"" + p.Issue.Replace("\"", "\"\"") + "\"\r\n";

            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = "Results"; // Default file name  
            sfd.DefaultExt = ".csv"; // Default file extension  
            sfd.Filter = "Comma Separated Values (.csv)|*csv"; // Filter files by extension  

            // Show save file dialog  
            Nullable<bool> result = sfd.ShowDialog();

            // Process save file dialog box results  
            if (result == true)
            {
                // WriteAllText replaces any existing file at the chosen path.
                System.IO.File.WriteAllText(sfd.FileName, textToExport);

            }


        }

        private void editCommonErrorStrings(object sender, RoutedEventArgs e)
        {
            // The window gets this MainWindow as its constructor argument, as CrawlSettings does
            // above.
            new CommonErrorStrings(this);
        }
    }

}
