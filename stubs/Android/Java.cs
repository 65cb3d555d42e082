// Stand-in for Xamarin.Android's Java bindings (java.lang, java.util): only what the app calls.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public class Exception : System.Exception
    {
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action handler)
        {
            action = handler;
        }

        public void Run()
        {
            action();
        }
    }
}

namespace Java.Util
{
    public class TimeZone
    {
        internal TimeZoneInfo info;

        public static TimeZone GetTimeZone(string id)
        {
            return new TimeZone { info = id == "UTC" ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(id) };
        }
    }

    /// <summary>
    /// A Gregorian calendar set to the current time. Set changes the fields it is given and keeps
    /// the current seconds and milliseconds, as Java's does.
    /// </summary>
    public class Calendar
    {
        DateTime utc;
        TimeZone zone;

        public static Calendar GetInstance(TimeZone zone)
        {
            return new Calendar { utc = DateTime.UtcNow, zone = zone };
        }

        /// <summary>Every field unset: the epoch, with seconds and milliseconds 0.</summary>
        public void Clear()
        {
            utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        public void Set(int year, int month, int date, int hourOfDay, int minute)
        {
            DateTime local = TimeZoneInfo.ConvertTimeFromUtc(utc, zone.info);
            DateTime set = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified).AddMonths(month).AddDays(date - 1)
                .AddHours(hourOfDay).AddMinutes(minute).AddSeconds(local.Second).AddMilliseconds(local.Millisecond);
            utc = TimeZoneInfo.ConvertTimeToUtc(set, zone.info);
        }

        public long TimeInMillis
        {
            get { return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }
        }
    }
}
