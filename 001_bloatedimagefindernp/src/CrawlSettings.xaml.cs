/*
 * Partial settings window that keeps a reference back to the main window.
 */
using MahApps.Metro;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace bloated_image_finder_np
{
    public partial class CrawlSettings : MetroWindow
    {
        /// <summary>
        /// Assigned from outside so the settings window can reach the main window's members.
        /// </summary>
        public MainWindow _mainWindow;
    }

}
