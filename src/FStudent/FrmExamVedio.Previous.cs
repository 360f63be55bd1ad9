/*
 * Saves the student's answer to the current question and steps the exam page back to the nearest
 * earlier visible question, restoring any answer stored for it. BtnLast_Clicked follows the same
 * save-then-load sequence as the forward handler but selects the previous question and decrements
 * the shared count instead of incrementing it. It reads and rewrites the same page fields and
 * controls, including QustionID, which is replaced by the earlier question's ID once that question
 * is found. The student, question and exam IDs are concatenated into the SQL text as quoted
 * literals, while the answer and date go in as parameters. GlobalVedioLink picks the month-exam or
 * video-exam tables.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmExamVedio : ContentPage
    {
        /// <summary>
        /// Handles the back button. Unlike the forward handler it has no skip path and no loading
        /// page, so an unanswered question always blocks the move and the confirmation dialog is
        /// always shown.
        /// </summary>
        private async void BtnLast_Clicked(object sender, EventArgs e)
        {
            // Any exception, from connecting, parsing an ID or trimming the image path, is caught
            // and shown as one alert. Rows already written and fields already changed stay as they
            // are.
            try
            {
                // Blocks the move when no option is checked and TxtAnswer is null or empty, so the
                // student cannot go back from an unanswered question.
                if (Chk1.IsChecked == false && Chk2.IsChecked == false && Chk3.IsChecked == false && Chk4.IsChecked == false
                    && (TxtAnswer.Text == "" || TxtAnswer.Text == string.Empty || TxtAnswer.Text == null))
                {

                    await DisplayAlert("خطأ", "من فضلك تأكد من اجابة السؤال", "ok");
                }
                else
                {
                    // Declining the dialog leaves the handler without saving or moving.
                    var answerQesution = await DisplayAlert("سؤال", "هل تريد حفظ هذا السؤال والانتقال الى السابق", "نعم", "لا");
                    if(answerQesution == true)
                    {
                        // Later checks overwrite earlier ones, so with Chk1 and Chk3 both checked
                        // the saved answer is Chk3.Text. Non-empty free text is applied last and
                        // wins over any option.
                        string select = "";
                        if (Chk1.IsChecked == true)
                        {
                            select = Chk1.Text;
                        }
                        if (Chk2.IsChecked == true)
                        {
                            select = Chk2.Text;
                        }
                        if (Chk3.IsChecked == true)
                        {
                            select = Chk3.Text;
                        }
                        if (Chk4.IsChecked == true)
                        {
                            select = Chk4.Text;
                        }
                        if (TxtAnswer.Text != "" && TxtAnswer.Text != string.Empty && TxtAnswer.Text != null)
                        {
                            select = TxtAnswer.Text;
                        }
                        // select_result starts as "new" and turns to "update" when a row exists;
                        // Result_Image and Result_Type are filled from the previous question's
                        // row.
                        string select_result = "new", Result_Image = "", Result_Type = "";
                        // This literal comparison picks the month-exam tables; every other value
                        // of GlobalVedioLink, null included, uses the video-exam branch.
                        if (GlobalVedioLink == "امتحان شهرى")
                        {
                            // Disposing the connection at the end of the using block also releases
                            // any reader still open on it.
                            using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                            {

                                // A fresh connection is always Closed, so this block always runs.
                                if (conn.State == System.Data.ConnectionState.Closed)
                                {
                                    conn.Open();
                                    // Finds an existing answer row for the question being left;
                                    // QustionID has not been changed yet.
                                    SqlDataReader reg = new SqlCommand("Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerMonthExamQuestionID='" + QustionID.ToString() + "' AND ServerMonthExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();

                                    // One or more rows switch to an update; none keeps the insert
                                    // path.
                                    while (reg.Read())
                                    {
                                        select_result = "update";
                                    }
                                    // Closed before the next command, because the connection can
                                    // serve only one open reader at a time without multiple active
                                    // result sets.
                                    reg.Close();
                                    if (select_result == "update")
                                    {
                                        // The answer text is a parameter while the three keys are
                                        // embedded in the statement text; every matching row gets
                                        // the new answer.
                                        SqlCommand updateCommand = new SqlCommand("UPDATE TblServerMonthExamAnswer SET StudentAnswer = @StudentAnswer WHERE ServerStudentID='" + GlobalID.ToString() + "' AND ServerMonthExamQuestionID='" + QustionID.ToString() + "' AND ServerMonthExamID='" + GlobalVedioID.ToString() + "'", conn);
                                        updateCommand.Parameters.AddWithValue("@StudentAnswer", select ?? "");
                                        updateCommand.ExecuteNonQuery();

                                    }
                                    else if (select_result == "new")
                                    {
                                        // New rows get 'no' in the finish column and the device's
                                        // current time as the date.
                                        SqlCommand insertCommand = new SqlCommand("insert Into TblServerMonthExamAnswer(ServerStudentID,ServerMonthExamQuestionID,ServerMonthExamID,StudentAnswer,MonthExamFinish,MonthExamDate)values('" + GlobalID.ToString() + "','" + QustionID.ToString() + "','" + GlobalVedioID.ToString() + "',@StudentAnswer,'no',@VideoExamDate)", conn);
                                        insertCommand.Parameters.AddWithValue("@StudentAnswer", select ?? "");
                                        insertCommand.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                                        insertCommand.Parameters["@VideoExamDate"].Value = System.DateTime.Now;
                                        insertCommand.ExecuteNonQuery();

                                    }

                                    //======================================================================
                                    TxtAnswer.Text = "";
                                    // t flags whether an earlier visible question exists.
                                    // TxtAnswer has already been cleared at this point, whether or
                                    // not an earlier question turns up.
                                    int t = 0;
                                    // Selects the highest visible question ID below the current
                                    // one, using Top 1 with descending order. With current ID 15
                                    // and visible questions 4 and 12, question 12 is loaded; gaps
                                    // and hidden questions are passed over.
                                    SqlDataReader reg_child = new SqlCommand("Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID='" + GlobalVedioID.ToString() + "' AND ServerMonthExamQuestionID<'" + QustionID.ToString() + "' AND ServerMonthExamQuestionVisible='yes' order by ServerMonthExamQuestionID desc", conn).ExecuteReader();
                                    while (reg_child.Read())
                                    {
                                        // Visibility is reset for each row so nothing carries over
                                        // from the question being left.
                                        Chk3.IsVisible = Chk4.IsVisible = true;
                                        stkRadio.IsVisible = stkAnswer.IsVisible = false;
                                        t = 1;
                                        // QustionID now refers to the earlier question, so the
                                        // stored-answer lookup below targets it; a non-integer
                                        // value throws into the catch.
                                        QustionID = int.Parse(reg_child.GetValue(0).ToString());
                                        Result_Image = reg_child.GetValue(3).ToString();
                                        // Positions follow the SELECT list: 13 is QuestionHeader,
                                        // 4 QuestionText, 3 QuestionImage, 5 to 8 Answer1 to
                                        // Answer4, and 12 QuestionTextType.
                                        lblTypQuestion.Text = reg_child.GetValue(13).ToString();
                                        lblQuestion.Text = reg_child.GetValue(4).ToString();
                                        // QuestionTextType selects the layout: "choose" gives four
                                        // options, "question" gives free text, and anything else
                                        // gives two options.
                                        Result_Type = reg_child.GetValue(12).ToString();
                                        if (Result_Type == "choose")
                                        {
                                            // Sets the four-option layout explicitly and fills all
                                            // four labels.
                                            stkAnswer.IsVisible = false;
                                            stkRadio.IsVisible = true;

                                            Chk3.IsVisible = true;
                                            Chk4.IsVisible = true;

                                            Chk1.Text = reg_child.GetValue(5).ToString();
                                            Chk2.Text = reg_child.GetValue(6).ToString();
                                            Chk3.Text = reg_child.GetValue(7).ToString();
                                            Chk4.Text = reg_child.GetValue(8).ToString();
                                        }
                                        else if (Result_Type == "question")
                                        {
                                            // Free-text layout; TxtAnswer is emptied here and may
                                            // be refilled from the stored answer below.
                                            stkRadio.IsVisible = false;
                                            stkAnswer.IsVisible = true;
                                            TxtAnswer.Text = "";
                                        }




                                        else
                                        {
                                            // Two-option fallback using Answer1 and Answer2, with
                                            // Chk3 and Chk4 hidden.
                                            stkAnswer.IsVisible = false;
                                            stkRadio.IsVisible = true;
                                            Chk1.Text = reg_child.GetValue(5).ToString();
                                            Chk2.Text = reg_child.GetValue(6).ToString();
                                            Chk3.IsVisible = false;
                                            Chk4.IsVisible = false;
                                        }
                                    }
                                    // The reader is closed before the image and saved-answer work
                                    // so that another command can run on this connection.
                                    reg_child.Close();
                                    // The counter is moved and the answer restored only when an
                                    // earlier question was loaded; otherwise QustionID and count
                                    // keep their values.
                                    if (t == 1)
                                    {
                                        // Mirrors the forward handler's increment, so count
                                        // matches the position shown in lblCount.
                                        count = count - 1;
                                        lblCount.Text = count.ToString();
                                        // A null, empty or DB NULL image path (ToString turns DB
                                        // NULL into an empty string) hides the image control.
                                        if (Result_Image == "" || Result_Image == null || Result_Image == string.Empty)
                                        {
                                            QuestioImage.IsVisible = false;
                                        }
                                        else
                                        {
                                            QuestioImage.IsVisible = true;
                                            // Drops the first two characters of the stored path
                                            // before appending it to DomainString; a path of fewer
                                            // than two characters throws and reaches the catch.
                                            QuestioImage.Source = DBConnection.DomainString + Result_Image.Substring(2);
                                        }
                                        // Options are cleared before the stored answer, if any, is
                                        // applied.
                                        Chk3.IsChecked = Chk4.IsChecked = Chk1.IsChecked = Chk2.IsChecked = false;
                                        // Looks up the answer saved for the earlier question, now
                                        // that QustionID holds its ID.
                                        SqlDataReader reg_update = new SqlCommand("Select ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerMonthExamQuestionID='" + QustionID.ToString() + "' AND ServerMonthExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();
                                        while (reg_update.Read())
                                        {
                                            // Stored text is compared exactly against the option
                                            // labels, and the first equal one is checked.
                                            if (Result_Type == "choose")
                                            {
                                                if (Chk1.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk1.IsChecked = true;
                                                }
                                                else if (Chk2.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk2.IsChecked = true;
                                                }
                                                else if (Chk3.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk3.IsChecked = true;
                                                }
                                                else if (Chk4.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk4.IsChecked = true;
                                                }
                                                else
                                                {
                                                    // A stored answer equal to none of the labels leaves
                                                    // all four unchecked.
                                                    Chk3.IsChecked = Chk4.IsChecked = Chk1.IsChecked = Chk2.IsChecked = false;
                                                }

                                            }

                                            else if (Result_Type == "question")
                                            {
                                                // A free-text answer is put back verbatim.
                                                TxtAnswer.Text = reg_update.GetValue(2).ToString();
                                            }
                                            else if (Chk1.Text == reg_update.GetValue(2).ToString())
                                            {
                                                // For the two-option layout only Chk1 and Chk2 are
                                                // compared; a match with neither leaves both
                                                // unchecked.
                                                Chk1.IsChecked = true;
                                            }
                                            else if (Chk2.Text == reg_update.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                        }
                                        // Closed before the connection is closed at the end of the
                                        // branch.
                                        reg_update.Close();
                                    }
                                    else
                                    {
                                        // No earlier visible question exists. The answer is saved,
                                        // and the page keeps its current question and count.
                                        await DisplayAlert("معلومة", "تم انتهاء الاسئلة", "ok");
                                    }



                                    //===========================================================
                                    conn.Close();
                                }
                            }
                        }
                        else
                        {
                            // Runs the same sequence as the month branch against the video-exam
                            // answer table and view, whose column names differ but keep the same
                            // positions in the SELECT list.
                            using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                            {

                                if (conn.State == System.Data.ConnectionState.Closed)
                                {
                                    conn.Open();
                                    // Existing-row check for the question being left, made before
                                    // QustionID changes.
                                    SqlDataReader reg = new SqlCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerVideoExamQuestionID='" + QustionID.ToString() + "' AND ServerVideoExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();

                                    while (reg.Read())
                                    {
                                        select_result = "update";
                                    }
                                    reg.Close();
                                    // Any row found above sends the answer to an UPDATE; otherwise
                                    // a new row is inserted.
                                    if (select_result == "update")
                                    {
                                        // Only StudentAnswer changes on matching rows; the keys
                                        // are written into the statement text.
                                        SqlCommand updateCommand = new SqlCommand("UPDATE TblServerVideoExamAnswer SET StudentAnswer =@StudentAnswer WHERE ServerStudentID='" + GlobalID.ToString() + "' AND ServerVideoExamQuestionID='" + QustionID.ToString() + "' AND ServerVideoExamID='" + GlobalVedioID.ToString() + "'", conn);
                                        updateCommand.Parameters.AddWithValue("@StudentAnswer", select ?? "");
                                        updateCommand.ExecuteNonQuery();

                                    }
                                    else if (select_result == "new")
                                    {
                                        // Inserts with VideoExamFinish set to 'no' and
                                        // VideoExamDate from the device clock.
                                        SqlCommand insertCommand = new SqlCommand("insert Into TblServerVideoExamAnswer(ServerStudentID,ServerVideoExamQuestionID,ServerVideoExamID,StudentAnswer,VideoExamFinish,VideoExamDate)values('" + GlobalID.ToString() + "','" + QustionID.ToString() + "','" + GlobalVedioID.ToString() + "',@StudentAnswer,'no',@VideoExamDate)", conn);
                                        insertCommand.Parameters.AddWithValue("@StudentAnswer", select ?? "");
                                        insertCommand.Parameters.Add("@VideoExamDate", System.Data.SqlDbType.DateTime);
                                        insertCommand.Parameters["@VideoExamDate"].Value = System.DateTime.Now;
                                        insertCommand.ExecuteNonQuery();

                                    }

                                    //======================================================================
                                    TxtAnswer.Text = "";
                                    // t stays 0 when there is no earlier visible question.
                                    int t = 0;
                                    // A descending Top 1 lookup over VWServerVideoExamQuestion,
                                    // filtered on VideoExamQuestionVisible, yields the nearest
                                    // earlier visible question.
                                    SqlDataReader reg_child = new SqlCommand("Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion where ServerVideoExamID='" + GlobalVedioID.ToString() + "' AND ServerVideoExamQuestionID<'" + QustionID.ToString() + "' AND VideoExamQuestionVisible='yes' order by ServerVideoExamQuestionID desc", conn).ExecuteReader();
                                    while (reg_child.Read())
                                    {
                                        Chk3.IsVisible = Chk4.IsVisible = true;
                                        stkRadio.IsVisible = stkAnswer.IsVisible = false;
                                        t = 1;
                                        // QustionID switches to the earlier question here.
                                        QustionID = int.Parse(reg_child.GetValue(0).ToString());
                                        Result_Image = reg_child.GetValue(3).ToString();
                                        lblTypQuestion.Text = reg_child.GetValue(13).ToString();
                                        lblQuestion.Text = reg_child.GetValue(4).ToString();
                                        Result_Type = reg_child.GetValue(12).ToString();
                                        // The same layout choice from QuestionTextType.
                                        if (Result_Type == "choose")
                                        {
                                            stkAnswer.IsVisible = false;
                                            stkRadio.IsVisible = true;

                                            Chk3.IsVisible = true;
                                            Chk4.IsVisible = true;

                                            Chk1.Text = reg_child.GetValue(5).ToString();
                                            Chk2.Text = reg_child.GetValue(6).ToString();
                                            Chk3.Text = reg_child.GetValue(7).ToString();
                                            Chk4.Text = reg_child.GetValue(8).ToString();
                                        }
                                        else if (Result_Type == "question")
                                        {
                                            stkRadio.IsVisible = false;
                                            stkAnswer.IsVisible = true;
                                            // The free-text layout clears TxtAnswer before any
                                            // stored answer is restored.
                                            TxtAnswer.Text = "";
                                        }




                                        else
                                        {
                                            // Two-option fallback with Chk3 and Chk4 hidden.
                                            stkAnswer.IsVisible = false;
                                            stkRadio.IsVisible = true;
                                            Chk1.Text = reg_child.GetValue(5).ToString();
                                            Chk2.Text = reg_child.GetValue(6).ToString();
                                            Chk3.IsVisible = false;
                                            Chk4.IsVisible = false;
                                        }
                                    }
                                    // Closed so the saved-answer lookup can run on the same
                                    // connection.
                                    reg_child.Close();
                                    if (t == 1)
                                    {
                                        // count goes down by one only when an earlier question was
                                        // loaded.
                                        count = count - 1;
                                        lblCount.Text = count.ToString();
                                        if (Result_Image == "" || Result_Image == null || Result_Image == string.Empty)
                                        {
                                            QuestioImage.IsVisible = false;
                                        }
                                        else
                                        {
                                            QuestioImage.IsVisible = true;
                                            // The same two-character trim of the image path.
                                            QuestioImage.Source = DBConnection.DomainString + Result_Image.Substring(2);
                                        }
                                        Chk3.IsChecked = Chk4.IsChecked = Chk1.IsChecked = Chk2.IsChecked = false;
                                        // Reads the saved answer for the question now shown.
                                        SqlDataReader reg_update = new SqlCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerVideoExamQuestionID='" + QustionID.ToString() + "' AND ServerVideoExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();
                                        while (reg_update.Read())
                                        {
                                            if (Result_Type == "choose")
                                            {
                                                if (Chk1.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk1.IsChecked = true;
                                                }
                                                else if (Chk2.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk2.IsChecked = true;
                                                }
                                                else if (Chk3.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk3.IsChecked = true;
                                                }
                                                else if (Chk4.Text == reg_update.GetValue(2).ToString())
                                                {
                                                    Chk4.IsChecked = true;
                                                }
                                                else
                                                {
                                                    // No label matches the stored text, so nothing is
                                                    // checked.
                                                    Chk3.IsChecked = Chk4.IsChecked = Chk1.IsChecked = Chk2.IsChecked = false;
                                                }

                                            }

                                            else if (Result_Type == "question")
                                            {
                                                // Restores free text verbatim.
                                                TxtAnswer.Text = reg_update.GetValue(2).ToString();
                                            }
                                            else if (Chk1.Text == reg_update.GetValue(2).ToString())
                                            {
                                                // The two-option layout compares only Chk1 and Chk2.
                                                Chk1.IsChecked = true;
                                            }
                                            else if (Chk2.Text == reg_update.GetValue(2).ToString())
                                            {
                                                Chk2.IsChecked = true;
                                            }
                                        }
                                        reg_update.Close();
                                    }
                                    else
                                    {
                                        // The first visible question has been reached. The page is
                                        // unchanged apart from the saved answer and the cleared
                                        // TxtAnswer.
                                        await DisplayAlert("معلومة", "تم انتهاء الاسئلة", "ok");
                                    }



                                    //===========================================================
                                    conn.Close();
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {
                // A single generic alert covers every failure in either branch.
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }
    }
}
