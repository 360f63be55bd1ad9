/*
 * Page that holds the ID, part ID, lesson ID and lesson name it was given and offers two routes on
 * from them. One button opens a results page and the other a question-level page. Each handler
 * shows a loading page for about 100 ms, hides it, then pushes the next page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmQuestionNewOrLast : ContentPage
    {
        /// <summary>
        /// Set only in the constructor and read by both click handlers.
        /// </summary>
        int GlobalID;
        int GlobalPartID;
        int GlobalLissonID;
        string GlobalLesson;

        public FrmQuestionNewOrLast(int ID, int PartID, int LessonID, string lesson)
        {
            InitializeComponent();

            GlobalID = ID;
            GlobalPartID = PartID;
            GlobalLissonID = LessonID;
            GlobalLesson = lesson;
            this.Title = "اسئلة على " + GlobalLesson;


        }

        private async void BtnLast_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            
            // The loading page stays shown for about 100 ms before it is hidden and navigation
            // starts.
            await Task.Delay(100);
            
            DependencyService.Get<ILodingPageService>().HideLoadingPage();

            // Only ID, lesson ID and lesson name are passed on, while the part ID is not; the
            // other arguments are zeros and empty strings.
            await this.Navigation.PushAsync(new FrmStudentResult(0, 0, 0, 0, 0, GlobalID, GlobalLissonID, GlobalLesson, 0, "", ""));
        }

        private async void BtnNew_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();

            await Task.Delay(100);

            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            // All four stored values are passed on unchanged.
            await this.Navigation.PushAsync(new FrmLevelQustion(GlobalID, GlobalPartID, GlobalLissonID, GlobalLesson));
        }
    }
}
