/*
 * Keeps an Entry's numeric text in the TextFormat layout and tells its ExpressionViewModel when
 * editing starts and stops. The behavior takes the Entry's BindingContext, which the cast requires
 * to be an ExpressionViewModel or null. It reformats on every context change and whenever the
 * Entry loses focus, and it switches the model's edit mode on focus and unfocus. Formatting writes
 * into the model's ValueAsText and Value, not into the Entry directly.
 */
using TalnoVo.Controls.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalnoVo.Controls.Behaviors
{
    public class ExpressionEntryFormatBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty TextFormatProperty =
              BindableProperty.Create(nameof(TextFormat), typeof(string), typeof(ExpressionEntryFormatBehavior), null, BindingMode.OneWay);

        Entry EntryControl { get; set; }

        public string TextFormat
        {
            get { return (string)GetValue(TextFormatProperty); }
            set { SetValue(TextFormatProperty, value); }
        }

        static CultureInfo CurrentCulture
        {
            get
            {
                return CultureInfo.CurrentCulture;
            }
        }

        ExpressionViewModel ExpressionViewModel
        {
            get
            {
                return (ExpressionViewModel)BindingContext;
            }
        }

        protected override void OnAttachedTo(Entry anEntry)
        {
            anEntry.Focused += OnEntryFocused;
            anEntry.Unfocused += OnEntryUnfocused;
            anEntry.BindingContextChanged += OnEntryBindingContextChanged;
            EntryControl = anEntry;
        }

        protected override void OnDetachingFrom(Entry anEntry)
        {
            anEntry.Unfocused -= OnEntryUnfocused;
            anEntry.Focused -= OnEntryFocused;
            anEntry.BindingContextChanged -= OnEntryBindingContextChanged;
            EntryControl = null;
        }

        void OnEntryBindingContextChanged(object sender, EventArgs e)
        {
            var entry = (Entry)sender;
            BindingContext = entry.BindingContext;
            FormatEntryText(TextFormat);
        }

        void OnEntryFocused(object aSender, FocusEventArgs aFocusEventArgs)
        {
            this.ExpressionViewModel?.SetEditMode(true);
        }

        void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            // Reformatting comes before edit mode is turned off, so the model gets the formatted
            // text while it is still in edit mode.
            FormatEntryText(TextFormat);
            this.ExpressionViewModel?.SetEditMode(false);
        }

        private void FormatEntryText(string aTextFormat)
        {
            if (this.ExpressionViewModel == null)
            {
                return;
            }

            // The model's text goes through the helper with the current culture before parsing; a
            // null result falls back to formatting Value itself.
            string entryTextValue = StringHelper.ReplaceDecimalSeparatorWithDifferentCulture(this.ExpressionViewModel.ValueAsText, CurrentCulture);
            entryTextValue = entryTextValue ?? this.ExpressionViewModel.Value.ToString(aTextFormat, CurrentCulture);

            double formattedEntryTextValue;
            // Example with TextFormat "F2" and a culture that uses a period as decimal separator:
            // "3.14159" parses, ValueAsText becomes "3.14" and Value becomes the unrounded
            // 3.14159. NumberStyles.Float allows no group separators, so "1,234.5" fails and the
            // else branch rebuilds the text from Value.
            if (!String.IsNullOrEmpty(aTextFormat) && !String.IsNullOrEmpty(entryTextValue)
                    && Double.TryParse(entryTextValue, NumberStyles.Float, CurrentCulture, out formattedEntryTextValue))
            {
                this.ExpressionViewModel.ValueAsText = formattedEntryTextValue.ToString(aTextFormat, CurrentCulture);
                this.ExpressionViewModel.Value = formattedEntryTextValue;
            }
            else
            {
                // Also taken when TextFormat is null or empty, and then Value is written in the
                // general format.
                this.ExpressionViewModel.ValueAsText = this.ExpressionViewModel.Value.ToString(aTextFormat, CurrentCulture);
            }
        }
    }
}
