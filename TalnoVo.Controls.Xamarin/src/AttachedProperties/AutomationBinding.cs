/*
 * Exposes an attached string property whose change handler copies a non-empty value into an
 * Element's AutomationId while that is still null.
 */
namespace TalnoVo.Controls.AttachedProperties
{
    using Xamarin.Forms;

    public class AutomationBinding
    {
        public static readonly BindableProperty AutomationIdProperty =
            BindableProperty.CreateAttached("AutomationId", typeof(string), typeof(AutomationBinding), string.Empty,
                BindingMode.OneWay, null, OnAutomationIdChanged);

        public static string GetAutomationId(BindableObject target)
        {
            return (string)target.GetValue(AutomationIdProperty);
        }

        public static void SetAutomationId(BindableObject target, string value)
        {
            target.SetValue(AutomationIdProperty, value);
        }

        private static void OnAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = bindable as Element;
            // Null becomes an empty string, so the check below treats it the same as empty.
            var self = newValue == null ? "" : newValue.ToString();

            // Only the first non-empty value takes effect: once AutomationId is set, later changes
            // are ignored, as are non-Element targets.
            if (element != null && element.AutomationId == null && !string.IsNullOrEmpty(self))
            {
                element.AutomationId = self;
            }
        }
    }
}
