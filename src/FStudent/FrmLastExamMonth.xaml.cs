/*
 * Lists the monthly exams a student has answered in one stage and, when one is picked, builds that
 * exam's score summary and opens a result page. The constructor stores the student and stage IDs
 * and calls Load, which reads the answer view, keeps one row per exam ID and binds the list.
 * Selecting an item briefly flashes a loading page, then runs five count queries on a new
 * connection: visible questions, and right and wrong answers for choice/true-false questions and
 * for written ones. The unanswered count is the remainder, and all counts go to FrmStudentResult
 * before the selection is cleared.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmLastExamMonth : ContentPage
    {
        int GlobalID;

        /// <summary>
        /// Stage ID, used only by Load to filter the exam list.
        /// </summary>
        int GlobalStagID;

        public FrmLastExamMonth(int ID, int stagID)
        {
            InitializeComponent();
            GlobalID = ID;
            GlobalStagID = stagID;
            // Load runs its database calls synchronously, so the constructor does not return until
            // the list is filled or the alert is raised.
            Load();
        }

        private void Load()
        {
            try
            {
                List<ViewLastExamMonth> list = new List<ViewLastExamMonth>();

                using (SqlConnection myConnection = new SqlConnection(DBConnection.ConnectionString))
                {
                    // A newly created connection is closed, so this branch always runs here.
                    if (myConnection.State == System.Data.ConnectionState.Closed)
                    {
                        myConnection.Open();

                        // The view returns one row per answer, so an exam repeats; examIds records
                        // IDs already added so each appears once with its first row's name. Rows
                        // (5,A),(5,A),(7,B) give a list of exams 5 and 7.
                        List<int> examIds = new List<int>();

                        SqlCommand cmd = new SqlCommand("Select ServerMonthExamID,ServerExamName From VWServerMonthExamAnswer where ServerStageID=@StageID and ServerStudentID=@StudentID", myConnection);
                        // IDs are passed as string parameters, not as integers.
                        cmd.Parameters.AddWithValue("@StageID", GlobalStagID.ToString());
                        cmd.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        SqlDataReader q = cmd.ExecuteReader();

                        while (q.Read())
                        {
                            if (!examIds.Contains(int.Parse(q.GetValue(0).ToString())))
                            {
                                list.Add(new ViewLastExamMonth()
                                {
                                    ServerMonthExamID = int.Parse(q.GetValue(0).ToString()),
                                    ServerExamName = q.GetValue(1).ToString(),

                                });
                                examIds.Add(int.Parse(q.GetValue(0).ToString()));
                            }
                           
                        }

                        q.Close();

                        // The list is bound only after every row is read; any exception before
                        // this skips binding and shows the alert instead.
                        lstLatExamMonth.ItemsSource = list;
                    }

                }

            }
            catch (Exception)
            {
                DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }

        private async void lstLatExamMonth_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ViewLastExamMonth s = (ViewLastExamMonth)e.SelectedItem;
                int ID = s.ServerMonthExamID;
                string Name = s.ServerExamName;

                // The loading page is shown for about 100 ms and hidden again before any query
                // starts, so it does not stay up during the database work.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await System.Threading.Tasks.Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();

                using (SqlConnection myConnection = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (myConnection.State == System.Data.ConnectionState.Closed)
                    {
                        myConnection.Open();
                        int questionCount = 0;
                        int rightChooseAnswer = 0;
                        int rightQuestionAnswer = 0;
                        int wrongChooseAnswer = 0;
                        int wrongQuestionAnswer = 0;

                        // The count of visible questions is the total that the four answer counts
                        // are subtracted from.
                        SqlCommand cmd = new SqlCommand("Select Count(ServerMonthExamQuestionID) From VWServerMonthExamQuestion where ServerMonthExamQuestionVisible='yes' AND ServerMonthExamID=@ExamID", myConnection);
                        cmd.Parameters.AddWithValue("@ExamID", ID.ToString());
                        SqlDataReader q = cmd.ExecuteReader();

                        // COUNT yields a single row, so this loop assigns once.
                        while (q.Read())
                        {
                            questionCount = int.Parse(q.GetValue(0).ToString());
                        }

                        q.Close();

                        // A choice or true/false answer is right only when it equals AnswerRight
                        // exactly.
                        SqlCommand cmd0 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight=StudentAnswer AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myConnection);
                        cmd0.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        cmd0.Parameters.AddWithValue("@ExamID", ID.ToString());
                        SqlDataReader q0 = cmd0.ExecuteReader();

                        while (q0.Read())
                        {
                            rightChooseAnswer = int.Parse(q0.GetValue(0).ToString());
                        }

                        q0.Close();

                        // A written answer is right if it equals any one of the four accepted
                        // answers.
                        SqlCommand cmd1 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer) AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND QuestionTextType='question'", myConnection);
                        cmd1.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        cmd1.Parameters.AddWithValue("@ExamID", ID.ToString());
                        SqlDataReader q1 = cmd1.ExecuteReader();

                        while (q1.Read())
                        {
                            rightQuestionAnswer = int.Parse(q1.GetValue(0).ToString());
                        }

                        q1.Close();

                        // Answers stored as 'codeprint' are left out of the wrong count.
                        SqlCommand cmd2 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myConnection);
                        cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        cmd2.Parameters.AddWithValue("@ExamID", ID.ToString());
                        SqlDataReader q2 = cmd2.ExecuteReader();

                        while (q2.Read())
                        {
                            wrongChooseAnswer = int.Parse(q2.GetValue(0).ToString());
                        }

                        q2.Close();

                        // A written answer is wrong only if it matches none of the four accepted
                        // answers; an empty (NULL) accepted answer matches nothing.
                        SqlCommand cmd3 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND QuestionTextType='question'", myConnection);
                        cmd3.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        cmd3.Parameters.AddWithValue("@ExamID", ID.ToString());
                        SqlDataReader q3 = cmd3.ExecuteReader();

                        while (q3.Read())
                        {
                            wrongQuestionAnswer = int.Parse(q3.GetValue(0).ToString());
                        }

                        q3.Close();

                        // Example: 20 questions, 8+3 right and 5+2 wrong give 2 unanswered.
                        // Answers where StudentAnswer is NULL fail every SQL comparison, so they
                        // are counted neither right nor wrong and end up here, as do 'codeprint'
                        // answers.
                        int NotAnswer = questionCount - (rightChooseAnswer + rightQuestionAnswer + wrongChooseAnswer + wrongQuestionAnswer);

                        myConnection.Close();

                        // Passes total, right, wrong and unanswered counts, then the student ID,
                        // exam ID, a label and the exam name, with the fixed 0 and empty-string
                        // arguments in their positions.
                        await Navigation.PushAsync(new FrmStudentResult(questionCount, rightChooseAnswer + rightQuestionAnswer, wrongChooseAnswer + wrongQuestionAnswer, NotAnswer, 0, GlobalID, ID, "امتحان شهرى", 0, Name,""));

                    }
                }

                // Clearing the selection raises ItemSelected again with a null item; the cast then
                // gives null, reading its ID throws, and the catch block handles it.
                lstLatExamMonth.SelectedItem = null;

                Name = null;

            }
            catch (Exception)
            {
                lstLatExamMonth.SelectedItem = null;
                // The null check keeps that re-raised event from showing an error alert, so only
                // real failures on a selected exam are reported.
                if (e.SelectedItem != null) await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }

        }
    }
}
