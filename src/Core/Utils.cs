using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows;
using Utilities;
using Utilities.JSon;

namespace Core
{
  /// <summary>
  /// Общие методы установщика
  /// </summary>
  public static class Utils
  {
    public delegate void UnpackingHandle(int current, int total);

    public class UnpackException : Exception
    {
      public UnpackException(string message) : base(message) { }
    }

    /// <summary>
    /// Идентификатор партнёра из имени файла установщика, например 1234 из Setup_1234.exe; null, если его нет
    /// </summary>
    public static string GetApidFromFileName()
    {
      string name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location ?? "");
      Match m = Regex.Match(name, @"_(\d+)");
      return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>
    /// URL с идентификатором партнёра в параметре запроса ap, если он задан
    /// </summary>
    public static Uri MakeUri(string url, string ap)
    {
      var builder = new UriBuilder(url);
      if (!string.IsNullOrEmpty(ap)) {
        string query = builder.Query.TrimStart('?');
        builder.Query = (query.Length > 0 ? query + "&" : "") + "ap=" + Uri.EscapeDataString(ap);
      }
      return builder.Uri;
    }

    /// <summary>
    /// Развернуть объект JSON в значения prefix.key; у корневого объекта ключи без префикса
    /// </summary>
    public static void AddToConfigJsonObject(Value obj, string prefix, Configuration config, bool root = false)
    {
      foreach (var kv in obj.Obj) {
        string key = root ? kv.Key : prefix + "." + kv.Key;
        if (kv.Value.Obj != null)
          AddToConfigJsonObject(kv.Value, key, config);
        else if (!kv.Value.IsNull)
          config[key] = kv.Value.ValueString;
      }
    }

    /// <summary>
    /// Распаковать архив в каталог, пропуская имена из списка ignore и сообщая о каждом элементе
    /// </summary>
    public static void Unpack(Stream zip, string dir, UnpackingHandle handle, string[] ignore)
    {
      using (var archive = new ZipArchive(zip, ZipArchiveMode.Read, true)) {
        int current = 0;
        foreach (ZipArchiveEntry entry in archive.Entries) {
          handle?.Invoke(++current, archive.Entries.Count);
          if (ignore != null && ignore.Contains(entry.FullName))
            continue;

          string path = Path.Combine(dir, entry.FullName);
          Directory.CreateDirectory(Path.GetDirectoryName(path));
          if (entry.Name.Length > 0)
            entry.ExtractToFile(path, true);
        }
      }
    }

    /// <summary>
    /// Распаковать архив из ресурсов сборки; false, если такого ресурса нет
    /// </summary>
    public static bool UnpackFromResources(string name, string dir, UnpackingHandle handle, string[] ignore)
    {
      using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name)) {
        if (stream == null)
          return false;

        Unpack(stream, dir, handle, ignore);
        return true;
      }
    }

    /// <summary>
    /// Текст ресурса сборки
    /// </summary>
    public static string ReadResource(string name)
    {
      using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)))
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Скачать программу в каталог, запустить и дождаться её завершения
    /// </summary>
    public static void DownloadAndExecute(Uri uri, string dir, string defaultName, string args, bool asAdmin)
    {
      string file = Http.DownloadFile(uri, dir, defaultName).GetAwaiter().GetResult();
      Process ps = asAdmin ? ExecuteAsAdmin(file, args, dir) : Process.Start(file, args);
      ps.WaitForExit();
    }

    /// <summary>
    /// Нужны ли права администратора для записи в каталог
    /// </summary>
    public static bool NeedAdminAccess(string dir)
    {
      try {
        Directory.CreateDirectory(dir);
        string probe = Path.Combine(dir, Path.GetRandomFileName());
        File.WriteAllText(probe, "");
        File.Delete(probe);
        return false;
      }
      catch (UnauthorizedAccessException) { }
      catch (IOException) { }
      return true;
    }

    public static bool CheckAdminRole()
    {
      return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
    }

    public static Process ExecuteAsAdmin(string prog, string args, string workDir)
    {
      return Process.Start(new ProcessStartInfo(prog, args) {
        Verb = "runas",
        UseShellExecute = true,
        WorkingDirectory = workDir
      });
    }

    public static void InitHttp()
    {
      if (Http.Client == null) {
        AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
        Http.Init(assembly.Name + "/" + assembly.Version);
      }
    }

    /// <summary>
    /// Пока приложение запущено, просить его закрыть; false, если пользователь отказался
    /// </summary>
    public static bool CheckAndAskForClosing(string name, Window window)
    {
      while (Process.GetProcessesByName(name).Length > 0) {
        if (MessageBox.Show(window, AppText.Text["close-app"], AppText.Text["display-name"],
            MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
          return false;
      }
      return true;
    }
  }
}
