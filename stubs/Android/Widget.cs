// Stand-in for Android.Widget: the widgets the app's layouts hold, adapters, and toasts. Events are
// raised as on a phone: setting a TextView's Text raises AfterTextChanged, setting Checked raises
// CheckedChange, Spinner.SetSelection raises ItemSelected, a ListView draws its rows through the adapter.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                CheckThread();
                text = value ?? "";
                AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs());
            }
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetSingleLine(bool singleLine)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool is_checked;

        protected CompoundButton(Context context) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get { return is_checked; }
            set
            {
                if (is_checked == value) return;
                is_checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
            }
        }

        /// <summary>A tap toggles the box, then the click listeners run.</summary>
        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        internal Bitmap Image;

        public void SetImageBitmap(Bitmap bm)
        {
            Image = bm;
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public void SetTitleTextColor(Color color)
        {
        }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context) { }

        public string Query { get; private set; } = "";

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        /// <summary>
        /// With submit set, this stub raises QueryTextSubmit even for an empty query. Android
        /// submits only a query that is not empty.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            Query = query;
            if (submit)
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs());
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }

        /// <summary>The row's own object, for the screen print.</summary>
        internal abstract object ItemAt(int position);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        internal override object ItemAt(int position)
        {
            return this[position];
        }
    }

    /// <summary>Each row is a TextView showing the item's ToString().</summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly IList<T> objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override T this[int position] { get { return objects[position]; } }
        public override int Count { get { return objects.Count; } }
        public override long GetItemId(int position) { return position; }

        /// <summary>
        /// Builds a new TextView on every call and ignores both convertView and the resource id
        /// given to the constructor. Android inflates that resource and reuses convertView when one
        /// is offered.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView(context) { Text = objects[position]?.ToString() };
        }

        public void SetDropDownViewResource(int resource)
        {
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter adapter;

        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null) adapter.Changed -= Redraw;
                adapter = value;
                if (adapter != null) adapter.Changed += Redraw;
                Redraw();
            }
        }

        protected virtual void Redraw()
        {
        }

        internal void RaiseItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        protected void RaiseItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(int position) : base(position) { }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        /// <summary>The row views the adapter gave at the last draw.</summary>
        internal readonly List<View> Rows = new List<View>();

        protected override void Redraw()
        {
            Rows.Clear();
            if (Adapter == null) return;
            for (int i = 0; i < Adapter.Count; i++)
                Rows.Add(Adapter.GetView(i, null, this));
        }

        /// <summary>Scrolls to the row; every row is on the print anyway.</summary>
        public void SetSelection(int position)
        {
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; }

        /// <summary>
        /// Raises ItemSelected on every call, even for the position already selected. Android
        /// notifies its listener only when the selected position actually changes.
        /// </summary>
        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            RaiseItemSelected(position);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>Shown toasts go on the phone's screen print.</summary>
    public class Toast : Java.Lang.Object
    {
        string text;

        /// <summary>
        /// The duration is ignored in this stub. On Android it sets how long the toast stays on
        /// screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { text = text };
        }

        public void Show()
        {
            Phone.Device.Record("toast: " + text);
        }
    }
}
