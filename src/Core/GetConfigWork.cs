/*
 * Fetches installer settings from a server and merges them into the shared configuration, then
 * derives the download URL and report URL from the result. Before the request, a partner id taken
 * from the program's file name replaces any configured one. The request is skipped when NoMIDEVIO
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.JSon;

namespace Core
{
  /// <summary>
  /// Исключение рабочего процесса, содержащее сообщение для диалога ошибки установки
  /// </summary>
  public class WorkException : Exception
  {
    /// <summary>
    /// Title for the installation error dialog; the exception message holds the body.
    /// </summary>
    public string Header { get; }

    public WorkException(string header, string message) : base(message)
    {
      Header = header;
    }
  }

  public class GetConfigWork : IWorkUnit
  {
    public void Run(Configuration config)
    {
      // Добавленение партнёра по ref-файлу
      string apid = Utils.GetApidFromFileName();
      if (!string.IsNullOrEmpty(apid))
        config["ap"] = apid;

      Properties prop = new Properties(config);

      // Не получать конфигурацию, если это отключено
      if (prop.NoMIDEVIO)
        return;

      // Запросить конфигурацию с сервера
      try {
        Uri uri = Utils.MakeUri(config["urls.config"], config["ap"]);
        string response = Http.GetString(uri);
        var jRes = Value.Parse(response);
        var jObj = jRes.Obj; // скорее всего, это объект, иначе не было бы запроса
        if (jObj != null) {
          // Keys listed in RootObjs are merged at the configuration root, other objects under
          // their own key, and non-null scalars stored as strings; JSON nulls are dropped.
          foreach (KeyValuePair<string, Value> kv in jObj) {
            if (RootObjs.Contains(kv.Key))
              Utils.AddToConfigJsonObject(kv.Value, "", config, true);
            else if (kv.Value.Obj != null)
              Utils.AddToConfigJsonObject(kv.Value, kv.Key, config);
            else if (!kv.Value.IsNull)
              config[kv.Key] = kv.Value.ValueString;
          }
        }
      }
      catch (Exception ex) {
        // With a download URL already configured the failure is ignored, but the urls.installer
        // and reportUrl steps below are then skipped as well.
        if (config.Contains("urls.distr"))
          return;

        SendException se = ex.InnerException as SendException;
        if (se != null)
          throw new WorkException(AppText.Text["err.connect"], string.Format("{0}", (int)se.Response.StatusCode));
        else
          throw ex;
      }

      string txt = config["urls.installer"];
      if (!string.IsNullOrEmpty(txt))
        config["urls.distr"] = txt;

      if (config.Contains("reportUrl"))
        GlobalParams.DefineReport(config["reportUrl"]);
    }

    private static readonly string[] RootObjs = new[] { "application", "client" };
  }
}
