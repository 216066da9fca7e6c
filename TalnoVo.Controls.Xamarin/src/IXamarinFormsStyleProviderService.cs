namespace TalnoVo.Controls
{
    using Xamarin.Forms;

    /// <summary>
    /// Provides access to custom renderer style properties.
    /// Project-specific colors etc.
    /// </summary>
    public interface IXamarinFormsStyleProviderService
    {
        /// <summary>
        /// When false, the platform cursor color settings below are meant to be ignored.
        /// </summary>
        bool UseCustomCursorColor { get; }
        Color IOSCustomCursorColor { get; }
        /// <summary>
        /// Index of an Android cursor resource rather than a color value.
        /// </summary>
        int DroidCustomCursorResourceIndex { get; }
    }
}
