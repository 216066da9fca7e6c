/*
 * Reports the platform name as "Android" and the version as the user-visible release string from
 * Build.VERSION, for example "11".
 */
using Android.OS;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.OSVersionInfo))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class OSVersionInfo : IOSVersionInfo
    {
        public string OSName => "Android";
        public string OSVersion => Build.VERSION.Release;
    }
}
