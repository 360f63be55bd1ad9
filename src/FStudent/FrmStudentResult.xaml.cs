/*
 * Shows a student's answer counts for a lesson (total, right, wrong, skipped), either as passed in
 * by the caller or, when the passed total is zero, recounted from the VWStudentAnswer view in SQL
 * Server. The constructor copies every argument into fields before anything else reads them.
 * CreateCountCommand binds the stored student and lesson IDs into each count query. The two button
 * handlers use the same fields to navigate either back to question review or on to a video page.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentResult : ContentPage
    {
        /// <summary>
        /// These fields keep the constructor arguments so the click handlers can pass them to the
        /// next page.
        /// </summary>
        int GlobalTotal, GlobalTrue, GlobalFalse, GlobalSkip, GlobalFirstQustion, GlobalStudentID, GloballessonID;
        string Globallesson;
        int GlobalVidewID;
        string GlobalNamVedio, GlobalVedioLink;
        public FrmStudentResult(int Total,int True,int False,int Skip,int FirstQustion,int StudentID , int lessonID,string lesson ,
            int IDvediw,string namvedio,string link)
        {
            InitializeComponent();
            GlobalTotal = Total;
            GlobalTrue = True;
            GlobalFalse = False;
            GlobalSkip = Skip;
            GlobalFirstQustion = FirstQustion;
            GlobalStudentID = StudentID;
            GloballessonID = lessonID;
            Globallesson = lesson;
            Title = "تصحيح الاجابات";
            GlobalVidewID = IDvediw;
            GlobalNamVedio = namvedio;
            GlobalVedioLink = link;
            lblCountTotal.Text = GlobalTotal.ToString();
            lblCountTrue.Text = GlobalTrue.ToString();
            lblCountFals.Text = GlobalFalse.ToString();
            lblCountSkip.Text = GlobalSkip.ToString();
            // The video frame is shown only when a nonzero video ID was passed, so BtnViewVediw is
            // reachable only in that case.
            if (GlobalVidewID==0)
            { FramVediw.IsVisible = false; }
            else
            { FramVediw.IsVisible = true;}
            // A zero total triggers a recount from the database that overwrites all four labels.
            // For example, Total=0 with True=3 still ends with the True label showing the database
            // count.
            if (GlobalTotal==0)
            {
                int CountTotal = 0;
                int CountTrue = 0;
                int CountFalse = 0;
                int CountSkip = 0;
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    // A newly constructed SqlConnection starts Closed, so this branch runs every
                    // time the recount happens.
                    if (con.State==System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                        SqlDataReader reader;
                        // All four queries share the same filters: finished, visible bank
                        // questions for this student and lesson. Only the answer comparison
                        // differs between them.
                        reader = CreateCountCommand("Select Count(ServerQuestionID) From VWStudentAnswer where ServerStudentID=@StudentID"
                            + " AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID=@LessonID"
                            + " AND Fenish='yes' ", con).ExecuteReader();
                        while (reader.Read())
                        {
                            // COUNT returns one row, so the loop assigns once. The value is
                            // converted through its text form to an int.
                            CountTotal = int.Parse(reader.GetValue(0).ToString());
                        }
                        reader.Close();
                        reader = CreateCountCommand("Select Count(ServerQuestionID) From VWStudentAnswer where AnswerRight=StudentAnswer AND ServerStudentID=@StudentID"
                            + " AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID=@LessonID"
                            + " AND Fenish='yes' ", con).ExecuteReader();
                        while (reader.Read())
                        {
                            CountTrue = int.Parse(reader.GetValue(0).ToString());
                        }
                        reader.Close();
                        // Answers equal to 'codeprint' are left out here and counted as skipped by
                        // the next query instead.
                        reader = CreateCountCommand("Select Count(ServerQuestionID) From VWStudentAnswer where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID"
                            + " AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID=@LessonID"
                            + " AND Fenish='yes' ", con).ExecuteReader();
                        while (reader.Read())
                        {
                            CountFalse = int.Parse(reader.GetValue(0).ToString());
                        }
                        reader.Close();
                        reader = CreateCountCommand("Select Count(ServerQuestionID) From VWStudentAnswer where StudentAnswer='codeprint' AND ServerStudentID=@StudentID"
                            + " AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID=@LessonID"
                            + " AND Fenish='yes' ", con).ExecuteReader();
                        while (reader.Read())
                        {
                            CountSkip = int.Parse(reader.GetValue(0).ToString());
                        }
                        reader.Close();
                        con.Close();
                        lblCountTotal.Text = CountTotal.ToString();
                        lblCountTrue.Text = CountTrue.ToString();
                        lblCountFals.Text = CountFalse.ToString();
                        lblCountSkip.Text = CountSkip.ToString();
                        // After a recount, the review page opened by BtnReturn starts from
                        // question 0 instead of the value the caller passed.
                        GlobalFirstQustion = 0;
                    }
                }
            }
        }

        private SqlCommand CreateCountCommand(string query, SqlConnection con)
        {
            SqlCommand cmd = new SqlCommand(query, con);
            // Both IDs come from fields, so they must be assigned before this is called, as the
            // constructor does.
            cmd.Parameters.AddWithValue("@StudentID", GlobalStudentID.ToString());
            cmd.Parameters.AddWithValue("@LessonID", GloballessonID.ToString());
            return cmd;
        }

        private void BtnReturn_Clicked(object sender, EventArgs e)
        {
            // The result page is popped first and the review page pushed, so the review replaces
            // this page on the stack. Neither call is awaited.
            Application.Current.MainPage.Navigation.PopAsync();
            Application.Current.MainPage.Navigation.PushAsync(new FrmRevesionQustion(GlobalFirstQustion, GlobalStudentID, GloballessonID, Globallesson));
        }

        private void BtnViewVediw_Clicked(object sender, EventArgs e)
        {
            // This replaces the result page with the video page in the same way, passing along the
            // stored video name, ID and link.
            Application.Current.MainPage.Navigation.PopAsync();
            Application.Current.MainPage.Navigation.PushAsync(new FrmVedioView(GlobalStudentID, GlobalNamVedio, GlobalVidewID, GlobalVedioLink));
        }
    }
}
