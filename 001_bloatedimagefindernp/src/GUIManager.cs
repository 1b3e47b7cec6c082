/*
 * Toggles the same five main-window controls off for a run and back on afterwards, marshalling the
 * change onto the UI thread.
 */
using System.Windows;

namespace bloated_image_finder_np
{
    public static class GUIManager
    {
        public static object LockGUI;

        /// <summary>
        /// Application.Current.MainWindow is cast to MainWindow, so this throws
        /// InvalidCastException if the app's main window is some other type at the time of the
        /// call.
        /// </summary>
        public static void DisableUnusedGUIForRun()
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            // Dispatcher.Invoke runs the change on the UI thread and blocks the caller until it
            // finishes, so this can be called from a worker thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                mainWindow.buttonCrawlSettings.IsEnabled = false;
                mainWindow.buttonShowHistoryList.IsEnabled = false;
                mainWindow.ButtonCheckWebsite.IsEnabled = false;
                mainWindow.buttonShowErrorListInNewWindow.IsEnabled = false;
                mainWindow.URLForMainSearch.IsEnabled = false;
            });

        }

        /// <summary>
        /// Must touch the same controls as DisableUnusedGUIForRun, or a control disabled for a run
        /// stays disabled.
        /// </summary>
        public static void EnableGUIForRun()
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            Application.Current.Dispatcher.Invoke(() =>
            {
                mainWindow.buttonCrawlSettings.IsEnabled = true;
                mainWindow.buttonShowHistoryList.IsEnabled = true;
                mainWindow.ButtonCheckWebsite.IsEnabled = true;
                mainWindow.buttonShowErrorListInNewWindow.IsEnabled = true;
                mainWindow.URLForMainSearch.IsEnabled = true;
            });
        }
    }
}
