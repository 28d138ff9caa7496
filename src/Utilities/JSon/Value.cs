using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Utilities.JSon
{
    /// <summary>
    /// A JSON value: an object, an array or a scalar.
    /// </summary>
    public class Value
    {
        private readonly JToken token;

        private Value(JToken t)
        {
            token = t;
        }

        public Value(bool value) : this(new JValue(value)) { }

        public Value(Dictionary<string, Value> members)
            : this(new JObject(members.Select(kv => new JProperty(kv.Key, kv.Value.token)))) { }

        public static Value Parse(string json)
        {
            return new Value(JToken.Parse(json));
        }

        /// <summary>
        /// The members of an object; null for any other value.
        /// </summary>
        public IEnumerable<KeyValuePair<string, Value>> Obj
        {
            get
            {
                return (token as JObject)?.Properties()
                    .Select(p => new KeyValuePair<string, Value>(p.Name, new Value(p.Value)));
            }
        }

        public bool IsNull => token.Type == JTokenType.Null;

        /// <summary>
        /// A scalar as text, for example "5" or "True"; null for an object or an array.
        /// </summary>
        public string ValueString => (token as JValue)?.ToString(CultureInfo.InvariantCulture);

        public override string ToString()
        {
            return token.ToString(Formatting.None);
        }
    }
}
