// Stand-in for Plugin.InputKit: radio buttons in a group; checking one unchecks the others.
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButton : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false,
            propertyChanged: (b, o, n) => { if ((bool)n) (((RadioButton)b).Parent as RadioButtonGroupView)?.Uncheck((RadioButton)b); });

        /// <summary>
        /// These are plain properties here, so bindings never update them, unlike InputKit's
        /// bindable Text, TextColor and Color.
        /// </summary>
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Color Color { get; set; }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public class RadioButtonGroupView : StackLayout
    {
        internal void Uncheck(RadioButton chosen)
        {
            foreach (var other in Children.OfType<RadioButton>().Where(r => r != chosen))
                other.IsChecked = false;
        }
    }
}
