using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    /// <summary>
    /// Picker bound through ItemsSource, SelectedItem and ItemDisplayBinding. Its SelectedItem is
    /// sent back to the source only for a choice in the list: when ItemsSource is replaced, the
    /// entry shown before stays shown if the new list has it, and nothing is sent back.
    /// </summary>
    public class BindablePicker : Picker
    {
        public new static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay,
                propertyChanged: (aPicker, anOldValue, aNewValue) => ((Picker)aPicker).SelectedItem = aNewValue);

        private bool _isReplacingItems;

        public new object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public BindablePicker()
        {
            SelectedIndexChanged += (aSender, anArgs) =>
            {
                if (!_isReplacingItems)
                    SelectedItem = base.SelectedItem;
            };
        }

        protected override void OnPropertyChanging([CallerMemberName] string aPropertyName = null)
        {
            base.OnPropertyChanging(aPropertyName);
            if (aPropertyName != ItemsSourceProperty.PropertyName || _isReplacingItems)
                return;

            // The picker fills the new list after this call returns, so the entry shown is
            // chosen again once that is done.
            _isReplacingItems = true;
            var shownText = SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (shownText != null)
                    SelectedIndex = Items.IndexOf(shownText);
                _isReplacingItems = false;
            });
        }
    }
}
