/*
 * Runs the exam countdown for FrmExamVedio and, when time runs out, submits the answer to the
 * current question and scores the whole exam. CountDown decrements the hour, mins and counter
 * fields on the main thread and redraws lblStopwatch. Once all three read zero, it saves the
 * answer, counts right, wrong and unanswered questions with SQL queries, marks the student's exam
 * finished and replaces the page with FrmStudentResult. Both exam kinds take the same steps
 * against either the MonthExam or the VideoExam tables and views, chosen by GlobalVedioLink.
 * Setting isTimerCancel to 1 makes CountDown stop at once.
 */
using LabelHtml.Forms.Plugin.Abstractions;
using System;
using System.Data.SqlClient;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmExamVedio : ContentPage
    {
        /// <summary>
        /// One second of the countdown. The field updates and the label redraw are queued onto the
        /// main thread, and then the method tests for zero. It returns true while time remains, and
        /// false once isTimerCancel is 1 or the time-out submission has run, whether that
        /// submission succeeded or failed.
        /// </summary>
        bool CountDown()
        {
            // The cancel flag is tested before anything else, so once it is 1 no later call
            // changes the clock or submits answers.
            if (isTimerCancel == 1) { return false; }
            Device.BeginInvokeOnMainThread(() =>
            {
                // Borrowing works like a clock. From 01:00:00, counter drops to -1 and rolls to
                // 59, mins drops to -1 and rolls to 59, and hour drops to 0, giving 00:59:59.
                counter--;

                if (counter < 0)
                {
                    counter = 59;
                    mins--;

                    if (mins < 0)
                    {
                        mins = 59;
                        hour--;

                        // Below zero hours the clock clamps to 00:00:00 instead of wrapping, so
                        // once it reaches zero every later tick leaves it at zero.
                        if (hour < 0)
                        {
                            hour = 0;
                            mins = 0;
                            counter = 0;
                        }
                    }
                }


                // {0:00} pads each part to two digits, so hour 1, mins 5 and counter 9 show as
                // 01:05:09. This label text is what later gets stored as the exam timer.
                lblStopwatch.Text = string.Format("{0:00}:{1:00}:{2:00}", hour, mins, counter);
            });

            // The submission runs only when hour, mins and counter are all zero. Otherwise control
            // falls to return true.
            if (hour == 0 && mins == 0 && counter == 0)
            {
                try
                {
                // Correct and Uncorrect hold the choose and true/false results, Correct2 and
                // Uncorrect2 the results of the written 'question' type, and Nnanswer whatever
                // remains of CountQuestion.
                int CountQuestion = 0, Correct = 0, Uncorrect = 0, Nnanswer = 0, Correct2 = 0, Uncorrect2 = 0, CountAnswer = 0;

                // codeprint is stored for a question left with no checked box and no text. Both
                // wrong-answer queries exclude it, so such a question ends up in the unanswered
                // count.
                string answer = "codeprint";


                // Only the first checked box in the order Chk1 to Chk4 is taken.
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
                // A non-empty typed answer overrides any checked box. If Text is null, the last
                // comparison fails without throwing and the checkbox choice stands.
                if (TxtAnswer.Text != "" && TxtAnswer.Text != string.Empty && TxtAnswer.Text != null)
                {
                    answer = TxtAnswer.Text;
                }

                // The answer area is disabled before saving, so the value being written can no
                // longer be changed.
                StkLay.IsEnabled = false;

                // This label in GlobalVedioLink selects the MonthExam tables and views. Any other
                // value runs the else branch against the VideoExam ones, with the same steps in
                // the same order.
                if (GlobalVedioLink == "امتحان شهرى")
                {
                    using (SqlConnection myconn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        // A newly constructed connection is always Closed, so this test always
                        // opens it.
                        if (myconn.State == System.Data.ConnectionState.Closed) { myconn.Open(); }


                        // Counts the answers this student already has saved for the exam. These
                        // rows exist only if the exam was started properly.
                        SqlCommand countAnswers = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where ServerStudentID=@StudentID AND ServerMonthExamID=@ExamID", myconn);
                        countAnswers.Parameters.AddWithValue("@StudentID", GlobalID);
                        countAnswers.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader myreader = countAnswers.ExecuteReader();

                        while (myreader.Read())
                        {

                            // COUNT yields one row, so the loop assigns once.
                            CountAnswer = Int32.Parse(myreader.GetValue(0).ToString());

                        }
                        // Each reader is closed before the next command runs, because a connection
                        // without multiple active result sets allows only one open reader at a
                        // time.
                        myreader.Close();
                        // With no saved answers, nothing is written. An alert is shown, the page
                        // is popped and false is returned, and the using block still disposes the
                        // connection. Neither the alert nor the pop is awaited.
                        if (CountAnswer == 0)
                        {
                            DisplayAlert("معلومة", "اتصال الانترنت سئ ولا يمكن استكمال الامتحان الرجاء المحاولة فى وقت لاحق", "ok");
                            App.Current.MainPage.Navigation.PopAsync();
                            return false;
                        }

                        // test becomes update if any row already exists for this student, question
                        // and exam. The answer is then overwritten rather than inserted a second
                        // time.
                        string test = "new";
                        SqlCommand findAnswer = new SqlCommand("Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer where ServerStudentID=@StudentID AND ServerMonthExamQuestionID=@QuestionID AND ServerMonthExamID=@ExamID", myconn);
                        findAnswer.Parameters.AddWithValue("@StudentID", GlobalID);
                        findAnswer.Parameters.AddWithValue("@QuestionID", QustionID);
                        findAnswer.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader2 = findAnswer.ExecuteReader();

                        while (reader2.Read())
                        {

                            test = "update";

                        }
                        reader2.Close();

                        if (test == "update")
                        {
                            SqlCommand updateAnswer = new SqlCommand("UPDATE TblServerMonthExamAnswer SET StudentAnswer = @StudentAnswer WHERE ServerStudentID=@StudentID AND ServerMonthExamQuestionID=@QuestionID AND ServerMonthExamID=@ExamID", myconn);
                            updateAnswer.Parameters.AddWithValue("@StudentID", GlobalID);
                            updateAnswer.Parameters.AddWithValue("@QuestionID", QustionID);
                            updateAnswer.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                            // A null answer, from a checkbox with no Text, is written as an empty
                            // string.
                            updateAnswer.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                            updateAnswer.ExecuteNonQuery();
                        }
                        else if (test == "new")
                        {

                            // A first answer is inserted with its finish flag set to 'no' and the
                            // current local time.
                            SqlCommand confirm = new SqlCommand("insert Into TblServerMonthExamAnswer(ServerStudentID,ServerMonthExamQuestionID,ServerMonthExamID,StudentAnswer,MonthExamFinish,MonthExamDate)values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", myconn);
                            confirm.Parameters.AddWithValue("@StudentID", GlobalID);
                            confirm.Parameters.AddWithValue("@QuestionID", QustionID);
                            confirm.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                            confirm.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                            confirm.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                            // The date is added as an explicit DateTime parameter and then given
                            // its value.
                            confirm.Parameters["@VideoExamDate"].Value = DateTime.Now;
                            confirm.ExecuteNonQuery();
                        }


                        // CountQuestion counts only the visible questions of the exam, in line
                        // with the QuestionVisible filter that the four result queries use.
                        SqlCommand countQuestions = new SqlCommand("Select Count(ServerMonthExamQuestionID) From VWServerMonthExamQuestion where ServerMonthExamQuestionVisible='yes' AND ServerMonthExamID=@ExamID", myconn);
                        countQuestions.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader myreaderQuestions = countQuestions.ExecuteReader();

                        while (myreaderQuestions.Read())
                        {

                            CountQuestion = Int32.Parse(myreaderQuestions.GetValue(0).ToString());

                        }
                        myreaderQuestions.Close();





                        // Choose or true/false answers count as right only on an exact match with
                        // AnswerRight.
                        SqlCommand countCorrect = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight=StudentAnswer AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myconn);
                        countCorrect.Parameters.AddWithValue("@StudentID", GlobalID);
                        countCorrect.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader1 = countCorrect.ExecuteReader();

                        while (reader1.Read())
                        {

                            Correct = Int32.Parse(reader1.GetValue(0).ToString());

                        }
                        reader1.Close();

                        // A written 'question' answer counts as right when it equals any of
                        // Answer1 to Answer4. A NULL answer column never matches.
                        SqlCommand countCorrect2 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer) AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND QuestionTextType='question'", myconn);
                        countCorrect2.Parameters.AddWithValue("@StudentID", GlobalID);
                        countCorrect2.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader readerCorrect2 = countCorrect2.ExecuteReader();

                        while (readerCorrect2.Read())
                        {

                            Correct2 = Int32.Parse(readerCorrect2.GetValue(0).ToString());

                        }
                        readerCorrect2.Close();


                        // Wrong choose or true/false answers leave out codeprint, so questions
                        // left blank are not counted as wrong.
                        SqlCommand countUncorrect = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myconn);
                        countUncorrect.Parameters.AddWithValue("@StudentID", GlobalID);
                        countUncorrect.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader3 = countUncorrect.ExecuteReader();

                        while (reader3.Read())
                        {

                            Uncorrect = Int32.Parse(reader3.GetValue(0).ToString());

                        }
                        reader3.Close();

                        // COALESCE turns NULL answer columns into empty strings. Without it,
                        // comparing with NULL would be unknown, and the row would drop out of the
                        // wrong count.
                        SqlCommand countUncorrect2 = new SqlCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID AND QuestionTextType='question'", myconn);
                        countUncorrect2.Parameters.AddWithValue("@StudentID", GlobalID);
                        countUncorrect2.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader4 = countUncorrect2.ExecuteReader();

                        while (reader4.Read())
                        {

                            Uncorrect2 = Int32.Parse(reader4.GetValue(0).ToString());

                        }
                        reader4.Close();

                        // Unanswered is what the four counts leave. For example, 10 visible
                        // questions with 4 right choices, 2 right written, 1 wrong choice and 1
                        // wrong written give 10 - 8 = 2. This covers codeprint rows and questions
                        // with no saved row.
                        Nnanswer = CountQuestion - (Correct + Correct2 + Uncorrect + Uncorrect2);
                        // Marks every answer row of this student and exam as finished, storing the
                        // current label text and a fixed note. This branch has no
                        // MonthExamFinish='no' filter, so rows that are already finished are
                        // written again.
                        SqlCommand finishExam = new SqlCommand("UPDATE VWServerMonthExamAnswer SET MonthExamFinish='yes',MonthExamTimer=@ExamTimer,MonthExamNote=N'تم انهاء الامتحان من قبل الطالب' WHERE ServerStudentID=@StudentID AND ServerMonthExamID=@ExamID", myconn);
                        finishExam.Parameters.AddWithValue("@StudentID", GlobalID);
                        finishExam.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        finishExam.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                        finishExam.ExecuteNonQuery();
                        myconn.Close();
                        // The alert, pop and push are not awaited.
                        DisplayAlert("معلومة", "انتهى وقت الامتحان", "انهاء");
                        StkLay.IsEnabled = false;
                        App.Current.MainPage.Navigation.PopAsync();
                        // The result page receives the total, the combined right and wrong counts,
                        // the unanswered count, the exam identifiers and the label for this exam
                        // kind.
                        App.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, Correct + Correct2, Uncorrect + Uncorrect2, Nnanswer, FirstQuestion, GlobalID, GlobalVedioID, "امتحان شهرى", VediwoID, Globalvedionam, GlobalVedioLink));
                    }
                }
                else
                {
                    // Same steps as the MonthExam branch, against TblServerVideoExamAnswer,
                    // TblServerVideoExamQuestion and the VWServerVideoExamVideo view.
                    using (SqlConnection myconn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (myconn.State == System.Data.ConnectionState.Closed) { myconn.Open(); }


                        SqlCommand countAnswers = new SqlCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where ServerStudentID=@StudentID AND ServerVideoExamID=@ExamID", myconn);
                        countAnswers.Parameters.AddWithValue("@StudentID", GlobalID);
                        countAnswers.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader myreader = countAnswers.ExecuteReader();

                        while (myreader.Read())
                        {

                            CountAnswer = Int32.Parse(myreader.GetValue(0).ToString());

                        }
                        myreader.Close();
                        // Same guard: if the student has no saved rows for this exam, the method
                        // leaves the page and returns false without writing.
                        if (CountAnswer == 0)
                        {
                            DisplayAlert("معلومة", "اتصال الانترنت سئ ولا يمكن استكمال الامتحان الرجاء المحاولة فى وقت لاحق", "ok");
                            App.Current.MainPage.Navigation.PopAsync();
                            return false;
                        }

                        // Decides between overwriting the stored answer and inserting a new one,
                        // as in the other branch.
                        string test = "new";
                        SqlCommand findAnswer = new SqlCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID=@StudentID AND ServerVideoExamQuestionID=@QuestionID AND ServerVideoExamID=@ExamID", myconn);
                        findAnswer.Parameters.AddWithValue("@StudentID", GlobalID);
                        findAnswer.Parameters.AddWithValue("@QuestionID", QustionID);
                        findAnswer.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader2 = findAnswer.ExecuteReader();

                        while (reader2.Read())
                        {

                            test = "update";

                        }
                        reader2.Close();

                        if (test == "update")
                        {
                            SqlCommand updateAnswer = new SqlCommand("UPDATE TblServerVideoExamAnswer SET StudentAnswer = @StudentAnswer WHERE ServerStudentID=@StudentID AND ServerVideoExamQuestionID=@QuestionID AND ServerVideoExamID=@ExamID", myconn);
                            updateAnswer.Parameters.AddWithValue("@StudentID", GlobalID);
                            updateAnswer.Parameters.AddWithValue("@QuestionID", QustionID);
                            updateAnswer.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                            updateAnswer.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                            updateAnswer.ExecuteNonQuery();
                        }
                        else if (test == "new")
                        {

                            SqlCommand confirm = new SqlCommand("insert Into TblServerVideoExamAnswer(ServerStudentID,ServerVideoExamQuestionID,ServerVideoExamID,StudentAnswer,VideoExamFinish,VideoExamDate)values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", myconn);
                            confirm.Parameters.AddWithValue("@StudentID", GlobalID);
                            confirm.Parameters.AddWithValue("@QuestionID", QustionID);
                            confirm.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                            confirm.Parameters.AddWithValue("@StudentAnswer", answer ?? string.Empty);
                            confirm.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                            confirm.Parameters["@VideoExamDate"].Value = DateTime.Now;
                            confirm.ExecuteNonQuery();
                        }


                        // Here the question count reads the table directly and filters on
                        // VideoExamQuestionVisible.
                        SqlCommand countQuestions = new SqlCommand("Select Count(ServerVideoExamQuestionID) From TblServerVideoExamQuestion where VideoExamQuestionVisible='yes' AND ServerVideoExamID=@ExamID", myconn);
                        countQuestions.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader myreaderQuestions = countQuestions.ExecuteReader();

                        while (myreaderQuestions.Read())
                        {

                            CountQuestion = Int32.Parse(myreaderQuestions.GetValue(0).ToString());

                        }
                        myreaderQuestions.Close();





                        // The result counts read VWServerVideoExamVideo, which carries both the
                        // answers and their questions' answer columns.
                        SqlCommand countCorrect = new SqlCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight=StudentAnswer AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myconn);
                        countCorrect.Parameters.AddWithValue("@StudentID", GlobalID);
                        countCorrect.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader1 = countCorrect.ExecuteReader();

                        while (reader1.Read())
                        {

                            Correct = Int32.Parse(reader1.GetValue(0).ToString());

                        }
                        reader1.Close();

                        SqlCommand countCorrect2 = new SqlCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer) AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID AND QuestionTextType='question'", myconn);
                        countCorrect2.Parameters.AddWithValue("@StudentID", GlobalID);
                        countCorrect2.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader readerCorrect2 = countCorrect2.ExecuteReader();

                        while (readerCorrect2.Read())
                        {

                            Correct2 = Int32.Parse(readerCorrect2.GetValue(0).ToString());

                        }
                        readerCorrect2.Close();


                        SqlCommand countUncorrect = new SqlCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", myconn);
                        countUncorrect.Parameters.AddWithValue("@StudentID", GlobalID);
                        countUncorrect.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader3 = countUncorrect.ExecuteReader();

                        while (reader3.Read())
                        {

                            Uncorrect = Int32.Parse(reader3.GetValue(0).ToString());

                        }
                        reader3.Close();

                        SqlCommand countUncorrect2 = new SqlCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID AND QuestionTextType='question'", myconn);
                        countUncorrect2.Parameters.AddWithValue("@StudentID", GlobalID);
                        countUncorrect2.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        SqlDataReader reader4 = countUncorrect2.ExecuteReader();

                        while (reader4.Read())
                        {

                            Uncorrect2 = Int32.Parse(reader4.GetValue(0).ToString());

                        }
                        reader4.Close();

                        // Same subtraction as the other branch.
                        Nnanswer = CountQuestion - (Correct + Correct2 + Uncorrect + Uncorrect2);
                        // The VideoExamFinish='no' condition limits this update to rows that are
                        // not yet finished.
                        SqlCommand finishExam = new SqlCommand("UPDATE VWServerVideoExamVideo SET VideoExamFinish='yes',VideoExamTimer=@ExamTimer,VideoExamNote=N'تم انهاء الامتحان من قبل الطالب' WHERE ServerStudentID=@StudentID AND ServerVideoExamID=@ExamID AND VideoExamFinish='no'", myconn);
                        finishExam.Parameters.AddWithValue("@StudentID", GlobalID);
                        finishExam.Parameters.AddWithValue("@ExamID", GlobalVedioID);
                        finishExam.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                        finishExam.ExecuteNonQuery();
                        myconn.Close();
                        DisplayAlert("معلومة", "انتهى وقت الامتحان", "انهاء");
                        StkLay.IsEnabled = false;
                        App.Current.MainPage.Navigation.PopAsync();
                        // This branch passes its own exam-kind label to the result page.
                        App.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, Correct + Correct2, Uncorrect + Uncorrect2, Nnanswer, FirstQuestion, GlobalID, GlobalVedioID, "امتحان الحصة", VediwoID, Globalvedionam, GlobalVedioLink));
                    }
                }
                }
                catch (Exception)
                {
                    // Any failure while saving or scoring only shows a generic alert. Control then
                    // reaches return false, so the countdown still ends.
                    DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
                }
                return false;
            }
            // Time remains, so the caller gets true.
            return true;
        }

        /// <summary>
        /// Advances the clock by one second with the same borrowing and clamp as CountDown. It
        /// writes the label directly on the calling thread and never tests for zero or
        /// cancellation.
        /// </summary>
        void TickStopwatch()
        {
            

            counter--;
            if (counter < 0)
            {
                counter = 59;
                mins--;

                if (mins < 0)
                {
                    mins = 59;
                    hour--;

                    if (hour < 0)
                    {
                        hour = 0;
                        mins = 0;
                        counter = 0;
                    }
                }
            }


            lblStopwatch.Text = string.Format("{0:00}:{1:00}:{2:00}", hour, mins, counter);
        }
    }
}
