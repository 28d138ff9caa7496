/*
 * Downloads an installation package from a fixed URL and installs it in one of two ways, chosen by
 * the file name in the response headers. A name ending in .exe is saved to a file in the download
 * folder and later run with an unpack switch. Anything else is held in memory and unpacked by
 * Utils.Unpack. GetStream must run before Install, because it decides which of the two streams
 * exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Utilities;

namespace Core
{
  public class Distributive : MultiDownloader, IDisposable
  {
    /// <summary>
    /// Builds a switch such as /unpack="C:\App" for the downloaded executable.
    /// </summary>
    const string ArgsTmpl = "/{0}=\"{1}\"";

    public event Utils.UnpackingHandle Installing;

    readonly Uri Url;
    readonly string InstallDir;
    readonly string DownloadDir;

    MemoryStream Buffer;
    FileStream FileStream;
    string FilePath;

    public Distributive(Uri url, string installDir, string downloadDir)
    {
      Url = url;
      InstallDir = installDir;
      DownloadDir = downloadDir;
    }

    public override void SetRequest(HttpRequestMessage req)
    {
      req.RequestUri = Url;
    }

    public override Stream GetStream(HttpResponseMessage res)
    {
      string filename = Http.GetFileNameFromHeaders(res);
      if (!string.IsNullOrEmpty(filename))
        filename = Path.GetFileName(filename);

      // установка из исполняемого файла
      if (!string.IsNullOrEmpty(filename) && filename.EndsWith(".exe")) {
        Directory.CreateDirectory(DownloadDir);
        FilePath = Path.Combine(DownloadDir, filename);
        // FileMode.Create truncates any file of the same name left in the folder.
        FileStream = File.Open(FilePath, FileMode.Create);

        return FileStream;
      }

      // установка из архива в памяти
      Buffer = new MemoryStream();
      return Buffer;
    }

    public void Install(string[] ignoreList = null)
    {
      // установка из исполняемого файла
      if (FileStream != null) {
        FileStream.Close();

        Installing?.Invoke(0, 0);

        // запуск с параметром распаковки
        string args = string.Format(ArgsTmpl, "unpack", InstallDir);
        var info = new ProcessStartInfo(FilePath, args) {
          CreateNoWindow = true,
          UseShellExecute = false
        };

        Process ps = Process.Start(info);
        // Blocks until the unpacker exits; only a positive exit code then counts as failure, while
        // zero or negative returns normally.
        ps.WaitForExit();

        // запуск с распаковкой завершён с ошибкой
        if (ps.ExitCode > 0)
          throw new Utils.UnpackException("Distributive not found");

        return;
      }

      // установка из памяти
      Buffer.Position = 0;
      // The buffer is rewound first, because writing left its position at the end.
      Utils.Unpack(Buffer, InstallDir, Installing, ignoreList);
    }

    public void Dispose()
    {
      if (FileStream != null)
        FileStream.Dispose();

      if (Buffer != null)
        Buffer.Dispose();
    }
  }
}
