// Stand-in for the phone's runtime: bitmaps, their rendering from an image element and their JPEG
// encoding, with the pixel work handed on to SixLabors.ImageSharp.
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        protected Image<Rgba32> pixels;

        public int PixelWidth
        {
            get { return GetPixels().Width; }
        }

        public int PixelHeight
        {
            get { return GetPixels().Height; }
        }

        internal virtual Image<Rgba32> GetPixels()
        {
            return pixels;
        }
    }

    public class BitmapImage : BitmapSource
    {
        private readonly Uri uriSource;

        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            this.uriSource = uriSource;
        }

        public void SetSource(Stream streamSource)
        {
            pixels = Image.Load<Rgba32>(streamSource);
        }

        internal override Image<Rgba32> GetPixels()
        {
            // A bitmap made from a Uri reads its file when its pixels are first needed. The
            // Uri's backslashes stand for this system's separator.
            if (pixels == null && uriSource != null)
            {
                pixels = Image.Load<Rgba32>(uriSource.LocalPath.Replace('\\', Path.DirectorySeparatorChar));
            }
            return pixels;
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(UIElement element, Transform transform)
        {
            // Renders the image element at its width and height, scaled by the transform.
            var image = (Controls.Image)element;
            var scale = (ScaleTransform)transform;
            var width = (int)Math.Round(image.Width * scale.ScaleX);
            var height = (int)Math.Round(image.Height * scale.ScaleY);
            pixels = ((BitmapSource)image.Source).GetPixels().Clone(x => x.Resize(width, height));
        }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (var image = bitmap.GetPixels().Clone(x => x.Resize(targetWidth, targetHeight)))
            {
                image.SaveAsJpeg(targetStream, new JpegEncoder { Quality = quality });
            }
        }
    }
}
