using System;

namespace Utilities
{
    /// <summary>
    /// A work unit that reports its own progress from 0 to 1.
    /// </summary>
    public interface IProgressUnit
    {
        event Action<double> ProgressChanged;
    }
}
