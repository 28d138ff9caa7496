using System.Collections.Generic;
using Utilities;

namespace Core
{
  /// <summary>
  /// Список рабочих установщика
  /// </summary>
  public class WorkList : IWorkUnit // работать по порядку
  {
    public WorkList() { }
    public WorkList(IEnumerable<IWorkUnit> list)
    {
      // Items are copied at construction, so later changes to the source are not seen.
      foreach (IWorkUnit unit in list)
        Units.Add(unit);
    }

    /// <summary>
    /// Список исполнителей команд
    /// </summary>
    readonly List<IWorkUnit> Units = new List<IWorkUnit>();

    public void Add(IWorkUnit unit)
    {
      Units.Add(unit);
    }

    public void AddRange(IEnumerable<IWorkUnit> list)
    {
      Units.AddRange(list);
    }

    /// <summary>
    /// Runs units in insertion order. The first exception stops the rest and reaches the caller,
    /// and earlier units are not undone.
    /// </summary>
    public void Run(Configuration config)
    {
      foreach (IWorkUnit unit in Units) {
        // ошибка останавливает список и уходит вызывающему
        unit.Run(config);
      }
    }
  }
}
