using System.Text;
using System.Text.RegularExpressions;

namespace Utilities
{
    /// <summary>
    /// A command line of keys /k and values /k="v", and its reading back into a Configuration,
    /// where a key alone is a mark.
    /// </summary>
    public class Args
    {
        private static readonly Regex Item = new Regex("(?<=^|\\s)/([^\\s=\"/]+)(?:=\"([^\"]*)\")?(?=\\s|$)");

        private readonly StringBuilder line = new StringBuilder();

        public void AppendKey(string key)
        {
            Add("/" + key);
        }

        public void Append(string key, string value)
        {
            Add(string.Format("/{0}=\"{1}\"", key, value));
        }

        /// <summary>
        /// Nothing is added for a key that the configuration does not hold.
        /// </summary>
        public void Append(Configuration config, string key)
        {
            if (config.Contains(key))
                Append(key, config[key]);
        }

        private void Add(string item)
        {
            if (line.Length > 0)
                line.Append(' ');
            line.Append(item);
        }

        public override string ToString()
        {
            return line.ToString();
        }

        /// <summary>
        /// Reads the keys and values of a command line into the configuration; other words are
        /// passed over.
        /// </summary>
        public static void Read(string commandLine, Configuration config)
        {
            foreach (Match m in Item.Matches(commandLine))
            {
                if (m.Groups[2].Success)
                    config[m.Groups[1].Value] = m.Groups[2].Value;
                else
                    config.SetMark(m.Groups[1].Value, true);
            }
        }
    }
}
