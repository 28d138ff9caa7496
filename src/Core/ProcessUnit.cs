/*
 * Pairs a work unit with a volume, defaulting to 1, and a text id, defaulting to empty.
 */
using Utilities;

namespace Core
{
  public struct ProcessUnit
  {
    public IWorkUnit Unit { get; }
    public uint Volume { get; }
    public string TextID { get; }

    public ProcessUnit(IWorkUnit unit, uint volume = 1, string textId = "")
    {
      Unit = unit;
      Volume = volume;
      TextID = textId;
    }
  }
}
