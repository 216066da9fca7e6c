/*
 * Declares the services that each platform supplies through the dependency service provider:
 * files, images, culture, network state, OS version and toasts. It also splits a platform locale
 * string to get its language code.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNorBase.DependencyServices
{
    public interface IFileProvider
    {
        byte[] ReadFileBytes(string aFilePath);

        bool HasPermissionToSaveFile();

        /// <summary>Returns the path the file was saved under.</summary>
        string SaveFile(byte[] aFileBytes, string aFilePath);

        string GetRootDirectory();

        void HideFolderFromGallery(string aPath);

        /// <summary>
        /// The callback receives the exception raised when no app can open the PDF.
        /// </summary>
        void OpenPdfFile(string aFileName, Action<Exception> anOnNoPdfAppException);
    }

    public interface IGraphicsProvider
    {
        byte[] ResizeImage(byte[] anImageData, int aNewImageWidth, int aNewImageHeight);

        byte[] RotateImageIfNeeded(byte[] anImageData);

        Size GetImageSize(byte[] anImageBytes);
    }

    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }

    public interface INetworkConnection
    {
        bool IsConnected { get; }

        /// <summary>
        /// Call this before reading IsConnected, as PerformCommunicationAndCheckStatus does.
        /// </summary>
        void CheckNetworkConnection();
    }

    public interface IOSVersionInfo
    {
        string OSName { get; }

        string OSVersion { get; }
    }

    public interface IToast
    {
        void Show(string aMessage, bool aLong);
    }

    /// <summary>A platform locale such as "en_GB" or "de-CH", split into language and region.</summary>
    public class PlatformCulture
    {
        public PlatformCulture(string aPlatformCultureString)
        {
            // Underscores become hyphens, so "en_GB" and "de-CH" both split on '-', and parts[0]
            // gives "en" and "de". A string with no separator stays whole, and null makes Replace
            // throw.
            var parts = aPlatformCultureString.Replace("_", "-").Split('-');
            LanguageCode = parts[0];
        }

        public string LanguageCode { get; }
    }
}
