/*
 * Makes an Image visible only while IsControlEnabled is true, reacting when that flag changes
 * after attach, while taps still go through the base class.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public class ImageBindableIsEnabledBehavior : AbstractBindableIsEnabledBehavior<Image>
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (CurrentControl != null)
            {
                if (propertyName == nameof(IsControlEnabled))
                {
                    CurrentControl.IsVisible = IsControlEnabled;
                }
            }
        }
    }
}
