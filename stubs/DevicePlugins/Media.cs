// Stand-in for Plugin.Media: the stand-in phone has no camera; its gallery hands over the picture
// the phone was given (Phone.GalleryPhotoPath).
using System.IO;
using System.Threading.Tasks;
using DevicePlugins;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : System.IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PhoneMedia();

        class PhoneMedia : IMedia
        {
            public bool IsCameraAvailable => false;
            public bool IsTakePhotoSupported => false;
            public bool IsPickPhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// Gives null at once, as Plugin.Media does on a cancelled capture.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);

            /// <summary>
            /// Hands over Phone.GalleryPhotoPath once and clears it; no path gives null, like a
            /// cancelled pick.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync()
            {
                string path = Phone.GalleryPhotoPath;
                Phone.GalleryPhotoPath = null;
                return Task.FromResult(path == null ? null : new MediaFile(path));
            }
        }
    }
}
