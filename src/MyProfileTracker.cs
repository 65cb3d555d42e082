using System;
using Xamarin.Facebook;

namespace ElteVex
{
    /// <summary>
    /// Passes Facebook's profile changes on as an event, with the new profile (null once the
    /// account signs out).
    /// </summary>
    public class MyProfileTracker : ProfileTracker
    {
        public event EventHandler<OnProfileChangedEventArgs> mOnProfileChanged;

        protected override void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile)
        {
            mOnProfileChanged?.Invoke(this, new OnProfileChangedEventArgs(currentProfile));
        }
    }

    public class OnProfileChangedEventArgs : EventArgs
    {
        public Profile mProfile;

        public OnProfileChangedEventArgs(Profile profile)
        {
            mProfile = profile;
        }
    }
}
