// Stand-in for MahApps.Metro: message dialogs shown as a WPF MessageBox owned by the window.
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MetroDialogColorScheme { Theme, Accented, Inverted }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public static class DialogManager
    {
        public static Task ShowMessageAsync(this MetroWindow window, string title, string message)
        {
            MessageBox.Show(window, message, title);
            return Task.CompletedTask;
        }
    }
}
