// Stand-in for Android.Views: views and containers, the options menu, key and touch events,
// the layout inflater, and the keyboard (Android.Views.InputMethods).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context)
        {
        }

        public int Id { get; set; } = NoId;
        ViewStates visibility;
        public ViewStates Visibility { get { return visibility; } set { CheckThread(); visibility = value; } }
        internal ViewGroup ParentGroup;
        internal bool OnScreen;

        /// <summary>A view on an activity's screen may be changed only on the UI thread, as on a phone.</summary>
        internal void CheckThread()
        {
            View root = this;
            while (root.ParentGroup != null) root = root.ParentGroup;
            if (root.OnScreen && !Phone.Device.OnUiThread)
                throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
        }

        public event EventHandler Click;
        public event EventHandler<KeyEventArgs> KeyPress;

        /// <summary>
        /// Always null in this stub. On Android, a view attached to a window returns that window's
        /// token, and gives null only while detached.
        /// </summary>
        public Android.OS.IBinder WindowToken { get { return null; } }

        /// <summary>Null when no view of that id is here, as on a phone.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>
        /// Does nothing in this stub. Android repaints the view's background in the given colour.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        /// <summary>
        /// Always false in this stub, and r is left unchanged. On Android it fills r with the part
        /// of the view visible on screen and returns true when any part is visible.
        /// </summary>
        public bool GetGlobalVisibleRect(Rect r)
        {
            return false;
        }

        public void ClearFocus()
        {
        }

        internal virtual void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal void DispatchKey(KeyEvent e)
        {
            KeyPress?.Invoke(this, new KeyEventArgs(true, e.KeyCode, e));
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        internal void AddView(View child)
        {
            child.ParentGroup = this;
            Children.Add(child);
        }

        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (View child in Children)
            {
                View found = child.Find(id);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// The root argument is ignored here. On Android, a non-null root gets the inflated view
        /// attached and is itself returned, while this stub returns only the new view.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            return Phone.Device.Inflate(resource, context);
        }
    }

    public enum ShowAsAction
    {
        Always = 2
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    internal class MenuItem : IMenuItem
    {
        public int ItemId { get; internal set; }
        public string Title;
        public void SetShowAsAction(ShowAsAction actionEnum) { }
    }

    internal class Menu : IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Title = title };
            Items.Add(item);
            return item;
        }
    }

    public enum MotionEventActions
    {
        Down = 0
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    public enum KeyEventActions
    {
        Down = 0
    }

    public enum Keycode
    {
        Enter = 66
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
    }

    /// <summary>There is no on-screen keyboard here, so hiding it does nothing.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }
}
