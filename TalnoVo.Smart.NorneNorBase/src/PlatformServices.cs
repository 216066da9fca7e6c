namespace TalnoVo.Smart.NorneNorBase
{
    public interface IKeyboardHelper
    {
        void Hide();
    }

    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();

        void RestrictOrientation(bool aRestrict);
    }

    public interface IHtmlViewerDataProvider
    {
        /// <summary>The address the help document of that name is loaded from.</summary>
        string GetBaseUrl(string aPageName);
    }
}
