// Stand-in for FFImageLoading.Forms: the cached image is a plain Xamarin.Forms Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
