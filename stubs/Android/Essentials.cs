// Stand-in for Xamarin.Essentials: SecureStorage keeps its values in a file of the phone's storage
// folder; AppInfo reads the app's name and version from its AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// This stub's body is empty, while Xamarin.Essentials passes these results on to its
        /// pending permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    /// <summary>One "key=value" a line, both escaped, in secure_storage.txt.</summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();

        /// <summary>
        /// Values lie in this file as escaped plain text, unlike Xamarin.Essentials, which encrypts
        /// them with a key from the Android KeyStore.
        /// </summary>
        static string FilePath { get { return Path.Combine(Phone.Device.StorageDir, "secure_storage.txt"); } }

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            return values;
        }

        static void Save(Dictionary<string, string> values)
        {
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
        }

        /// <summary>Null for a key never stored.</summary>
        public static Task<string> GetAsync(string key)
        {
            lock (gate)
            {
                string value;
                return Task.FromResult(Load().TryGetValue(key, out value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            lock (gate)
                if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    public static class AppInfo
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        static XmlDocument Manifest()
        {
            var doc = new XmlDocument();
            using (Stream s = Phone.Device.App.GetManifestResourceStream("AndroidManifest.xml"))
                doc.Load(s);
            return doc;
        }

        /// <summary>The application's android:label.</summary>
        public static string Name
        {
            get { return ((XmlElement)Manifest().DocumentElement.GetElementsByTagName("application")[0]).GetAttribute("label", AndroidNs); }
        }

        /// <summary>The manifest's android:versionName.</summary>
        public static string VersionString
        {
            get { return Manifest().DocumentElement.GetAttribute("versionName", AndroidNs); }
        }
    }
}
