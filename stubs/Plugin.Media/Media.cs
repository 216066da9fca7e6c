// Stand-in for the camera and gallery device (Xam.Plugin.Media, not served here). There is no
// camera here: the picture taken or picked is the image file that the environment variable
// MEDIA_PICTURE_FILE names; with none set, the user cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public CameraDevice DefaultCamera { get; set; }
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();

        private class Media : IMedia
        {
            private static string Picture => Environment.GetEnvironmentVariable("MEDIA_PICTURE_FILE");

            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsCameraAvailable => true;

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                return Task.FromResult(string.IsNullOrEmpty(Picture) ? null : new MediaFile(Picture));
            }

            /// <summary>The photo is stored in the options' directory, as a camera app does.</summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                if (string.IsNullOrEmpty(Picture))
                {
                    return Task.FromResult<MediaFile>(null);
                }

                var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), options.Directory ?? string.Empty);
                System.IO.Directory.CreateDirectory(folder);
                var photo = System.IO.Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}{System.IO.Path.GetExtension(Picture)}");
                File.Copy(Picture, photo, true);
                return Task.FromResult(new MediaFile(photo));
            }
        }
    }
}
