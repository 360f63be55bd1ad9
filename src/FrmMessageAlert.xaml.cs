/*
 * Page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrmMessageAlert : ContentPage
	{
		public FrmMessageAlert ()
		{
			InitializeComponent ();
		}
	}
}
