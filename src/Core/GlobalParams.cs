using System;
using Utilities;
using Utilities.JSon;

namespace Core
{
  /// <summary>
  /// Глобальные параметры и методы установщика
  /// </summary>
  public static class GlobalParams
  {
    /// <summary>
    /// Отчёт об установке
    /// </summary>
    public static Report Report { get; private set; } = null;

    /// <summary>
    /// Задать URL отчёта
    /// </summary>
    /// <param name="url">Исправный URL или пустая строка, в противном случае отчёт не будет формироваться</param>
    public static void DefineReport(string url)
    {
      try {
        // An unparsable URL leaves Report unchanged and adds nothing to PostProcess.
        Report = new Report(new Uri(url));
        // Each successful call adds another report, so calling twice leaves both in PostProcess.
        PostProcess.Add(Report);
      } catch (UriFormatException) { }
    }

    /// <summary>
    /// Задать URL отчёта, если он не был определён ранее
    /// </summary>
    /// <param name="url">Url отчёта</param>
    public static void DefineReportOnce(string url)
    {
      // Unlike DefineReport, this does nothing once a report exists.
      if (Report == null && !string.IsNullOrEmpty(url))
        DefineReport(url);
    }

    /// <summary>
    /// Заглушка, на случай, если Report не определён
    /// </summary>
    public static void SetReportValue(string key, Value value)
    {
      // Values are dropped while no report is defined.
      Report?.Set(key, value);
    }
    public static void SetInstallReport(bool installed)
    {
      SetReportValue("application:installed", new Value(installed));
    }

    /// <summary>
    /// Список постобработки установки
    /// </summary>
    public static WorkList PostProcess { get; } = new WorkList();
  }
}
