/*
 * Partial error-list window holding an untyped reference back to the main window.
 */
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Modal: the constructor returns once the user has closed the list.
        /// </summary>
        public ShowErrors(dynamic mainWindow, List<string> ErrorsToShow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            ErrorToShowLabel.Text = string.Join(Environment.NewLine, ErrorsToShow);

            try
            {
                Owner = Window.GetWindow(mainWindow);
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.ShowDialog();
            }
            catch
            {
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
