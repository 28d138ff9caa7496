using System;

namespace Utilities
{
    /// <summary>
    /// A work unit that reports what it is doing.
    /// </summary>
    public interface IMessageUnit
    {
        event Action<string> MessageChanged;
    }
}
