/*
 * Loads a student's monthly exams for one stage and lists them, then opens the chosen exam. The
 * constructor stores the student ID, stage ID and student type, then calls Load synchronously.
 * Load picks one of two stored procedures by student type and binds the returned rows to the list.
 * Selecting a row briefly shows a loading page, pops this page and pushes the exam video page with
 * the student ID and the exam's name and ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmNewExamMonth : ContentPage
    {
        /// <summary>
        /// Set only in the constructor, then read by Load and by the selection handler.
        /// </summary>
        int GlobalID; int GlobalStagID; string GlobalTypeStudent;
        public FrmNewExamMonth(int ID, int stagID, string typStudent)
        {
            InitializeComponent();
            GlobalID = ID;
            GlobalStagID = stagID;
            GlobalTypeStudent = typStudent;
            // Called after InitializeComponent because Load assigns lstLatExamMonth.ItemsSource,
            // which needs the XAML controls to exist.
            Load();

        }
        private void Load()
        {
            try
            {
                List<ViewLastExamMonth> lisLatest = new List<ViewLastExamMonth>();

                // Exact, case-sensitive match on "local"; any other value, including null, takes
                // the online procedure branch.
                if (GlobalTypeStudent == "local")
                {
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        // A newly created connection starts closed, so this block always runs.
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                            SqlCommand cmd = new SqlCommand("[ProNewExamMonth]", con);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(new SqlParameter("@StudentID", GlobalID));
                            cmd.Parameters.Add(new SqlParameter("@StageID", GlobalStagID));
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // int.Parse throws on a null or non-numeric ID; the catch then
                                // runs before ItemsSource is set, so the list shows nothing.
                                lisLatest.Add(new ViewLastExamMonth
                                {
                                    ServerMonthExamID = int.Parse(dr["ServerMonthExamID"].ToString()),  
                                    ServerExamName = dr["ServerExamName"].ToString(),
                                });
                            }
                            dr.Close();
                            // An empty result still binds, giving an empty list rather than an
                            // error.
                            lstLatExamMonth.ItemsSource = lisLatest;
                        }
                    }
                }
                else
                {
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                            SqlCommand cmd = new SqlCommand("[ProNewExamMonthOnline]", con);
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(new SqlParameter("@StudentID", GlobalID));
                            cmd.Parameters.Add(new SqlParameter("@StageID", GlobalStagID));
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                lisLatest.Add(new ViewLastExamMonth
                                {
                                    ServerMonthExamID = int.Parse(dr["ServerMonthExamID"].ToString()),  
                                    ServerExamName = dr["ServerExamName"].ToString(),
                                });
                            }
                            dr.Close();
                            lstLatExamMonth.ItemsSource = lisLatest;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as a connection, procedure or parse error, ends here with one
                // generic alert; the call is not awaited.
                DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
        private async void lstLatExamMonth_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // When SelectedItem is later set to null, this event can fire with a null item;
                // the member access then throws and the catch path handles it.
                var v = (ViewLastExamMonth)e.SelectedItem;
                int examid = v.ServerMonthExamID;
                String examname = v.ServerExamName;

                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                // The 100 ms pause gives the loading page time to appear before navigation starts.
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Popping before pushing means the exam page takes this page's place on the
                // navigation stack instead of stacking above it.
                await Application.Current.MainPage.Navigation.PopAsync();
                await Application.Current.MainPage.Navigation.PushAsync(new FrmStartExamVedio(GlobalID, examname, examid, "امتحان شهرى"));

                // Clearing the selection lets the same row be chosen again.
                lstLatExamMonth.SelectedItem = null;
            }
            catch (Exception)
            {
                lstLatExamMonth.SelectedItem = null;
            }
        }
    }
}
