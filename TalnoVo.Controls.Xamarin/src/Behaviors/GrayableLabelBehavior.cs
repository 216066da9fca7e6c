/*
 * Colors a Label's text from IsControlEnabled, using EnabledTextColor or DisabledTextColor, while
 * the base class still handles taps.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public class GrayableLabelBehavior : AbstractBindableIsEnabledBehavior<Label>
    {
        /// <summary>
        /// The default is black with an alpha of 47 out of 255, a mostly transparent black.
        /// </summary>
        public static readonly BindableProperty DisabledTextColorProperty =
           BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(GrayableLabelBehavior), Color.FromRgba(0, 0, 0, 47), BindingMode.OneWay);

        public Color DisabledTextColor
        {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }

        public static readonly BindableProperty EnabledTextColorProperty =
           BindableProperty.Create(nameof(EnabledTextColor), typeof(Color), typeof(GrayableLabelBehavior), Color.Black, BindingMode.OneWay);

        public Color EnabledTextColor
        {
            get { return (Color)GetValue(EnabledTextColorProperty); }
            set { SetValue(EnabledTextColorProperty, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (CurrentControl != null)
            {
                // Only a change of IsControlEnabled recolors the label. An edit to either color
                // takes effect at the next toggle, and because the flag starts false the label
                // keeps its own color until the flag first changes.
                if (propertyName == nameof(IsControlEnabled))
                {
                    CurrentControl.TextColor = IsControlEnabled ? EnabledTextColor : DisabledTextColor;
                }
            }
        }
    }
}
