/*
 * Shows a list of error strings, one per line, in a modal dialog centred on the application's main
 * window. The constructor itself calls ShowDialog and so blocks until the user closes the window;
 * any exception from setting the owner or showing is swallowed.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace website_error_finder {
    public partial class ShowErrors : MetroWindow {
        public object _mainWindow;

        public ShowErrors(dynamic mainWindow, List<string> ErrorsToShow) {
            InitializeComponent();
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            ErrorToShowLabel.Text = string.Join(Environment.NewLine, ErrorsToShow);

            try {
                Owner = Window.GetWindow(mainWindow);
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                this.ShowDialog();
            } catch {

            }


        }


        private void button_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
