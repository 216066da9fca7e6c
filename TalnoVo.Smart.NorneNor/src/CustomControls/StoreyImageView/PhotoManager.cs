/*
 * Lets the user take a photo or pick one from the gallery through an action sheet, reads the
 * chosen file into a MediaFileData and hands it to a callback. GetPicture drives the flow.
 * TakePicture and OpenGallery wrap the media plugin calls in continuations that turn failures and
 * cancellations into a null file, showing an alert on failure. ToMediaFileData maps a null file to
 * null, so in those cases the callback receives null. The continuations run on a scheduler taken
 * from the synchronization context that is current when they are set up.
 */
using System;
using System.Threading.Tasks;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.NorneNor.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using TalnoVo.Smart.Lang.Resources;

// ReSharper disable once CheckNamespace
namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    /// <summary>
    /// All method related to photo operations are placed to this class
    /// </summary>
    internal class PhotoManager
    {
        /// <summary>
        /// Select picture from Gallery or take new one from Camera
        /// </summary>
        /// <param name="anUpdateAction">Action, that get picture</param>
        public static async void GetPicture(Action<MediaFileData> anUpdateAction)
        {
            await CrossMedia.Current.Initialize();

            // The result is the text of the chosen button, so the branches compare it with the
            // same resource strings; any other result, including the cancel button, returns
            // without calling the callback.
            string action = await Application.Current.MainPage.DisplayActionSheet(TextResources.ChooseSource, null, null, TextResources.TakePhoto, TextResources.strDlgMetaKonfigCaption, TextResources.rsBtnCancel);

            if (action == TextResources.TakePhoto)
            {
                if (CrossMedia.Current.IsCameraAvailable)
                {
                    var orientationProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IDeviceOrientation>();
                    // Orientation stays restricted while the camera is open and is released only
                    // after the callback has run.
                    orientationProvider.RestrictOrientation(true);

                    var mediaFile = await TakePicture();
                    // Receives null when the capture was cancelled or failed.
                    anUpdateAction(ToMediaFileData(mediaFile));

                    orientationProvider.RestrictOrientation(false);
                }
                else
                {
                    // The callback is not called when no camera is available.
                    await Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, TextResources.CameraIsNotAvailable, TextResources.rsBtnCancel);
                }
            }
            else if (action == TextResources.strDlgMetaKonfigCaption)
            {
                var mediaFile = await OpenGallery();
                anUpdateAction(ToMediaFileData(mediaFile));
            }
        }

        public static void ShowNoMemoryAccessAlert()
        {
            // The alert is not awaited, so this returns before the user dismisses it.
            Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, TextResources.strNoMemoryAccess, TextResources.rsBtnOK);
        }

        private static async Task<MediaFile> OpenGallery()
        {
            // The faulted and cancelled branches are checked first because reading Result on a
            // faulted task would rethrow; both yield null.
            return await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, t.Exception.InnerException?.ToString(), TextResources.rsBtnOK);
                }
                else if (t.IsCanceled)
                {
                }
                else
                {
                    return t.Result;
                }

                return null;
            }, GetSynchronizationContext());
        }

        private static async Task<MediaFile> TakePicture()
        {
            // Photos go to an app directory rather than the device album, and the folder is then
            // hidden from the gallery.
            var options = new StoreCameraMediaOptions
            {
                CompressionQuality = 70,
                DefaultCamera = CameraDevice.Rear,
                Directory = ".talnovo_temp",
                SaveToAlbum = false,
            };

            return await CrossMedia.Current.TakePhotoAsync(options).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // Unlike the gallery path, a failed capture shows the fixed no-memory-access
                    // text rather than the exception text.
                    Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, TextResources.strNoMemoryAccess, TextResources.rsBtnOK);
                }
                else if (t.IsCanceled)
                {
                }
                else
                {
                    if (t.Result != null)
                    {
                        ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFileProvider>().HideFolderFromGallery(t.Result.Path);
                    }

                    return t.Result;
                }

                return null;
            }, GetSynchronizationContext());
            
        }
        /// <summary>
        /// Returns null for a null file or null stream; otherwise reads the stream and closes it.
        /// </summary>
        private static MediaFileData ToMediaFileData(MediaFile aMediaFile)
        {
            using (var stream = aMediaFile?.GetStream())
            {
                if (stream != null)
                {
                    var bytes = stream.ToByteArray();
                    // On iOS the bytes are passed through the graphics provider's
                    // RotateImageIfNeeded before being wrapped with the file path.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        bytes = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IGraphicsProvider>()
                            .RotateImageIfNeeded(bytes);
                    }
                    return new MediaFileData(aMediaFile.Path, bytes);
                }
            }
            return null;
        }

        private static TaskScheduler GetSynchronizationContext()
        {
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
            // when the calling thread has no synchronization context.
            return TaskScheduler.FromCurrentSynchronizationContext();
        }
    }
}
