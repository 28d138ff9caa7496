using System.Windows.Controls;

namespace Album
{
  /// <summary>
  /// Страница окна установщика
  /// </summary>
  public class Page : UserControl
  {
    public AlbumWindow Wnd { get; set; }

    /// <summary>
    /// Вызывается, когда окно открывает страницу
    /// </summary>
    public virtual void OnStart() { }

    /// <summary>
    /// Можно ли закрыть окно, пока открыта эта страница
    /// </summary>
    public virtual bool OnClosed()
    {
      return true;
    }
  }
}
