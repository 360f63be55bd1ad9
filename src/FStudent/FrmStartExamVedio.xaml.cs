/*
 * Gates the start of a video exam for one student. The constructor stores the arguments and runs
 * Load, which either marks the exam as available straight away or looks up a visible exam for the
 * video in TblServerVideoExam, keeping its ID in GlobalVedioExamID and choosing which label stays
 * visible. When Start is tapped, BtnStart_Clicked briefly shows a loading page. It then replaces
 * this page with FrmExamVedio, but for the ordinary path only if TblServerVideoExamAnswer has no
 * answer row for this student and exam. GlobalVedioExamID is the state the two methods share.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrmStartExamVedio : ContentPage
	{
        string Globalvedionam;
        int GlobalVedioID;
        int GlobalID;
        /// <summary>
        /// Set by Load from the exam row and read by BtnStart_Clicked; stays 0 when no visible exam
        /// row exists or the link takes the first branch.
        /// </summary>
        int GlobalVedioExamID=0;
        string GlobalLinkVedio;

        /// <summary>
        /// Load is not awaited, but it has no await before its query, so the lookup finishes before
        /// the constructor returns.
        /// </summary>
        public FrmStartExamVedio(int ID , string vedionam , int VedioID,string link)
		{
			InitializeComponent();
            Globalvedionam = vedionam;
            GlobalVedioID = VedioID;
            GlobalID = ID;
            GlobalLinkVedio = link;

            Title = "بدء الإمتحان ";
            Load();
        }
        async void   Load()
        {
            try
            {
                // This fixed link value skips the database and always shows the exam label.
                if (GlobalLinkVedio == "امتحان شهرى")
                {
                    lblAlert.IsVisible = false;
                    lblExam.IsVisible = true;

                }
                else {
                    using (SqlConnection Connection = new SqlConnection(DBConnection.ConnectionString))
                    {
                        // A newly created connection is closed, so this block always runs.
                        if (Connection.State == ConnectionState.Closed)
                        {
                            Connection.Open();

                            string Exam = "no";
                            SqlDataReader Reader;
                            SqlCommand Command = new SqlCommand("Select ServerVideoExamID,ServerVideoID,ExamVisible From TblServerVideoExam where ExamVisible = 'yes' AND ServerVideoID=@ServerVideoID", Connection);
                            Command.Parameters.AddWithValue("@ServerVideoID", GlobalVedioID.ToString());
                            Reader = Command.ExecuteReader();
                            // If several visible rows match, each overwrites the ID, so the last
                            // one wins: rows with IDs 7 then 9 leave 9.
                            while (Reader.Read())
                            {
                                Exam = "yes";
                                GlobalVedioExamID = int.Parse(Reader.GetValue(0).ToString());
                            }
                            Connection.Close();

                            // Only one label is hidden here; the other keeps whatever visibility
                            // the XAML gives it.
                            if (Exam == "yes")
                            {
                                lblAlert.IsVisible = false;
                            }
                            else
                            {
                                lblExam.IsVisible = false;
                            }

                        }
                    }
                }

            }
            catch (Exception)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
                return;
            }
        }
        async void BtnStart_Clicked(System.Object sender, System.EventArgs e)
        {
            
           try
            {
                // Disabled first so repeated taps during the awaits below cannot start a second
                // navigation.
                BtnStart.IsEnabled = false;

                // The loading page is shown for about 100 ms and then hidden, before any query
                // runs.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                if (GlobalLinkVedio == "امتحان شهرى")
                {
                    // Pop and push are not awaited, so this page is replaced rather than left
                    // under the exam page.
                    _ = Application.Current.MainPage.Navigation.PopAsync();
                    // This path passes the video ID and a degree of 0, not an exam ID from the
                    // database.
                    _ = Application.Current.MainPage.Navigation.PushAsync(new FrmExamVedio(GlobalID, Globalvedionam,GlobalVedioID, 0, GlobalLinkVedio));

                }
                else {
                    using (SqlConnection Connection = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (Connection.State == ConnectionState.Closed)
                        {
                            Connection.Open();

                            string Exam = "no"; int Degree = 0;
                            SqlDataReader Reader;
                            // Looks for an answer by this student to the exam found in Load; with
                            // no exam found, the ID searched is 0.
                            SqlCommand Command = new SqlCommand("Select  ServerStudentID,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID=@ServerStudentID AND ServerVideoExamID=@ServerVideoExamID", Connection);
                            Command.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            Command.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            Reader = Command.ExecuteReader();
                            // Any matching row means the student has already submitted this exam.
                            while (Reader.Read())
                            {
                                Exam = "yes";
                            }
                            Reader.Close();

                            if (Exam == "yes")
                            {

                                await DisplayAlert("خطأ", "لقد قمت بتسجيل الامتحان سابقا", "ok");

                            }
                            else
                            {

                                BtnStart.IsEnabled = false;

                                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                                await Task.Delay(100);
                                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                                _ = Application.Current.MainPage.Navigation.PopAsync();

                                // Degree is never changed from 0 in this method, so the exam page
                                // always starts with 0.
                                _ = Application.Current.MainPage.Navigation.PushAsync(new FrmExamVedio(GlobalID, Globalvedionam, GlobalVedioExamID, Degree, GlobalLinkVedio));

                                BtnStart.IsEnabled = true;


                            }

                            Connection.Close();




                        }


                    }
                }
                // Re-enabled after either branch, including after the already-answered alert.
                BtnStart.IsEnabled = true;
            }
            catch (Exception)
            {
                // Re-enabled before the alert so the user can retry after a connection error.
                BtnStart.IsEnabled = true;
                await DisplayAlert("خطأ", "خطأ فى الاتصال", "ok");
                return;
            }
        }
	}
}
