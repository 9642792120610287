// Stand-in for the vision framework UI's message boxes (VisionCommonUI): real WPF MessageBox calls.
using System.Linq;
using System.Windows;

namespace VisionCommonUI
{
    public static class MessageBoxUtil
    {
        public static void ShowMessageBoxOk(string message)
        {
            Show(MainWindow(), message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowMessageBoxWarning(string message)
        {
            Show(MainWindow(), message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void ShowMessageBoxError(string message)
        {
            Show(MainWindow(), message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>Yes/No question; returns the button the user pressed.</summary>
        public static MessageBoxResult ShowMessageBoxQuestion(string message)
        {
            return Show(MainWindow(), message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>Error box owned by the active window (the dialog in use), so it stays over that dialog.</summary>
        public static void ShowDialogMessageBoxError(string message)
        {
            Window owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? MainWindow();
            Show(owner, message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static Window MainWindow()
        {
            return Application.Current?.MainWindow;
        }

        private static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return owner != null && owner.IsVisible
                ? MessageBox.Show(owner, message, caption, button, image)
                : MessageBox.Show(message, caption, button, image);
        }
    }
}
