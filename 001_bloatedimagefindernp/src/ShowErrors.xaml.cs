/*
 * Partial error-list window holding an untyped reference back to the main window.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace bloated_image_finder_np
{
    /// <summary>
    /// Interaction logic for ShowErrors.xaml
    /// </summary>
    public partial class ShowErrors : MetroWindow
    {
        /// <summary>
        /// Typed as object, so members of the main window need a cast before use.
        /// </summary>
        public object _mainWindow;
    }
}
