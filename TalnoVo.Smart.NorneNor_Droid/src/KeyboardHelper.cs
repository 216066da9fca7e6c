/*
 * Registers the Android IKeyboardHelper with the Xamarin.Forms dependency service so shared code
 * can resolve it, though Hide's body is empty.
 */
using TalnoVo.Smart.NorneNorBase;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.KeyboardHelper))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    class KeyboardHelper : IKeyboardHelper
    {
        /// <summary>
        /// Does nothing on Android.
        /// </summary>
        public void Hide()
        {
            
        }
    }
}
