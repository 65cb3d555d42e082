// Stand-in for the Facebook SDK (Xamarin.Facebook): no account is signed in until the console
// phone's "facebook FIRST LAST EMAIL" command; the profile trackers are then told, and a "me"
// graph request answers with that account's first_name, last_name and email. As the SDK does, it
// keeps the account between starts of the app, in a file of the phone's storage folder.
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Org.Json;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static string ApplicationId { get; set; }

        public static void SdkInitialize(Context applicationContext)
        {
        }
    }

    public class FacebookException : Java.Lang.Exception
    {
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create()
        {
            return new CallbackManager();
        }

        class CallbackManager : ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data)
            {
                return false;
            }
        }
    }

    public sealed class AccessToken : Java.Lang.Object
    {
        public static AccessToken CurrentAccessToken { get; set; }

        internal AccessToken(string email)
        {
            Email = email;
        }

        internal readonly string Email;
    }

    public sealed class Profile : Java.Lang.Object
    {
        public static Profile CurrentProfile { get; internal set; }

        internal Profile(string firstName, string lastName)
        {
            FirstName = firstName;
            LastName = lastName;
        }

        public string FirstName { get; }
        public string LastName { get; }
        public string Name { get { return FirstName + " " + LastName; } }
    }

    /// <summary>A started tracker hears of every change of the current profile, on the UI thread.</summary>
    public abstract class ProfileTracker : Java.Lang.Object
    {
        internal static readonly List<ProfileTracker> Started = new List<ProfileTracker>();

        protected abstract void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile);

        public void StartTracking()
        {
            lock (Started)
                if (!Started.Contains(this)) Started.Add(this);
        }

        public void StopTracking()
        {
            lock (Started) Started.Remove(this);
        }

        /// <summary>"FIRST\tLAST\tEMAIL" of the signed-in account.</summary>
        static string FilePath { get { return Path.Combine(Phone.Device.StorageDir, "facebook_account.txt"); } }

        /// <summary>At the app's start: the account kept from before, if any, with no tracker started yet.</summary>
        internal static void Restore()
        {
            string[] f = File.Exists(FilePath) ? File.ReadAllText(FilePath).Split('\t') : null;
            AccessToken.CurrentAccessToken = f == null ? null : new AccessToken(f[2]);
            Profile.CurrentProfile = f == null ? null : new Profile(f[0], f[1]);
            lock (Started) Started.Clear();
        }

        /// <summary>Signs an account in, keeps it for the next start, and tells the trackers.</summary>
        internal static void SetCurrent(AccessToken token, Profile profile)
        {
            File.WriteAllText(FilePath, profile.FirstName + "\t" + profile.LastName + "\t" + token.Email);
            Profile old = Profile.CurrentProfile;
            AccessToken.CurrentAccessToken = token;
            Profile.CurrentProfile = profile;
            List<ProfileTracker> trackers;
            lock (Started) trackers = new List<ProfileTracker>(Started);
            foreach (ProfileTracker t in trackers)
                Phone.Device.Post(() => t.OnCurrentProfileChanged(old, profile));
        }
    }

    public class GraphResponse : Java.Lang.Object
    {
    }

    public class GraphRequest : Java.Lang.Object
    {
        readonly AccessToken token;
        readonly IGraphJSONObjectCallback callback;

        GraphRequest(AccessToken token, IGraphJSONObjectCallback callback)
        {
            this.token = token;
            this.callback = callback;
        }

        public Android.OS.Bundle Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            return new GraphRequest(accessToken, callback);
        }

        /// <summary>The answer comes on the UI thread: the token's account, or null and an error without one.</summary>
        public void ExecuteAsync()
        {
            JSONObject json = null;
            Profile profile = Profile.CurrentProfile;
            if (token != null && token == AccessToken.CurrentAccessToken && profile != null)
                json = new JSONObject().Put("first_name", profile.FirstName).Put("last_name", profile.LastName).Put("email", token.Email);
            Phone.Device.Post(() => callback.OnCompleted(json, new GraphResponse()));
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject @object, GraphResponse response);
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    /// <summary>A tap does nothing here: accounts sign in with the console phone's "facebook" command.</summary>
    public class LoginButton : Android.Widget.Button
    {
        public LoginButton(Context context) : base(context)
        {
            Text = "Log in with Facebook";
        }

        public void SetReadPermissions(IList<string> permissions)
        {
        }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
        }
    }
}
