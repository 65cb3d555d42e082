// Stand-in for Xamarin.Android's Android.Runtime: the attribute the app puts on enum parameters.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}
