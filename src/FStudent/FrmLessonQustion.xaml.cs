/*
 * Lists the visible lessons of one video part, newest first, and opens the question screen for the
 * lesson the user taps. The constructor queries the lesson table synchronously by part ID and
 * binds the rows. The tap handler forwards the stored ID and part ID with the chosen lesson's ID
 * and name, then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmLessonQustion : ContentPage
    {
        /// <summary>
        /// Kept only to pass on to the question page.
        /// </summary>
        int GlobalID;
        int GlobalPartID;

        public FrmLessonQustion(int ID,int PartID)
        {
            InitializeComponent();
            GlobalID = ID;
            GlobalPartID = PartID;
            lstLessonQustion.ItemsSource = null;
            List<ViewLessonQustion> lstLesson = new List<ViewLessonQustion>();
            using (var conn = new System.Data.SqlClient.SqlConnection(DBConnection.ConnectionString))
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                    // Newest lesson first.
                    var Command = new System.Data.SqlClient.SqlCommand("Select ServerLessonID,ServerPartVideoID,LessonName,LessonVisible From TblServerLesson where LessonVisible = 'yes' and ServerPartVideoID=@PartID" + " ORDER BY ServerLessonID DESC", conn);
                    Command.Parameters.AddWithValue("@PartID", GlobalPartID.ToString());
                    var Reader = Command.ExecuteReader();
                    while (Reader.Read())
                    {
                        // Columns are read by position (0 lesson ID, 1 part ID, 2 name), so the
                        // IDs depend on the SELECT order; a NULL ID becomes an empty string and
                        // int.Parse throws.
                        lstLesson.Add(new ViewLessonQustion()
                        {
                            ServerLessonID = int.Parse(Reader.GetValue(0).ToString()),
                            ServerPartVideoID = int.Parse(Reader.GetValue(1).ToString()),
                            LessonName = Reader.GetValue(2).ToString()
                        });
                    }
                    conn.Close();
                    // The list is bound only after the reader loop finishes.
                    lstLessonQustion.ItemsSource = lstLesson;
                }
            }
        }

        private async void lstLessonQustion_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ViewLessonQustion SelectedItem = (ViewLessonQustion)e.SelectedItem;
                int ide = SelectedItem.ServerLessonID;
                string Lesson = SelectedItem.LessonName;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                // The loading page stays up for about 100 ms and is hidden before navigation
                // starts.
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                await Navigation.PushAsync(new FrmQuestionNewOrLast(GlobalID, GlobalPartID,ide,Lesson));
                // Clearing the selection raises this handler again with a null item, so
                // SelectedItem.ServerLessonID throws and the catch below runs instead of
                // navigating.
                lstLessonQustion.SelectedItem = null;
            }
            catch (Exception)
            {
                lstLessonQustion.SelectedItem = null;
            }
        }

    }
}
