/*
 * Reports the device orientation to the shared code, which reaches it through the Xamarin.Forms
 * dependency service, by comparing the pixel height and width of the default display in its
 * current rotation.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using TalnoVo.Smart.NorneNorBase;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.DeviceOrientationProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    class DeviceOrientationProvider : IDeviceOrientation
    {
        public static void Init()
        {
        }

        public DeviceOrientations GetOrientation()
        {
            var windowManager = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var metrics = new DisplayMetrics();
            windowManager.DefaultDisplay.GetMetrics(metrics);
            // Only a strictly taller display counts as portrait, so 1080x1920 gives Portrait while
            // 1920x1080 and a square 1000x1000 both give Landscape.
            if (metrics.HeightPixels > metrics.WidthPixels)
                return DeviceOrientations.Portrait;
            return DeviceOrientations.Landscape;
        }

        public void RestrictOrientation(bool aRestrict)
        {
            
        }
    }
}
