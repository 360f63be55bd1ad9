// Stand-in for MagicGradients: holds the gradient's values; drawing it is a renderer's work.
using Xamarin.Forms;

namespace MagicGradients
{
    public class GradientView : ContentView
    {
        public CssGradientSource GradientSource { get; set; }
    }

    public class CssGradientSource
    {
        public string Stylesheet { get; set; }
    }
}
