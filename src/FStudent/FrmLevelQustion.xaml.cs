/*
 * Lists the visible levels read from the TblServerLevel table and opens the student question page
 * for the level the user taps. The constructor stores its four arguments and loads the list at
 * once. The selection handler passes those stored values, plus the chosen level's ID, to
 * FrmStudentQustion. Any failure while loading shows an alert in place of the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MagicGradients;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmLevelQustion : ContentPage
    {
        /// <summary>
        /// These fields hold the constructor arguments unchanged so the selection handler can
        /// forward them later.
        /// </summary>
        int GlobalID;
        int GlobalPartID;
        int GlobalLessonID;
        string GlobalLesson;
        public FrmLevelQustion(int ID, int PartID, int LessonID, string lesson)
        {
            InitializeComponent();
            GlobalID = ID;
            GlobalPartID = PartID;
            GlobalLessonID = LessonID;
            GlobalLesson = lesson;
            // Load runs after InitializeComponent because it sets lstLevelQustion, which must
            // exist by then.
            this.Load();
        }

        async void Load()
        {
            try
            {
                // Clearing the source first leaves the list empty if the query below throws.
                lstLevelQustion.ItemsSource = null;
                List<ViewLevelQustion> Thelist = new List<ViewLevelQustion>();

                using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(DBConnection.ConnectionString))
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                        // Only rows whose LevelVisible is 'yes' are read; the third column is
                        // selected but never copied.
                        System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("Select ServerLevelID,LevelName,LevelVisible From TblServerLevel where LevelVisible = 'yes'", con);
                        System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {

                            ViewLevelQustion Level = new ViewLevelQustion();
                            {
                                // Column 0 goes through ToString and Int32.Parse, so a null or
                                // non-numeric ID throws and ends in the alert.
                                Level.ServerLevelID = Int32.Parse(reader.GetValue(0).ToString());
                                Level.LevelName = reader.GetValue(1).ToString();
                            }
                            Thelist.Add(Level);
                        }
                        con.Close();
                        lstLevelQustion.ItemsSource = Thelist;
                    }
                }

            }
            catch (Exception)
            {

                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }

        private async void lstLevelQustion_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ViewLevelQustion SelectedLevel = e.SelectedItem as ViewLevelQustion;
                int LevelID = SelectedLevel.ServerLevelID;
                string LevelName = SelectedLevel.LevelName;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                // The loading page stays up for about 100 ms before it is hidden and navigation
                // starts.
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                await Navigation.PushAsync(new FrmStudentQustion(GlobalID, GlobalPartID, GlobalLessonID, GlobalLesson, LevelID));
                // Clearing the selection lets the same level be tapped again after returning to
                // this page.
                lstLevelQustion.SelectedItem = null;
            }
            catch (Exception)
            {
                lstLevelQustion.SelectedItem = null;
            }
        }
    }
}
