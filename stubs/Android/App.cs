// Stand-in for Android.App: activities and their lifecycle on the phone's UI thread, the action bar,
// alert dialogs (recorded for the screen print), fragments, and the activity attribute.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// Empty in this stub, unlike Android's Result, which has Ok, Canceled and FirstUser.
    /// </summary>
    public enum Result
    {
    }

    public class Application : ContextWrapper
    {
        internal static readonly Application Instance = new Application();
    }

    public class Activity : ContextWrapper
    {
        internal View Content;
        internal Menu OptionsMenu = new Menu();

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public ActionBar ActionBar { get; } = new ActionBar();
        public FragmentManager FragmentManager { get; }
        public LayoutInflater LayoutInflater { get; }
        /// <summary>
        /// Always null in this stub, while Android returns the view that has focus.
        /// </summary>
        public View CurrentFocus { get { return null; } }

        public Activity()
        {
            FragmentManager = new FragmentManager(this);
            LayoutInflater = new LayoutInflater(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        /// <summary>
        /// Returns true without passing the event to any view, unlike Android, which dispatches it
        /// down the view tree.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) { return true; }

        /// <summary>Back finishes the screen.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        internal void PhoneCreate()
        {
            OnCreate(null);
            PhoneBuildMenu();
            OnResume();
        }

        internal void PhoneResume()
        {
            OnResume();
        }

        internal void PhoneDestroy()
        {
            OnDestroy();
        }

        internal void PhoneBuildMenu()
        {
            var menu = new Menu();
            OnCreateOptionsMenu(menu);
            OptionsMenu = menu;
        }

        public void SetContentView(int layoutResID)
        {
            Content = Phone.Device.Inflate(layoutResID, this);
            Content.OnScreen = true;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Content == null ? null : Content.FindViewById<T>(id);
        }

        /// <summary>
        /// Ignores the toolbar in this stub, where Android makes it the action bar. Title and up
        /// arrow are kept only in the ActionBar object.
        /// </summary>
        public void SetActionBar(Android.Widget.Toolbar toolbar)
        {
        }

        public void InvalidateOptionsMenu()
        {
            Phone.Device.Post(PhoneBuildMenu);
        }

        /// <summary>On the UI thread the action runs at once; from another thread it is queued.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Phone.Device.OnUiThread) action();
            else Phone.Device.Post(action);
        }

        public void StartActivity(Intent intent)
        {
            Phone.Device.Post(() => Phone.Device.Launch(intent));
        }

        public void Finish()
        {
            Phone.Device.Post(() => Phone.Device.Remove(this));
        }

        /// <summary>The user taps Allow for every permission asked.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Phone.Device.RequestPermissions(this, permissions, requestCode);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        internal bool HomeAsUp;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
        }
    }

    /// <summary>A shown dialog stays on the screen print until one of its buttons is pressed.</summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal Activity Owner;
        internal string Title, Message;
        internal View View;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
                dialog.Owner = context as Activity;
            }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            /// <summary>
            /// Positive and negative buttons go into one list in call order here. On Android each
            /// kind has a single slot, and setting it again replaces the earlier button.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, handler); }

            Builder Button(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public AlertDialog Show()
            {
                Phone.Device.Post(() => Phone.Device.Dialogs.Add(dialog));
                return dialog;
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public T FindFragmentById<T>(int id) where T : Fragment
        {
            var holder = activity.FindViewById<Phone.FragmentView>(id);
            return holder == null ? null : (T)(Fragment)holder.Fragment;
        }
    }
}
