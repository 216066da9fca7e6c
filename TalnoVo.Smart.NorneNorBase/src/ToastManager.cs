/*
 * Shows a toast through the platform IToast of the shared application manager. With no services
 * factory or no registered IToast, the message is dropped silently.
 */
using TalnoVo.Smart.NorneNorBase.DependencyServices;

namespace TalnoVo.Smart.NorneNorBase
{
    /// <summary>Short messages shown by the platform over the current page.</summary>
    public static class ToastManager
    {
        public static void ShowToastShort(string aMessage) => Show(aMessage, false);

        public static void ShowToastLong(string aMessage) => Show(aMessage, true);

        private static void Show(string aMessage, bool aLong)
        {
            ApplicationManagerSingleton.Current.DependencyServiceProvider?.Get<IToast>()?.Show(aMessage, aLong);
        }
    }
}
