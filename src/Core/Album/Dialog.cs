/*
 * Shows an error message box, owned by the given window, with only an OK button.
 */
using System.Windows;

namespace Album
{
  public static class Dialog
  {
    public static void Error(Window window, string message, string header)
    {
      MessageBox.Show(window, message, header, MessageBoxButton.OK, MessageBoxImage.Error);
    }
  }
}
