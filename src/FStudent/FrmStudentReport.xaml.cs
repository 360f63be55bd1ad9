/*
 * Loads one student's exam results from SQL Server and shows them in lstStudentReport, one text
 * line per exam. The constructor stores the student ID and calls Load. Load opens one connection,
 * runs a lesson-video exam query and then a monthly exam query, and turns each grouped row into
 * its name, its right answers and its answered questions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentReport : ContentPage
    {
        int GlobalID;

        /// <summary>
        /// Lists the lesson and monthly exams that the student has answered, each with its right
        /// answers out of its answered questions.
        /// </summary>
        public FrmStudentReport(int ID, int StagID, string onlin, string local)
        {
            InitializeComponent();
            GlobalID = ID;
            Load();
        }

        private void Load()
        {
            // A row counts as right when it is a 'question' row whose StudentAnswer equals any of
            // Answer1 to Answer4, or a row of any other type whose StudentAnswer equals
            // AnswerRight. Summing the 1s per group gives the right answers for each exam.
            const string Right = "Sum(case when (QuestionTextType='question' and (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer)) or (QuestionTextType!='question' and AnswerRight=StudentAnswer) then 1 else 0 end)";
            try
            {
                List<ViewLastExamMonth> list = new List<ViewLastExamMonth>();
                using (SqlConnection myConnection = new SqlConnection(DBConnection.ConnectionString))
                {
                    myConnection.Open();
                    foreach (string sql in new[]
                    {
                        "Select VideoName," + Right + ",Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo a join TblServerVideo v on v.ServerVideoID=a.ServerVideoID where ServerStudentID=@StudentID group by a.ServerVideoExamID,VideoName",
                        "Select ServerExamName," + Right + ",Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where ServerStudentID=@StudentID group by ServerMonthExamID,ServerExamName"
                    })
                    {
                        SqlCommand cmd = new SqlCommand(sql, myConnection);
                        cmd.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        SqlDataReader q = cmd.ExecuteReader();
                        while (q.Read())
                        {
                            // The columns are the name, the right count and the row count, so an
                            // exam with 7 right out of 10 answered shows as "name : 7 / 10". Video
                            // exams are listed before monthly exams.
                            list.Add(new ViewLastExamMonth { ServerExamName = q.GetValue(0) + " : " + q.GetValue(1) + " / " + q.GetValue(2) });
                        }
                        // The reader is closed before the next query runs because, by default,
                        // SqlClient allows only one open reader per connection.
                        q.Close();
                    }
                    // The list is bound only after both queries finish. If either query fails,
                    // this step is skipped and the alert is shown instead.
                    lstStudentReport.ItemsSource = list;
                }
            }
            catch (Exception)
            {
                DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
    }
}
