// Stand-in for Android.Net.Uri: content URIs for the calendar provider.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        /// <summary>The path without the query, e.g. "/events/5".</summary>
        public string Path
        {
            get
            {
                string rest = text.Substring(text.IndexOf("://") + 3);
                int slash = rest.IndexOf('/'), query = rest.IndexOf('?');
                // The path is returned as written, while Android's getPath decodes percent
                // escapes.
                return query < 0 ? rest.Substring(slash) : rest.Substring(slash, query - slash);
            }
        }

        public Builder BuildUpon()
        {
            return new Builder(text);
        }

        public class Builder : Java.Lang.Object
        {
            string text;

            internal Builder(string text)
            {
                this.text = text;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                // Key and value go in as given, while Android percent-encodes both.
                text += (text.Contains("?") ? "&" : "?") + key + "=" + value;
                return this;
            }

            public Uri Build()
            {
                return new Uri(text);
            }
        }
    }
}
