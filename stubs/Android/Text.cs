// Stand-in for Android.Text: the arguments of TextView.AfterTextChanged.
using System;

namespace Android.Text
{
    public class AfterTextChangedEventArgs : EventArgs
    {
    }
}
