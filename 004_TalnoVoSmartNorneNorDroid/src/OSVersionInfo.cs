using Android.OS;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class OSVersionInfo : IOSVersionInfo
    {
        public string OSName => "Android";
        /// <summary>
        /// The release string such as "11", not the API level.
        /// </summary>
        public string OSVersion => Build.VERSION.Release;
    }
}
