using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace Core
{
  /// <summary>
  /// Выполнение списка работ по порядку вне потока интерфейса
  /// </summary>
  public class WorkProcess
  {
    /// <summary>
    /// Общий ход от 0 до 1, каждая работа весит по своему объёму
    /// </summary>
    public event Action<double> Progress;
    public event Action<string> Message;
    public event Action Finish;
    /// <summary>
    /// Ошибка работы; true останавливает процесс
    /// </summary>
    public event Func<Exception, bool> Error;

    readonly List<ProcessUnit> Units;

    public WorkProcess(IEnumerable<ProcessUnit> units)
    {
      Units = units.ToList();
    }

    public Task Start(Configuration config)
    {
      return Task.Run(() => Run(config));
    }

    void Run(Configuration config)
    {
      double total = Units.Sum(u => (double)u.Volume);
      double done = 0;

      foreach (ProcessUnit pu in Units) {
        if (!string.IsNullOrEmpty(pu.TextID))
          Message?.Invoke(AppText.Text[pu.TextID]);

        if (pu.Unit is IProgressUnit pr)
          pr.ProgressChanged += p => Progress?.Invoke((done + p * pu.Volume) / total);
        if (pu.Unit is IMessageUnit msg)
          msg.MessageChanged += m => Message?.Invoke(m);

        try {
          pu.Unit.Run(config);
        }
        catch (Exception ex) {
          if (Error == null || Error(ex))
            return;
        }

        done += pu.Volume;
        Progress?.Invoke(done / total);
      }

      Finish?.Invoke();
    }
  }
}
