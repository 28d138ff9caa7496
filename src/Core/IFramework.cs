namespace Core
{
  /// <summary>
  /// Среда выполнения, которую установщик ставит, если её нет
  /// </summary>
  public interface IFramework
  {
    string Text { get; }
    bool IsInstalled { get; }
  }
}
