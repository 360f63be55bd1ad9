/*
 * Lets the student end the exam early. After a yes/no prompt it stops the countdown, saves the
 * answer to the current question, scores the exam and opens FrmStudentResult. CreateExamCommand
 * builds every SQL command with the student, question and exam ids already bound, so each query
 * adds only its own extra parameters. DisplayAlertAsync follows the same answer choice,
 * overwrite-or-insert, five counts and finish update as the countdown's time-out path, against the
 * MonthExam or VideoExam objects chosen by GlobalVedioLink. It awaits navigation and skips the
 * saved-answer check.
 */
using Plugin.InputKit.Shared.Controls;
using System;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.ComponentModel.Design.Serialization;
using Xamarin.Essentials;

namespace NewTeacher.FStudent
{
    public partial class FrmExamVedio : ContentPage
    {
        private SqlCommand CreateExamCommand(string sql, SqlConnection connection)
        {
            var command = new SqlCommand(sql, connection);
            command.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
            command.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
            command.Parameters.AddWithValue("@ExamID", GlobalVedioID.ToString());
            return command;
        }

        /// <summary>
        /// Because this is async void, no caller can catch its exceptions, and the whole body is
        /// wrapped in try/catch. Answering No changes nothing, and the countdown keeps running.
        /// </summary>
        private async void DisplayAlertAsync()
        {
            try
            {
                if (await DisplayAlert("سؤال", "هل تريد انهاء هذا الامتحان ", "نعم", "لا"))
                {
                   

                    // Cancelling first makes CountDown return false on its next call, so the timer
                    // cannot submit the same exam alongside this path. The flag stays 1 even if
                    // the save below fails.
                    isTimerCancel = 1;
                    int CountQuestion = 0, RightQus = 0, WrongQus = 0, RightWrittenQus = 0, SkipQus = 0, WrongWrittenQus = 0;
                    // The answer is picked by the same rule as the time-out path: first checked
                    // box, overridden by non-empty text, with codeprint when neither is given.
                    string answer = "codeprint";

                    if (Chk1.IsChecked == true)
                    {
                        answer = Chk1.Text;
                    }
                    else if (Chk2.IsChecked == true)
                    {
                        answer = Chk2.Text;
                    }
                    else if (Chk3.IsChecked == true)
                    {
                        answer = Chk3.Text;
                    }
                    else if (Chk4.IsChecked == true)
                    {
                        answer = Chk4.Text;
                    }

                    if (TxtAnswer.Text != "" && TxtAnswer.Text != string.Empty && TxtAnswer.Text != null)
                    {
                        answer = TxtAnswer.Text;
                    }
                    // BtnEnd is disabled, the loading page is shown for about 100 ms and hidden,
                    // and BtnEnd is enabled again, all before any database work begins.
                    BtnEnd.IsEnabled = false;

                    // The loading service comes from DependencyService and is given its page
                    // before being shown.
                    var lodingpage = DependencyService.Get<ILodingPageService>();
                    lodingpage.InitLoadingPage(new LoadingIndicatorPage1());
                    lodingpage.ShowLoadingPage();
                    await Task.Delay(100);

                    lodingpage.HideLoadingPage();
                    BtnEnd.IsEnabled = true;

                    // The same label as in CountDown selects the MonthExam objects. The else
                    // branch uses the VideoExam ones.
                    if (GlobalVedioLink == "امتحان شهرى")
                    {

                        using (SqlConnection connection = new SqlConnection(DBConnection.ConnectionString))
                        {
                            // The connection was just created, so State is Closed and this block
                            // always runs.
                            if (connection.State == ConnectionState.Closed)
                            {
                                connection.Open();
                                // There is no saved-answer count here, unlike the time-out path.
                                // action becomes update if a row already exists for this student,
                                // question and exam.
                                string action = "new";
                                SqlDataReader answerReader = CreateExamCommand("Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer" + " where ServerStudentID=@StudentID" + " AND ServerMonthExamQuestionID=@QuestionID" + " AND ServerMonthExamID=@ExamID", connection).ExecuteReader();
                                while (answerReader.Read())
                                {
                                    action = "update";
                                }
                                // Closed before the update or insert, because the connection holds
                                // only one open reader at a time unless multiple active result
                                // sets are enabled.
                                answerReader.Close();
                                if (action == "update")
                                {
                                    var updateCommand = CreateExamCommand("UPDATE TblServerMonthExamAnswer SET StudentAnswer = @StudentAnswer " + "WHERE ServerStudentID=@StudentID" + " AND ServerMonthExamQuestionID=@QuestionID" + " AND ServerMonthExamID=@ExamID", connection);
                                    // A null answer is stored as an empty string.
                                    updateCommand.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                                    updateCommand.ExecuteNonQuery();
                                }
                                else if (action == "new")
                                {
                                    // A first answer is inserted with its finish flag set to 'no'
                                    // and the current local time.
                                    var insertCommand = CreateExamCommand("insert Into TblServerMonthExamAnswer" + "(ServerStudentID,ServerMonthExamQuestionID,ServerMonthExamID,StudentAnswer,MonthExamFinish,MonthExamDate)" + "values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", connection);
                                    insertCommand.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                                    insertCommand.Parameters.Add("@VideoExamDate", SqlDbType.DateTime);
                                    insertCommand.Parameters["@VideoExamDate"].Value = DateTime.Now;
                                    insertCommand.ExecuteNonQuery();
                                }
                                // Only @ExamID is read by this query. The other two bound ids go
                                // unused.
                                SqlDataReader questionReader = CreateExamCommand("Select Count(ServerMonthExamQuestionID) From VWServerMonthExamQuestion where ServerMonthExamQuestionVisible='yes' AND ServerMonthExamID=@ExamID", connection).ExecuteReader();
                                while (questionReader.Read())
                                {
                                    CountQuestion = int.Parse(questionReader.GetValue(0).ToString());
                                }
                                questionReader.Close();
                                SqlDataReader rightReader = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight=StudentAnswer" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", connection).ExecuteReader();
                                while (rightReader.Read())
                                {
                                    RightQus = int.Parse(rightReader.GetValue(0).ToString());
                                }
                                rightReader.Close();
                                // Written answers count as right when they match any of Answer1 to
                                // Answer4. NULL columns never match.
                                SqlDataReader rightWrittenReader = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer)" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND QuestionTextType='question'", connection).ExecuteReader();
                                while (rightWrittenReader.Read())
                                {
                                    RightWrittenQus = int.Parse(rightWrittenReader.GetValue(0).ToString());
                                }
                                rightWrittenReader.Close();
                                SqlDataReader wrongReader = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight!=StudentAnswer" + " AND StudentAnswer!='codeprint'" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", connection).ExecuteReader();
                                while (wrongReader.Read())
                                {
                                    WrongQus = int.Parse(wrongReader.GetValue(0).ToString());
                                }
                                wrongReader.Close();
                                // COALESCE keeps written answers in the wrong count when some
                                // Answer columns are NULL. codeprint rows are excluded, so they
                                // stay unanswered.
                                SqlDataReader wrongWrittenReader = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)" + "AND StudentAnswer!='codeprint'" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND QuestionTextType='question'", connection).ExecuteReader();
                                while (wrongWrittenReader.Read())
                                {
                                    WrongWrittenQus = int.Parse(wrongWrittenReader.GetValue(0).ToString());
                                }
                                wrongWrittenReader.Close();
                                // For example, 8 visible questions with 3 + 1 right and 2 + 0
                                // wrong give 8 - 6 = 2 skipped, including questions with no saved
                                // row.
                                SkipQus = CountQuestion - (RightQus + RightWrittenQus + WrongQus + WrongWrittenQus);
                                // Finishes every answer row of this student and MonthExam with the
                                // label text and a fixed note. There is no MonthExamFinish filter,
                                // so rows that are already finished are written again.
                                var finishCommand = CreateExamCommand("UPDATE VWServerMonthExamAnswer" + " SET MonthExamFinish='yes',MonthExamTimer=@ExamTimer,MonthExamNote=N'تم انهاء الامتحان من قبل الطالب'" + " WHERE ServerStudentID=@StudentID" + " AND ServerMonthExamID=@ExamID", connection);
                                finishCommand.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                                finishCommand.ExecuteNonQuery();
                                connection.Close();
                                // No time-ended alert is shown here. The pop is awaited before the
                                // result page is pushed.
                                StkLay.IsEnabled = false;
                                await Application.Current.MainPage.Navigation.PopAsync();
                                // The result page gets the total, the combined right and wrong
                                // counts across both question kinds, the skipped count and the
                                // exam identifiers.
                                await Application.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, RightQus + RightWrittenQus, WrongQus + WrongWrittenQus, SkipQus, FirstQuestion, GlobalID, GlobalVedioID, "امتحان شهرى", VediwoID, Globalvedionam, GlobalVedioLink));
                            }
                        }

                    }

                    else
                    {
                        using (SqlConnection connection = new SqlConnection(DBConnection.ConnectionString))
                        {
                            if (connection.State == ConnectionState.Closed)
                            {
                                connection.Open();
                                // Same overwrite-or-insert decision as in the MonthExam branch,
                                // against TblServerVideoExamAnswer.
                                string action = "new";
                                SqlDataReader answerReader = CreateExamCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer" + " where ServerStudentID=@StudentID" + " AND ServerVideoExamQuestionID=@QuestionID" + " AND ServerVideoExamID=@ExamID", connection).ExecuteReader();
                                while (answerReader.Read())
                                {
                                    action = "update";
                                }
                                answerReader.Close();
                                if (action == "update")
                                {
                                    var updateCommand = CreateExamCommand("UPDATE TblServerVideoExamAnswer SET StudentAnswer = @StudentAnswer " + "WHERE ServerStudentID=@StudentID" + " AND ServerVideoExamQuestionID=@QuestionID" + " AND ServerVideoExamID=@ExamID", connection);
                                    updateCommand.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                                    updateCommand.ExecuteNonQuery();
                                }
                                else if (action == "new")
                                {
                                    var insertCommand = CreateExamCommand("insert Into TblServerVideoExamAnswer" + "(ServerStudentID,ServerVideoExamQuestionID,ServerVideoExamID,StudentAnswer,VideoExamFinish,VideoExamDate)" + "values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", connection);
                                    insertCommand.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                                    insertCommand.Parameters.Add("@VideoExamDate", SqlDbType.DateTime);
                                    insertCommand.Parameters["@VideoExamDate"].Value = DateTime.Now;
                                    insertCommand.ExecuteNonQuery();
                                }
                                // The VideoExam question count reads the table directly and
                                // filters on VideoExamQuestionVisible.
                                SqlDataReader questionReader = CreateExamCommand("Select Count(ServerVideoExamQuestionID) From TblServerVideoExamQuestion where VideoExamQuestionVisible='yes'" + " AND ServerVideoExamID=@ExamID", connection).ExecuteReader();
                                while (questionReader.Read())
                                {
                                    CountQuestion = int.Parse(questionReader.GetValue(0).ToString());
                                }
                                questionReader.Close();
                                SqlDataReader rightReader = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight=StudentAnswer " + "AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", connection).ExecuteReader();
                                while (rightReader.Read())
                                {
                                    RightQus = int.Parse(rightReader.GetValue(0).ToString());
                                }
                                rightReader.Close();
                                SqlDataReader rightWrittenReader = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer)" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND QuestionTextType='question'", connection).ExecuteReader();
                                while (rightWrittenReader.Read())
                                {
                                    RightWrittenQus = int.Parse(rightWrittenReader.GetValue(0).ToString());
                                }
                                rightWrittenReader.Close();
                                SqlDataReader wrongReader = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight!=StudentAnswer " + "AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", connection).ExecuteReader();
                                while (wrongReader.Read())
                                {
                                    WrongQus = int.Parse(wrongReader.GetValue(0).ToString());

                                }
                                wrongReader.Close();
                                // Same NULL handling with COALESCE as the MonthExam branch.
                                SqlDataReader wrongWrittenReader = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)" + "AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND QuestionTextType='question'", connection).ExecuteReader();
                                while (wrongWrittenReader.Read())
                                {
                                    WrongWrittenQus = int.Parse(wrongWrittenReader.GetValue(0).ToString());
                                }
                                wrongWrittenReader.Close();
                                // Same subtraction as the MonthExam branch.
                                SkipQus = CountQuestion - (RightQus + RightWrittenQus + WrongQus + WrongWrittenQus);
                                // Only rows still marked VideoExamFinish='no' are finished here.
                                var finishCommand = CreateExamCommand("UPDATE VWServerVideoExamVideo" + " SET VideoExamFinish='yes',VideoExamTimer=@ExamTimer,VideoExamNote=N'تم انهاء الامتحان من قبل الطالب'" + " WHERE ServerStudentID=@StudentID" + " AND ServerVideoExamID=@ExamID AND VideoExamFinish='no'", connection);
                                finishCommand.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                                finishCommand.ExecuteNonQuery();
                                connection.Close();
                                StkLay.IsEnabled = false;
                                await Application.Current.MainPage.Navigation.PopAsync();
                                // This branch passes its own exam-kind label to FrmStudentResult.
                                await Application.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, RightQus + RightWrittenQus, WrongQus + WrongWrittenQus, SkipQus, FirstQuestion, GlobalID, GlobalVedioID, "امتحان الحصة", VediwoID, Globalvedionam, GlobalVedioLink));
                            }
                        }

                    }
                    answer = null;
                }
            }
            catch (Exception error)
            {
                // Any exception, including a failed connection, appends the exception's full
                // ToString text to the message. isTimerCancel stays 1, so the countdown does not
                // resume after an error.
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات" + error, "ok");
            }

        }
    }
}
