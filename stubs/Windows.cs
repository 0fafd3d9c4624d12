// Stand-in for the phone's runtime: the sizes, elements and transforms that the library uses,
// holding their values for the imaging in Imaging.cs.
namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public abstract class UIElement
    {
    }
}

namespace System.Windows.Controls
{
    public class Image : UIElement
    {
        public Media.ImageSource Source { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }

    public abstract class Transform
    {
    }

    public class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;
    }
}
