// Stand-in for Android.OS: bundles of extras, and posting work to the phone's UI thread.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public void PutStringArrayList(string key, IList<string> value)
        {
            values[key] = new List<string>(value);
        }

        public IList<string> GetStringArrayList(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value as IList<string> : null;
        }
    }

    public interface IBinder
    {
    }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    /// <summary>Only the main looper exists here: Post queues the work on the UI thread.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { }

        public bool Post(Java.Lang.IRunnable r)
        {
            Phone.Device.Post(r.Run);
            return true;
        }
    }
}
