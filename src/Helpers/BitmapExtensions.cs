using System.IO;
using SkiaSharp;

namespace FENRATRA.Helpers
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Decodes a picture (a photo file or a saved crack image) into a bitmap.
        /// </summary>
        public static SKBitmap LoadBitmapResource(this Stream stream)
        {
            return SKBitmap.Decode(stream);
        }
    }
}
