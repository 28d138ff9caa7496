using System;

namespace Utilities.Registry
{
    /// <summary>
    /// A registry key that was to be opened is absent.
    /// </summary>
    public class KeyException : Exception
    {
        public string Key { get; }

        public KeyException(string key) : base("Registry key not found: " + key)
        {
            Key = key;
        }
    }
}
