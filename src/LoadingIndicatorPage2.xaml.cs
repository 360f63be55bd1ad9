/*
 * Code-behind for a second XAML page that only builds its compiled layout and adds no behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingIndicatorPage2 : ContentPage
    {
        public LoadingIndicatorPage2()
        {
            InitializeComponent();
        }

    }
}
