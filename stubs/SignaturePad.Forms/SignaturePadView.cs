// Stand-in for SignaturePad.Forms, which no registry serves here: only what the app calls. The
// pad keeps the strokes the finger drew and GetImageStreamAsync draws them with SkiaSharp; it
// gives null when nothing was drawn.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png, Jpeg
    }

    /// <summary>
    /// Unlike the real pad, this stub adds no child views, so nothing appears on screen: no prompt,
    /// no drawn strokes and no clear button. PromptText is kept but never drawn.
    /// </summary>
    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "Sign here");

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        /// <summary>The strokes the finger drew, each a list of points in the pad's units.</summary>
        public List<IList<Point>> Strokes { get; } = new List<IList<Point>>();

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (Strokes.All(s => s.Count == 0))
                return Task.FromResult<Stream>(null);
            var points = Strokes.SelectMany(s => s).ToList();
            var margin = StrokeWidth;
            var width = (int)(points.Max(p => p.X) + 2 * margin) + 1;
            var height = (int)(points.Max(p => p.Y) + 2 * margin) + 1;
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = StrokeWidth, IsAntialias = true, StrokeCap = SKStrokeCap.Round })
            {
                paint.Color = new SKColor((byte)(StrokeColor.R * 255), (byte)(StrokeColor.G * 255), (byte)(StrokeColor.B * 255));
                surface.Canvas.Clear(SKColors.White);
                foreach (var stroke in Strokes.Where(s => s.Count > 0))
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        foreach (var point in stroke.Skip(1))
                            path.LineTo((float)point.X, (float)point.Y);
                        surface.Canvas.DrawPath(path, paint);
                    }
                }
                var data = surface.Snapshot().Encode(format == SignatureImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 100);
                return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
            }
        }
    }
}
