/*
 * Returns the activity tracked by the current-activity plugin as the Android context, or the Forms
 * context when no activity is tracked.
 */
using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor_Droid
{
    static class ContextProvider
    {
        public static Context CurrentContext => CrossCurrentActivity.Current.Activity ?? Xamarin.Forms.Forms.Context;
    }
}
