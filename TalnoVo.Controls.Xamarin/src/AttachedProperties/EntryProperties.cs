/*
 * Declares an attached boolean, true by default, read and written through the Get and Set pair; it
 * only stores the flag, since no change callback is registered.
 */
namespace TalnoVo.Controls.AttachedProperties
{
    using Xamarin.Forms;

    public static class EntryProperties
    {
        public static readonly BindableProperty AutoSelectOnFocusProperty =
            BindableProperty.CreateAttached(
                nameof(EntryPropertyNames.AutoSelectOnFocus),
                typeof (bool),
                typeof (EntryProperties),
                defaultValue: true);

        public static bool GetAutoSelectOnFocus(BindableObject view)
        {
            return (bool)view.GetValue(AutoSelectOnFocusProperty);
        }

        public static void SetAutoSelectOnFocus(BindableObject view, bool value)
        {
            view.SetValue(AutoSelectOnFocusProperty, value);
        }

        /// <summary>
        /// Serves only as the nameof source above, giving the registered name AutoSelectOnFocus.
        /// </summary>
        private static class EntryPropertyNames
        {
            public static bool AutoSelectOnFocus { get; set; }
        }
    }
}
