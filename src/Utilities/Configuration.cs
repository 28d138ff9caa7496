using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// The installer's string values by key, filled by the settings, the command line and the
    /// server. A missing key reads null.
    /// </summary>
    public class Configuration
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string this[string key]
        {
            get { return values.TryGetValue(key, out string value) ? value : null; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// True when the value reads as true, for example "true" or "True".
        /// </summary>
        public bool Mark(string key)
        {
            return bool.TryParse(this[key], out bool mark) && mark;
        }

        public void SetMark(string key, bool mark)
        {
            this[key] = mark ? "true" : "false";
        }
    }
}
