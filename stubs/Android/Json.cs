// Stand-in for Org.Json.JSONObject: string values by name.
using System.Collections.Generic;
using System.Linq;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public JSONObject Put(string name, string value)
        {
            values[name] = value;
            return this;
        }

        /// <summary>Throws for a missing name, as Android's does.</summary>
        public string GetString(string name)
        {
            string value;
            if (!values.TryGetValue(name, out value))
                throw new JSONException("No value for " + name);
            return value;
        }

        public override string ToString()
        {
            return "{" + string.Join(",", values.Select(kv => Quote(kv.Key) + ":" + Quote(kv.Value))) + "}";
        }

        static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
