/*
 * Borderless fixed-width window that shows one Page at a time and lets the current page refuse to
 * close.
 */
using System.ComponentModel;
using System.Windows;

namespace Album
{
  /// <summary>
  /// Окно без рамки, в котором страницы сменяют друг друга
  /// </summary>
  public class AlbumWindow : Window
  {
    Page Current;

    public AlbumWindow()
    {
      Width = 520;
      SizeToContent = SizeToContent.Height;
      ResizeMode = ResizeMode.NoResize;
      WindowStyle = WindowStyle.None;
      WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    public void Open(Page page)
    {
      Current = page;
      // Set before OnStart, because pages read Wnd there to hand it to their header.
      page.Wnd = this;
      Content = page;
      page.OnStart();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Without an opened page the window always closes.
      e.Cancel = Current != null && !Current.OnClosed();
      base.OnClosing(e);
    }
  }
}
