/*
 * Saves the student's answer to the current question and moves the exam page forward to the next
 * visible question, restoring any answer stored earlier for it. BtnNext_Clicked reads the checkbox
 * and text controls, writes one answer row per student, question and exam, then loads the next
 * question's text, options and image into the same controls. AnswerCommand binds the three key
 * parameters from the page's shared fields GlobalID, QustionID and GlobalVedioID. QustionID is
 * overwritten partway through the handler, so calls before that point target the question just
 * answered and calls after it target the newly shown one. Two parallel branches do the same work
 * against the month-exam tables or the video-exam tables, chosen by GlobalVedioLink.
 */
using Plugin.InputKit.Shared.Controls;
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmExamVedio : ContentPage
    {
        private SqlCommand AnswerCommand(string Sql, SqlConnection Con)
        {
            SqlCommand Command = new SqlCommand(Sql, Con);
            // All three keys are sent as their ToString text; for example, a QustionID of 12 is
            // bound as the string "12".
            Command.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
            Command.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
            Command.Parameters.AddWithValue("@ExamID", GlobalVedioID.ToString());
            return Command;
        }

        /// <summary>
        /// Handles the forward button in four steps: validate, confirm, save, then fetch the
        /// following question. When the shared skip flag is set, validation and the confirmation
        /// dialog are bypassed, and a fixed answer text is stored instead of the controls'
        /// contents.
        /// </summary>
        private async void BtnNext_Clicked(object sender, EventArgs e)
        {
            // Every failure below, from a lost connection to a parse or substring error, lands in
            // the single catch and shows the same alert. Work already committed, such as a saved
            // answer or an updated QustionID, is not undone.
            try
            {
                // An answer counts as given when any of the four checkboxes is checked or
                // TxtAnswer holds non-empty text; a null Text is treated the same as an empty one.
                // With skip set, this check is not applied at all.
                if (!skip && Chk1.IsChecked == false && Chk2.IsChecked == false && Chk3.IsChecked == false && Chk4.IsChecked == false && (TxtAnswer.Text == "" || TxtAnswer.Text == String.Empty || TxtAnswer.Text == null))
                {
                    await DisplayAlert("خطأ", "من فضلك تأكد من اجابة السؤال", "ok");
                    return;
                }

                // The || short-circuits, so when skip is true the confirmation dialog is never
                // shown and Answer is true. Otherwise the user's choice decides, and a "no" ends
                // the handler with nothing saved.
                bool Answer = skip || await DisplayAlert("سؤال", "هل تريد حفظ هذا السؤال والانتقال الى التالى", "نعم", "لا");
                if (Answer == true)
                {
                    // The checks run in order and each overwrites Ans, so if several boxes are
                    // checked the highest-numbered one wins: with Chk2 and Chk4 checked, Ans
                    // becomes Chk4.Text.
                    var Ans = "";
                    if (Chk1.IsChecked == true)
                    {
                        Ans = Chk1.Text;

                    }
                    if (Chk2.IsChecked == true)
                    {
                        Ans = Chk2.Text;

                    }
                    if (Chk3.IsChecked == true)
                    {
                        Ans = Chk3.Text;

                    }
                    if (Chk4.IsChecked == true)
                    {
                        Ans = Chk4.Text;

                    }
                    // Non-empty free text is applied last and therefore overrides any checked
                    // option.
                    if (TxtAnswer.Text != "" && TxtAnswer.Text != String.Empty && TxtAnswer.Text != null)
                    {
                        Ans = TxtAnswer.Text;

                    }
                    // In skip mode the collected answer is replaced by the fixed literal. skip is
                    // reset here, so the next press goes through normal validation and
                    // confirmation again.
                    if (skip) { Ans = "codeprint"; skip = false; }

                    // Starts as "new" and becomes "update" only if an answer row already exists;
                    // it decides between the UPDATE and the INSERT below.
                    var Update = "new";

                    // Both are filled from the next-question row and read after that reader is
                    // done: ImageExam sets the image, and TypeOfChoose picks how a stored answer
                    // is matched back to the controls.
                    var ImageExam = "";
                    var TypeOfChoose = "";



                    // BtnNext is disabled while the loading page is shown for the fixed 100 ms
                    // delay. It is re-enabled before any database work starts, so the disable
                    // covers only that delay.
                    BtnNext.IsEnabled = false;
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await Task.Delay(100);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    BtnNext.IsEnabled = true;

                    // This literal comparison selects the month-exam tables and view. Any other
                    // GlobalVedioLink value, including null, falls through to the video-exam
                    // branch, which repeats the same steps.
                    if (GlobalVedioLink == "امتحان شهرى")
                    {


                        // The using block disposes the connection, and with it any reader still
                        // open on it, on every exit path including an exception.
                        using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                        {
                            // A newly constructed connection is always Closed, so this branch
                            // always runs and opens it.
                            if (Con.State == System.Data.ConnectionState.Closed)
                            {
                                Con.Open();
                                // Looks up an existing answer row for this student, the question
                                // being left and the exam; QustionID still holds the current
                                // question at this point.
                                SqlDataReader SavedAnswer = AnswerCommand("Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer where ServerStudentID=@StudentID AND ServerMonthExamQuestionID=@QuestionID AND ServerMonthExamID=@ExamID", Con).ExecuteReader();
                                // Any returned row switches the flag, so one or several matching
                                // rows lead to an UPDATE and zero rows to an INSERT.
                                while (SavedAnswer.Read())
                                {
                                    Update = "update";
                                }
                                // The reader must be closed before the next command runs, because
                                // a SqlConnection without multiple active result sets allows only
                                // one open reader at a time.
                                SavedAnswer.Close();

                                if (Update == "update")
                                {
                                    // Overwrites StudentAnswer on every row matching the three
                                    // keys and leaves the other columns, including the stored
                                    // date, as they were.
                                    SqlCommand UpdateCommand = AnswerCommand("UPDATE TblServerMonthExamAnswer SET StudentAnswer = @Answer WHERE ServerStudentID=@StudentID AND ServerMonthExamQuestionID=@QuestionID AND ServerMonthExamID=@ExamID", Con);
                                    UpdateCommand.Parameters.AddWithValue("@Answer", Ans ?? "");
                                    UpdateCommand.ExecuteNonQuery();
                                }
                                else if (Update == "new")
                                {
                                    // A new row is written with the finish column set to the
                                    // literal 'no' and the date taken from the device clock at the
                                    // moment of saving.
                                    SqlCommand InsertCommand = AnswerCommand("insert Into TblServerMonthExamAnswer(ServerStudentID,ServerMonthExamQuestionID,ServerMonthExamID,StudentAnswer,MonthExamFinish,MonthExamDate)values(@StudentID,@QuestionID,@ExamID,@Answer,'no',@VideoExamDate)", Con);
                                    InsertCommand.Parameters.AddWithValue("@Answer", Ans ?? "");
                                    // The date parameter is typed explicitly as DateTime rather
                                    // than inferred, so it is sent as a SQL datetime value.
                                    InsertCommand.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                                    InsertCommand.Parameters["@VideoExamDate"].Value = DateTime.Now;
                                    InsertCommand.ExecuteNonQuery();
                                }

                                // Stays 0 when no later visible question exists; that is how the
                                // end of the exam is detected below.
                                var Found = 0;
                                // Takes the first visible question whose ID is greater than the
                                // current one, in ascending ID order, so IDs need not be
                                // consecutive. With current ID 12 and visible questions 15 and 20,
                                // question 15 is loaded; hidden questions are skipped by the
                                // visibility filter.
                                SqlDataReader ExamData = AnswerCommand("Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID=@ExamID AND ServerMonthExamQuestionID>@QuestionID AND ServerMonthExamQuestionVisible='yes' order by ServerMonthExamQuestionID", Con).ExecuteReader();
                                while (ExamData.Read())
                                {
                                    // Visibility is reset for each row before the type decides
                                    // which panel and options to show, so settings from the
                                    // previous question never carry over.
                                    Chk3.IsVisible = Chk4.IsVisible = true;
                                    stkRadio.IsVisible = stkAnswer.IsVisible = false;
                                    Found = 1;


                                    // From here on QustionID names the newly loaded question, so
                                    // the saved-answer lookup below and the next button press both
                                    // use it. A non-integer ID value would throw and reach the
                                    // catch.
                                    QustionID = int.Parse(ExamData.GetValue(0).ToString());
                                    ImageExam = ExamData.GetValue(3).ToString();

                                    // Columns are read by position in the SELECT list: 13 is
                                    // QuestionHeader, 4 QuestionText, 3 QuestionImage, 5 to 8
                                    // Answer1 to Answer4, and 12 QuestionTextType.
                                    lblTypQuestion.Text = ExamData.GetValue(13).ToString();
                                    lblQuestion.Text = ExamData.GetValue(4).ToString();


                                    // QuestionTextType picks the layout: "choose" shows four
                                    // options, "question" shows the free-text panel, and any other
                                    // value shows two options.
                                    TypeOfChoose = ExamData.GetValue(12).ToString();



                                    if (TypeOfChoose == "choose")
                                    {
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = ExamData.GetValue(5).ToString();
                                        Chk2.Text = ExamData.GetValue(6).ToString();
                                        Chk3.Text = ExamData.GetValue(7).ToString();
                                        Chk4.Text = ExamData.GetValue(8).ToString();

                                    }
                                    else if (TypeOfChoose == "question")
                                    {
                                        // Only the free-text panel is shown; the checkbox texts
                                        // keep whatever the previous question set, but the radio
                                        // panel stays hidden.
                                        stkAnswer.IsVisible = true;


                                    }
                                    else
                                    {
                                        // The fallback layout shows two options from Answer1 and
                                        // Answer2 and hides Chk3 and Chk4.
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = ExamData.GetValue(5).ToString();
                                        Chk2.Text = ExamData.GetValue(6).ToString();
                                        Chk3.IsVisible = false;
                                        Chk4.IsVisible = false;
                                    }

                                }


                                // When a next question was found, the counter advances and the
                                // controls are prepared. Otherwise the page keeps its current
                                // question and only the end-of-questions alert is shown.
                                if (Found == 1)
                                {
                                    // count is the shared position counter that the back button
                                    // decrements, so the two handlers keep it in step when moving
                                    // both ways.
                                    count = count + 1;
                                    lblCount.Text = count.ToString();
                                    // An empty or null image path hides the image control. A DB
                                    // NULL becomes an empty string through ToString and is treated
                                    // the same way.
                                    if (ImageExam == "" || ImageExam == null || ImageExam == String.Empty)
                                    {
                                        QuestioImage.IsVisible = false;
                                    }
                                    else
                                    {
                                        QuestioImage.IsVisible = true;
                                        // The first two characters of the stored path are dropped
                                        // before it is appended to DomainString; a stored value
                                        // "ab/q.png" gives DomainString + "/q.png". A path shorter
                                        // than two characters throws and reaches the catch.
                                        QuestioImage.Source = DBConnection.DomainString + ImageExam.Substring(2);
                                    }


                                    // Clears the previous question's answer so the controls start
                                    // empty before any stored answer is applied.
                                    Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                    TxtAnswer.Text = "";
                                    // Closing the reader here is required before VideoAnswer
                                    // executes on the same connection.
                                    ExamData.Close();

                                    // Reads back any answer already saved for the newly loaded
                                    // question, since AnswerCommand now binds the updated
                                    // QustionID.
                                    SqlDataReader VideoAnswer = AnswerCommand("Select ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer where ServerStudentID=@StudentID AND ServerMonthExamQuestionID=@QuestionID AND ServerMonthExamID=@ExamID", Con).ExecuteReader();
                                    while (VideoAnswer.Read())
                                    {
                                        // Stored answers are matched by exact text against the
                                        // option labels, and the first option whose text equals
                                        // StudentAnswer is checked; if two options share the same
                                        // text, only the earlier one is.
                                        if (TypeOfChoose == "choose")
                                        {
                                            if (Chk1.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk1.IsChecked = true;

                                            }
                                            else if (Chk2.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                            else if (Chk3.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk3.IsChecked = true;

                                            }
                                            else if (Chk4.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk4.IsChecked = true;
                                            }
                                            else
                                            {
                                                // An answer that matches none of the four labels,
                                                // such as the fixed skip text, leaves every option
                                                // unchecked.
                                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                            }


                                        }
                                        else if (TypeOfChoose == "question")
                                        {
                                            // Free-text answers are restored verbatim into
                                            // TxtAnswer.
                                            TxtAnswer.Text = VideoAnswer.GetValue(2).ToString();
                                        }
                                        else
                                        {
                                            // In the two-option layout only Chk1 and Chk2 are
                                            // compared; with no match nothing is checked, since
                                            // all boxes were cleared above.
                                            if (Chk1.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk1.IsChecked = true;

                                            }
                                            else if (Chk2.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                        }
                                    }
                                    VideoAnswer.Close();
                                }
                                else
                                {
                                    // No later visible question exists. The answer has still been
                                    // saved, and QustionID, count and the controls keep showing
                                    // the last question.
                                    await DisplayAlert("معلومة", "تم انتهاء الاسئلة", "ok");
                                }

                                // Explicit close; the using block would also close the connection
                                // on exit.
                                Con.Close();

                            }
                        }
                    }
                    else
                    {
                        // Runs the same sequence as the month branch, but against the video-exam
                        // answer table and view. Their column names differ (QuestionMark,
                        // VideoExamQuestionVisible), while the column positions stay the same.
                        using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                        {
                            if (Con.State == System.Data.ConnectionState.Closed)
                            {
                                Con.Open();
                                // Checks for an existing row for the question being left, before
                                // QustionID changes.
                                SqlDataReader SavedAnswer = AnswerCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID=@StudentID AND ServerVideoExamQuestionID=@QuestionID AND ServerVideoExamID=@ExamID", Con).ExecuteReader();
                                while (SavedAnswer.Read())
                                {
                                    Update = "update";
                                }
                                SavedAnswer.Close();

                                if (Update == "update")
                                {
                                    // Updates only StudentAnswer on the matching rows.
                                    SqlCommand UpdateCommand = AnswerCommand("UPDATE TblServerVideoExamAnswer SET StudentAnswer = @Answer WHERE ServerStudentID=@StudentID AND ServerVideoExamQuestionID=@QuestionID AND ServerVideoExamID=@ExamID", Con);
                                    UpdateCommand.Parameters.AddWithValue("@Answer", Ans ?? "");
                                    UpdateCommand.ExecuteNonQuery();
                                }
                                else if (Update == "new")
                                {
                                    // Inserts with VideoExamFinish set to 'no' and VideoExamDate
                                    // from the device clock.
                                    SqlCommand InsertCommand = AnswerCommand("insert Into TblServerVideoExamAnswer(ServerStudentID,ServerVideoExamQuestionID,ServerVideoExamID,StudentAnswer,VideoExamFinish,VideoExamDate)values(@StudentID,@QuestionID,@ExamID,@Answer,'no',@VideoExamDate)", Con);
                                    InsertCommand.Parameters.AddWithValue("@Answer", Ans ?? "");
                                    InsertCommand.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                                    InsertCommand.Parameters["@VideoExamDate"].Value = DateTime.Now;
                                    InsertCommand.ExecuteNonQuery();
                                }

                                var Found = 0;
                                // The same ascending Top 1 lookup of the next visible question,
                                // here filtered on VideoExamQuestionVisible.
                                SqlDataReader ExamData = AnswerCommand("Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion where ServerVideoExamID=@ExamID AND ServerVideoExamQuestionID>@QuestionID AND VideoExamQuestionVisible='yes' order by ServerVideoExamQuestionID", Con).ExecuteReader();
                                while (ExamData.Read())
                                {
                                    Chk3.IsVisible = Chk4.IsVisible = true;
                                    stkRadio.IsVisible = stkAnswer.IsVisible = false;
                                    Found = 1;


                                    // QustionID moves to the new question before the stored-answer
                                    // lookup below.
                                    QustionID = int.Parse(ExamData.GetValue(0).ToString());
                                    ImageExam = ExamData.GetValue(3).ToString();

                                    lblTypQuestion.Text = ExamData.GetValue(13).ToString();
                                    lblQuestion.Text = ExamData.GetValue(4).ToString();


                                    TypeOfChoose = ExamData.GetValue(12).ToString();



                                    // The same three layouts, chosen by QuestionTextType at column
                                    // 12.
                                    if (TypeOfChoose == "choose")
                                    {
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = ExamData.GetValue(5).ToString();
                                        Chk2.Text = ExamData.GetValue(6).ToString();
                                        Chk3.Text = ExamData.GetValue(7).ToString();
                                        Chk4.Text = ExamData.GetValue(8).ToString();

                                    }
                                    else if (TypeOfChoose == "question")
                                    {
                                        stkAnswer.IsVisible = true;


                                    }
                                    else
                                    {
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = ExamData.GetValue(5).ToString();
                                        Chk2.Text = ExamData.GetValue(6).ToString();
                                        Chk3.IsVisible = false;
                                        Chk4.IsVisible = false;
                                    }

                                }


                                // Found stays 0 past the last visible question, which leads to the
                                // end alert.
                                if (Found == 1)
                                {
                                    count = count + 1;
                                    lblCount.Text = count.ToString();
                                    if (ImageExam == "" || ImageExam == null || ImageExam == String.Empty)
                                    {
                                        QuestioImage.IsVisible = false;
                                    }
                                    else
                                    {
                                        QuestioImage.IsVisible = true;
                                        // The same two-character trim of the stored image path as
                                        // in the month branch.
                                        QuestioImage.Source = DBConnection.DomainString + ImageExam.Substring(2);
                                    }


                                    Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                    TxtAnswer.Text = "";
                                    // Must be closed before the next reader runs on the same
                                    // connection.
                                    ExamData.Close();

                                    // Restores the saved answer for the new QustionID.
                                    SqlDataReader VideoAnswer = AnswerCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID=@StudentID AND ServerVideoExamQuestionID=@QuestionID AND ServerVideoExamID=@ExamID", Con).ExecuteReader();
                                    while (VideoAnswer.Read())
                                    {
                                        if (TypeOfChoose == "choose")
                                        {
                                            if (Chk1.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk1.IsChecked = true;

                                            }
                                            else if (Chk2.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                            else if (Chk3.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk3.IsChecked = true;

                                            }
                                            else if (Chk4.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk4.IsChecked = true;
                                            }
                                            else
                                            {
                                                // Unmatched stored text leaves all options cleared.
                                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                            }


                                        }
                                        else if (TypeOfChoose == "question")
                                        {
                                            TxtAnswer.Text = VideoAnswer.GetValue(2).ToString();
                                        }
                                        else
                                        {
                                            if (Chk1.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk1.IsChecked = true;

                                            }
                                            else if (Chk2.Text == VideoAnswer.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                        }
                                    }
                                    VideoAnswer.Close();
                                }
                                else
                                {
                                    // The end of the visible questions has been reached; the
                                    // answer is saved and the page stays on the current question.
                                    await DisplayAlert("معلومة", "تم انتهاء الاسئلة", "ok");
                                }

                                Con.Close();

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // One generic alert covers every failure, so the message does not distinguish a
                // connection error from a data error.
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }
    }

}
