/*
 * Returns the device's Settings.Secure ANDROID_ID, read through the application context's content
 * resolver.
 */
using Android.App;
using Android.Provider;

namespace bAccessPhone.Droid
{
    public class UniqueId
    {
        public string GetIdentifier()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
