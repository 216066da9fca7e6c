using TalnoVo.Smart.NorneNorBase;
using Android.Views.InputMethods;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms;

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
