// Stand-in for Org.Json.JSONObject: string values by name.
using System.Collections.Generic;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public JSONObject Put(string name, string value)
        {
            values[name] = value;
            return this;
        }

        public string GetString(string name)
        {
            // A missing name throws KeyNotFoundException, where Android throws JSONException.
            return values[name];
        }
    }
}
