/*
 * Installs the application, first from a package embedded in resources when inside-distr names
 * one, otherwise by downloading urls.distr through Distributive into a temporary folder named
 * after the product. Success on either path sets the complete mark. Every failure leaves as a
 * WorkException with an error header. Download and install callbacks feed one progress value and a
 * status message.
 */
using System;
using System.IO;
using Utilities;

namespace Core
{
  public class InstallWork : IWorkUnit, IProgressUnit, IMessageUnit
  {
    public event Action<double> ProgressChanged;
    public event Action<string> MessageChanged;

    long BytesDownload = 0;
    readonly string[] IgnorePackFiles = null;

    /// <summary>
    /// Bytes in one mebibyte, used for the MB figures in the download message; 5,242,880 bytes
    /// shows as 5.00.
    /// </summary>
    const int BinMB = 1_048_576;

    public InstallWork()
    {
      IgnorePackFiles = null;
    }
    public InstallWork(string[] ignoreList)
    {
      IgnorePackFiles = ignoreList;
    }

    public void Run(Configuration config)
    {
      // найти установщик внутри дистрибутива
      try {
        // Есть установочный пакет внутри?
        if (config.Contains("inside-distr")
          && Utils.UnpackFromResources(config["inside-distr"], config["dir.install"], Distr_Installing, IgnorePackFiles))
        {
          // Всё нормально, съехали
          config.SetMark("complete", true);
          return;
        }
      }
      catch (Exception ex) {
        throw new WorkException(AppText.Text["err.install"], ex.Message);
      }

      var uribuild = new UriBuilder(config["urls.distr"]);
      string tempDir = Path.Combine(Path.GetTempPath(), config["name"]);

      using (Distributive distr = new Distributive(uribuild.Uri, config["dir.install"], tempDir)) {
        try {
          // Resets the running byte count, since Distr_Downloading adds each chunk size to it.
          BytesDownload = 0;

          distr.Downloading += Distr_Downloading;
          distr.Installing += Distr_Installing;

          distr.Download(10).Wait();
          distr.Install(IgnorePackFiles);

          config.SetMark("complete", true);
        }
        catch (AggregateException ex) {
          // Download errors arrive wrapped by Wait; an HTTP send failure is reported with its
          // status code under the download header.
          SendException se = ex.InnerException as SendException;
          if (se != null)
            throw new WorkException(AppText.Text["err.download"], string.Format("{0}", (int)se.Response.StatusCode));
          else
            throw new WorkException(AppText.Text["err.install"], ex.Message);
        }
        catch (Exception ex) {
          throw new WorkException(AppText.Text["err.install"], ex.Message);
        }
      }
    }

    void Distr_Installing(int current, int total)
    {
      string txt = AppText.Text["pr.install"];
      // A zero total, as the executable path sends, updates the message only.
      if (total > 0) {
        CalcProgress((double)current / total, false);
        txt += string.Format(" {0} / {1}", current, total);
      }
      MessageChanged?.Invoke(txt);
    }

    void Distr_Downloading(int bytes, long total)
    {
      if (total > 0) {
        BytesDownload += bytes;

        double downloaded = BytesDownload / (double)BinMB;
        double totalMb = total / (double)BinMB;
        MessageChanged?.Invoke(AppText.Text["pr.download"] + string.Format(" {0:F} / {1:F} MB", downloaded, totalMb));

        CalcProgress((double)BytesDownload / total, true);
      }
    }

    void CalcProgress(double progress, bool isDownload)
    {
      // Download fills 0 to 0.7 and installation 0.7 to 1.0: half downloaded gives 0.35, and three
      // of four files unpacked gives 0.75 × 0.3 + 0.7 = 0.925.
      double res = isDownload ? progress * 0.7 : progress * (1 - 0.7) + 0.7;
      ProgressChanged?.Invoke(res);
    }
  }
}
