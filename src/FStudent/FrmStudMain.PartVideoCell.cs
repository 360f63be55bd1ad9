/*
 * Builds the item template for the video-part list: a bold, centered black label bound to each
 * item's PartVideoName, placed in a stack layout inside a rounded, red-bordered white frame. The
 * list sets each cell's BindingContext to its item, which is where the binding gets its value.
 */
using System.ComponentModel;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmStudMain : TabbedPage
    {
        // Item layout for the list of video parts.
        private static ViewCell CreatePartVideoCell()
        {
            var nameLabel = new Label
            {
                FontSize = 23,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The binding uses a path string, so if an item has no PartVideoName property the
            // label just stays empty.
            nameLabel.SetBinding(Label.TextProperty, "PartVideoName");

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            layout.Children.Add(nameLabel);

            // new Color(1, 1, 1, 1) is opaque white, with components on a 0–1 scale.
            var frame = new Frame
            {
                CornerRadius = 10f,
                BorderColor = Color.Red,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = new Color(1, 1, 1, 1),
                Content = layout
            };

            return new ViewCell { View = frame };
        }
    }
}
