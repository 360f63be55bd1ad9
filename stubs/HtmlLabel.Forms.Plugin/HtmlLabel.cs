// Stand-in for HtmlLabel.Forms.Plugin: a plain Label (drawing HTML is a renderer's work).
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
