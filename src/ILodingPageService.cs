/*
 * Shows and hides a loading page. InitLoadingPage must run before ShowLoadingPage, which pushes
 * that page modally without animation. HideLoadingPage pops whatever modal page is on top, and
 * neither call waits for its navigation task.
 */
using Xamarin.Forms;

[assembly: Dependency(typeof(NewTeacher.LodingPageService))]
namespace NewTeacher
{
    public interface ILodingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage);
        void ShowLoadingPage();
        void HideLoadingPage();
    }

    // Shows the loading page modally over the app's navigation.
    public class LodingPageService : ILodingPageService
    {
        ContentPage loadingPage;

        public void InitLoadingPage(ContentPage loadingIndicatorPage) => loadingPage = loadingIndicatorPage;

        public void ShowLoadingPage() => Application.Current.MainPage.Navigation.PushModalAsync(loadingPage, false);

        public void HideLoadingPage() => Application.Current.MainPage.Navigation.PopModalAsync(false);
    }
}
