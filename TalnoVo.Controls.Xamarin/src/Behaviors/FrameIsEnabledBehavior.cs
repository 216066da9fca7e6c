/*
 * Shows or hides a Frame and its Content together according to IsControlEnabled, on top of the
 * base class's tap-to-command handling, so a disabled frame becomes invisible rather than greyed.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public class FrameIsEnabledBehavior : AbstractBindableIsEnabledBehavior<Frame>
    {
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (CurrentControl != null)
            {
                if (propertyName == nameof(IsControlEnabled))
                {
                    CurrentControl.IsVisible = IsControlEnabled;
                    CurrentControl.Content.IsVisible = IsControlEnabled;
                }
            }
        }
    }
}
