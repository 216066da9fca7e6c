// Stand-ins for the Android builds of Plugin.CurrentActivity, Xamarin.Essentials (its Platform
// class) and MR.Gestures (its licence setting): what the Android head calls.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        private class CurrentActivity : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }

        public static ICurrentActivity Current { get; } = new CurrentActivity();
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>The device API needs nothing of the activity here.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        /// <summary>Permission requests are granted at once on this device; nothing waits for a result.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace MR.Gestures.Android
{
    public static class Settings
    {
        /// <summary>The gesture library's licence key; without one it runs unlicensed.</summary>
        public static string LicenseKey { get; set; }
    }
}
