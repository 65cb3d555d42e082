// The console phone: stands in for a person holding an Android phone with the app on it. It starts
// the app's launcher activity, takes one typed command at a time, waits until the phone is idle
// and prints what the screen shows. Tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Phone
{
    public class ConsolePhone
    {
        const int IdleTimeoutMs = 30000;
        readonly Assembly app;
        readonly string storageDir;
        bool busy;

        public ConsolePhone(Assembly app, string storageDir)
        {
            this.app = app;
            this.storageDir = storageDir;
        }

        /// <summary>Starts the activity whose [Activity] has MainLauncher = true and waits until the phone is idle.</summary>
        public void Start()
        {
            Type launcher = app.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t) && (t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher ?? false));
            Device.Start(app, storageDir);
            Device.Post(() => Device.Launch(new Intent(Application.Instance, launcher)));
            busy = !Device.WaitIdle(IdleTimeoutMs);
        }

        public void Stop()
        {
            Device.Stop();
        }

        /// <summary>
        /// Runs one command, waits until the phone is idle, and returns the screen print (after an
        /// error line when the command could not be done). "calendar" returns the phone calendar's
        /// tables instead.
        /// </summary>
        public string Do(string command)
        {
            if (command.Trim() == "calendar")
                return Android.Provider.CalendarProvider.Print();
            Device.TakeEvents(true);
            string error;
            try
            {
                error = Run(command.Trim());
            }
            catch (FormatException)
            {
                error = "error: bad number in: " + command.Trim();
            }
            busy = !Device.WaitIdle(IdleTimeoutMs);
            return (error == null ? "" : error + "\n") + Screen();
        }

        static Activity Top
        {
            get { return Device.Stack.Count == 0 ? null : Device.Stack[Device.Stack.Count - 1]; }
        }

        string Run(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] == "screen") return null;
            string verb = words[0], error;
            Activity top = Top;
            if (top == null && verb != "location" && verb != "facebook")
                return "error: the app has closed";
            switch (verb)
            {
                case "tap":
                    {
                        View v = FindView(words, out error);
                        if (v == null) return error;
                        Device.Post(() => v.PerformClick());
                        return null;
                    }
                case "type":
                    {
                        string text = RestAfter(command, 2);
                        if (words.Length > 1 && words[1] == "dialog")
                        {
                            AlertDialog d = Device.Dialogs.LastOrDefault();
                            if (d == null || !(d.View is EditText)) return "error: no open dialog with a text box";
                            Device.Post(() => ((EditText)d.View).Text = text);
                            return null;
                        }
                        View v = FindView(words, out error);
                        if (v == null) return error;
                        if (v is EditText) Device.Post(() => ((EditText)v).Text = text);
                        else if (v is SearchView) Device.Post(() => ((SearchView)v).SetQuery(text, false));
                        else return "error: " + words[1] + " is not a text box";
                        return null;
                    }
                case "item":
                    {
                        View v = FindView(words, out error);
                        if (v == null) return error;
                        if (words.Length < 3) return "error: usage: item ID N";
                        int n = int.Parse(words[2], CultureInfo.InvariantCulture);
                        var list = v as AdapterView;
                        if (list == null || list.Adapter == null || n < 0 || n >= list.Adapter.Count)
                            return "error: " + words[1] + " has no row " + words[2];
                        if (list is ListView) Device.Post(() => list.RaiseItemClick(n));
                        else Device.Post(() => ((Spinner)list).SetSelection(n));
                        return null;
                    }
                case "submit":
                    {
                        View v = FindView(words, out error);
                        if (v == null) return error;
                        if (!(v is SearchView)) return "error: " + words[1] + " is not a search box";
                        string text = RestAfter(command, 2);
                        Device.Post(() => ((SearchView)v).SetQuery(text, true));
                        return null;
                    }
                case "enter":
                    {
                        View v = FindView(words, out error);
                        if (v == null) return error;
                        Device.Post(() => v.DispatchKey(new KeyEvent(KeyEventActions.Down, Keycode.Enter)));
                        return null;
                    }
                case "menu":
                    {
                        if (words.Length < 2) return "error: usage: menu ID|TITLE|home";
                        string which = RestAfter(command, 1);
                        IMenuItem item = which == "home" ? new MenuItem { ItemId = Android.Resource.Id.Home, Title = "home" }
                            : top.OptionsMenu.Items.FirstOrDefault(i => i.ItemId.ToString() == which || i.Title == which);
                        if (item == null) return "error: no menu item " + which;
                        Device.Post(() => top.OnOptionsItemSelected(item));
                        return null;
                    }
                case "back":
                    Device.Post(() => top.OnBackPressed());
                    return null;
                case "dialog":
                    {
                        AlertDialog d = Device.Dialogs.LastOrDefault();
                        if (d == null) return "error: no open dialog";
                        string text = RestAfter(command, 1);
                        int i = d.Buttons.FindIndex(b => string.Equals(b.Key, text, StringComparison.OrdinalIgnoreCase));
                        if (i < 0) return "error: the dialog has no button " + text;
                        Device.Post(() =>
                        {
                            Device.Dialogs.Remove(d);
                            d.Buttons[i].Value?.Invoke(d, new DialogClickEventArgs());
                        });
                        return null;
                    }
                case "location":
                    if (words.Length < 3) return "error: usage: location LAT LON";
                    Device.SetLocation(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                    return null;
                case "facebook":
                    if (words.Length < 4) return "error: usage: facebook FIRST LAST EMAIL";
                    Xamarin.Facebook.ProfileTracker.SetCurrent(new Xamarin.Facebook.AccessToken(words[3]), new Xamarin.Facebook.Profile(words[1], words[2]));
                    return null;
                default:
                    return "error: unknown command: " + verb;
            }
        }

        /// <summary>The text after the first n words, spaces kept.</summary>
        static string RestAfter(string command, int n)
        {
            string rest = command;
            for (int i = 0; i < n; i++)
            {
                rest = rest.TrimStart();
                int space = rest.IndexOf(' ');
                rest = space < 0 ? "" : rest.Substring(space + 1);
            }
            return rest;
        }

        static View FindView(string[] words, out string error)
        {
            error = null;
            if (words.Length < 2)
            {
                error = "error: usage: " + words[0] + " ID";
                return null;
            }
            int id;
            View v = Device.Ids.TryGetValue(words[1], out id) ? Top.FindViewById<View>(id) : null;
            if (v == null)
                error = "error: no view " + words[1] + " on this screen";
            else if (!Shown(v))
                error = "error: " + words[1] + " is not visible";
            return error == null ? v : null;
        }

        static bool Shown(View v)
        {
            for (; v != null; v = v.ParentGroup)
                if (v.Visibility != ViewStates.Visible) return false;
            return true;
        }

        /// <summary>
        /// The top activity's class and Title, each visible view that has an id, the options menu,
        /// open dialogs, and the toasts (and crashes) since the last command.
        /// </summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            Activity top = Top;
            if (top == null)
                sb.AppendLine("(no activity: the app has closed)");
            else
            {
                sb.AppendLine("[" + top.GetType().Name + "] " + top.Title);
                if (top.Content != null) PrintView(sb, top.Content);
                var items = new List<string>();
                if (top.ActionBar.HomeAsUp) items.Add("home");
                items.AddRange(top.OptionsMenu.Items.Select(i => i.Title + " (" + i.ItemId + ")"));
                if (items.Count > 0) sb.AppendLine("menu: " + string.Join(", ", items));
            }
            foreach (AlertDialog d in Device.Dialogs)
                sb.AppendLine("dialog: " + OneLine(d.Title) + " | " + OneLine(d.Message) + " | " + string.Join(" ", d.Buttons.Select(b => "[" + b.Key + "]"))
                    + (d.View is EditText ? " | input: \"" + OneLine(((EditText)d.View).Text) + "\"" : ""));
            foreach (string line in Device.TakeEvents(false))
                sb.AppendLine(OneLine(line));
            if (busy) sb.AppendLine("(the phone was still busy after " + IdleTimeoutMs / 1000 + " s)");
            return sb.ToString().TrimEnd('\n', '\r');
        }

        static string OneLine(string s)
        {
            return (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        }

        static string Number(double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        static void PrintView(StringBuilder sb, View v)
        {
            if (v.Visibility != ViewStates.Visible) return;
            if (v.Id != View.NoId)
            {
                string name;
                if (!Device.IdNames.TryGetValue(v.Id, out name)) name = v.Id.ToString();
                sb.AppendLine(name + Describe(v));
                if (v is ListView)
                {
                    var list = (ListView)v;
                    for (int i = 0; i < list.Rows.Count; i++)
                    {
                        var texts = new List<string>();
                        Texts(list.Rows[i], texts);
                        object item = list.Adapter.ItemAt(i);
                        PropertyInfo status = item?.GetType().GetProperty("status");
                        if (status != null) texts.Add(Convert.ToString(status.GetValue(item)));
                        sb.AppendLine("  [" + i + "] " + OneLine(string.Join(" | ", texts)));
                    }
                }
                var holder = v as FragmentView;
                if (holder != null)
                    foreach (var m in holder.Fragment.Map.Markers)
                        sb.AppendLine("  marker: " + OneLine(m.Title) + " | " + OneLine(m.Snippet) + " | " + Number(m.Position.Latitude) + "," + Number(m.Position.Longitude));
            }
            var group = v as ViewGroup;
            if (group != null && !(v is AdapterView))
                foreach (View child in group.Children) PrintView(sb, child);
        }

        static void Texts(View v, List<string> texts)
        {
            if (v.Visibility != ViewStates.Visible) return;
            if (v is TextView) texts.Add(((TextView)v).Text);
            if (v is ViewGroup)
                foreach (View child in ((ViewGroup)v).Children) Texts(child, texts);
        }

        static string Describe(View v)
        {
            if (v is CompoundButton) return ": " + (((CompoundButton)v).Checked ? "[x] " : "[ ] ") + OneLine(((TextView)v).Text);
            if (v is EditText) return ": \"" + OneLine(((TextView)v).Text) + "\"";
            if (v is Button) return ": [" + OneLine(((TextView)v).Text) + "]";
            if (v is TextView) return ": " + OneLine(((TextView)v).Text);
            if (v is SearchView) return ": search \"" + OneLine(((SearchView)v).Query) + "\"";
            if (v is ProgressBar) return ": progress";
            if (v is Android.Webkit.WebView) return ": url " + (((Android.Webkit.WebView)v).Url ?? "(none)");
            if (v is ImageView)
            {
                var bm = ((ImageView)v).Image;
                return bm == null ? ": no image" : ": image " + bm.Width + "x" + bm.Height;
            }
            if (v is Spinner)
            {
                var s = (Spinner)v;
                int n = s.SelectedItemPosition;
                return ": <" + (s.Adapter != null && n >= 0 && n < s.Adapter.Count ? OneLine(Convert.ToString(s.Adapter.ItemAt(n))) : "") + ">";
            }
            if (v is ListView) return ": " + ((ListView)v).Rows.Count + " rows";
            var holder = v as FragmentView;
            if (holder != null)
            {
                var camera = holder.Fragment.Map.Camera;
                return ": " + (camera == null ? "no camera" : "camera " + Number(camera.Target.Latitude) + "," + Number(camera.Target.Longitude) + " zoom " + Number(camera.Zoom));
            }
            return "";
        }
    }
}
