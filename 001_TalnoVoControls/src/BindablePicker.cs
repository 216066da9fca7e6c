using Xamarin.Forms;

namespace TalnoVo.Controls
{
    /// <summary>
    /// Picker bound through ItemsSource, SelectedItem and ItemDisplayBinding.
    /// </summary>
    public class BindablePicker : Picker
    {
    }
}
