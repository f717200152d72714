// Stand-in for Xam.Plugin.Media, which no registry serves here: the phone's camera. The phone
// hands it the picture the user takes next (NextPhoto); TakePhotoAsync copies that picture to a
// temporary file and returns it, or null when none was handed, as when the user cancels.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small, Medium, Large, Full, Custom, MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class MediaImplementation : IMedia
    {
        /// <summary>The picture the camera takes next; the phone sets it, a photo uses it up.</summary>
        public string NextPhoto { get; set; }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var picture = NextPhoto;
            NextPhoto = null;
            if (string.IsNullOrEmpty(picture) || !File.Exists(picture))
                return Task.FromResult<MediaFile>(null);
            var folder = Path.Combine(Path.GetTempPath(), "camera-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options?.Name ?? Path.GetFileName(picture));
            File.Copy(picture, path);
            return Task.FromResult(new MediaFile(path));
        }
    }

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }
}
