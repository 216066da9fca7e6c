/*
 * Serves the shared IToast dependency by showing the message as a native Android toast on
 * ContextProvider's current context, long or short as asked.
 */
using Android.Widget;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.ToastProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class ToastProvider : IToast
    {
        public void Show(string aMessage, bool aLong)
        {
            Toast.MakeText(ContextProvider.CurrentContext, aMessage, aLong ? ToastLength.Long : ToastLength.Short).Show();
        }
    }
}
