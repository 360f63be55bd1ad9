/*
 * Runs a question-bank quiz for one student and one lesson. Each question is picked by the
 * ProBankQuestion stored procedure and shown with its four answer check boxes. The student's
 * choice is recorded in TblServerAnswerStudentBank, and the right answer is then revealed by
 * reading the row back through VWStudentAnswer. BtnNext switches between a save mode and a
 * load-next mode by its own caption, so Button_Clicked acts as the page's state machine. QustionID
 * is the shared cursor that loading, saving, skipping and the previous step all read or replace.
 * Ending the lesson tallies the unfinished rows, marks them finished and opens FrmStudentResult.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentQustion : ContentPage
    {
        int GlobalID, GlobalStagID, GlobalLissonID,GlobalLevelID, QustionID;
        /// <summary>
        /// Lesson name shown in the page title and passed on to FrmStudentResult.
        /// </summary>
        string GlobalLesson;
        /// <summary>
        /// Position shown in lblCount. LoadStudentQustion and each next step that finds a question
        /// add one, and each previous step that finds a question subtracts one, so stepping back
        /// from question 3 shows 2.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Set by LoadStudentQustion and again by every next step that reads a question row.
        /// Whatever it holds when the lesson is ended is handed to FrmStudentResult.
        /// </summary>
        int FirstQuestion;
        /// <summary>
        /// Stores the student, stage, lesson and level ids and the lesson name, puts the lesson
        /// name into the title, then loads the first question so the page opens already showing
        /// question 1.
        /// </summary>
        public FrmStudentQustion(int ID,int StagID,int LessonID,string lesson,int levelID)
        {
            InitializeComponent();
            GlobalID = ID;
            GlobalStagID = StagID;
            GlobalLissonID = LessonID;
            GlobalLevelID = levelID;
            GlobalLesson = lesson;
            this.Title = "اسئلة على "+GlobalLesson;
            LoadStudentQustion();
            
        }
        /// <summary>
        /// Loads the question chosen by ProBankQuestion into the label, image and four check boxes,
        /// on its own connection. It is called only from the constructor; later questions are
        /// loaded by the next branch of Button_Clicked, which repeats these steps.
        /// </summary>
        void LoadStudentQustion()
        {
            try
            {
                string image = "";
                // Incremented before any query, so lblCount shows 1 even when no question comes
                // back or the connection fails.
                count = count + 1;
                lblCount.Text = count.ToString();
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    // A newly created SqlConnection starts closed, so this block always runs.
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                        SqlCommand command = new SqlCommand("ProBankQuestion", con);
                        command.CommandType = System.Data.CommandType.StoredProcedure;
                        command.Parameters.Add(new SqlParameter("@StudentID", GlobalID));
                        command.Parameters.Add(new SqlParameter("@LevelID", GlobalLevelID));
                        command.Parameters.Add(new SqlParameter("@LessonID", GlobalLissonID));
                        // The reader is drained and only the last row's ServerQuestionID is kept.
                        // With no rows, QustionID keeps its earlier value, which is 0 on the first
                        // load.
                        var reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            QustionID = int.Parse(reader["ServerQuestionID"].ToString());
                        }
                        reader.Close();
                        // Fetches the chosen question's text, image path and four answers. It
                        // repeats the visibility, lesson, level and bank-type filters, so an id
                        // that fails them returns no row and the controls keep whatever text they
                        // already had.
                        SqlDataReader reader8 = new SqlCommand("Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage,Answer1,Answer2,Answer3,Answer4,QuestionVisible,ServerLevelID From TblQuestion where ServerQuestionID='" + QustionID.ToString() + "' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND QuestionType='bank' AND ServerLevelID='" + GlobalLevelID.ToString()+"'", con).ExecuteReader();
                        while (reader8.Read())
                        {
                            // Ordinals follow the select list: 0 id, 3 question text, 4 image
                            // path, 5 to 8 the four answers.
                            image= reader8.GetValue(4).ToString();
                            FirstQuestion = int.Parse(reader8.GetValue(0).ToString());
                            lblQuestion.Text = reader8.GetValue(3).ToString();
                            Chk1.Text = reader8.GetValue(5).ToString();
                            Chk2.Text = reader8.GetValue(6).ToString();
                            Chk3.Text = reader8.GetValue(7).ToString();
                            Chk4.Text = reader8.GetValue(8).ToString();
                        }
                        // A question without an image hides the image control rather than leaving
                        // the previous picture showing.
                        if (image == "" || image == null || image == string.Empty)
                        {
                            QuestioImage.IsVisible = false;
                        }
                        else
                        {
                            QuestioImage.IsVisible = true;
                            // The first two characters of the stored path are dropped before
                            // appending it to DBConnection.DomainString, so a stored "abcd.png"
                            // becomes DomainString + "cd.png". A value shorter than two characters
                            // throws, and the catch turns that into the connection alert.
                            QuestioImage.Source = DBConnection.DomainString + image.Substring(2);
                        }
                        // Overwrites the value read above with QustionID. The two are equal when a
                        // row was read, and FirstQuestion is still set when none was.
                        FirstQuestion = QustionID;
                        reader8.Close();
                        con.Close();
                    } 
                }

            }
            catch(Exception ex)
            {
                // Every failure, including a parse error on a column, ends here with the same
                // connection alert. The alert is not awaited, so the constructor finishes straight
                // away.
                DisplayAlert("خطأ","من فضلك تأكد من الاتصال", "ok");
            }
        }

        private void Chk1_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            

        }

        private void Chk2_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }

        private void Chk3_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }

        private void Chk4_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }

        private void Chk1_Checked(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// One handler with two modes chosen by BtnNext's caption. In save mode it stores the
        /// checked answer and reveals the right one. In the other mode it resets the boxes and
        /// loads the next question from ProBankQuestion. The caption each branch sets at its end
        /// decides what the following click does.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
               
                // Clears the red and green marks from the previous reveal before either branch
                // runs.
                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                // This caption is the one the next branch sets when it loads a question, so it
                // means a question is waiting to be answered.
                if (BtnNext.Text == "حفظ")
                {
                    // Saving requires at least one checked box; with none, nothing is written and
                    // the mode stays the same.
                    if (Chk1.IsChecked==false && Chk2.IsChecked==false && Chk3.IsChecked==false && Chk4.IsChecked==false)
                    {
                        await DisplayAlert("خطأ", "من فضلك تأكد من اجابة السؤال", "ok");
                    }
                    else
                    {
                        var res = await DisplayAlert("سؤال", "هل تريد حفظ هذا السؤال", "نعم","لا");
                        if (res == true)
                        {
                            // The loading page is shown for about 100 ms and hidden again before
                            // the database work starts. The same pattern is used by every button
                            // handler.
                            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            await System.Threading.Tasks.Task.Delay(100);
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();

                            // The later boxes override the earlier ones, so if Chk1 and Chk3 are
                            // both checked, Answer is Chk3.Text. The answer is stored as text, and
                            // every later comparison matches boxes by their text.
                            string Answer = "";
                            if (Chk1.IsChecked == true)
                            {
                                Answer = Chk1.Text;
                            }
                            if (Chk2.IsChecked == true)
                            {
                                Answer = Chk2.Text;
                            }
                            if (Chk3.IsChecked == true)
                            {
                                Answer = Chk3.Text;
                            }
                            if (Chk4.IsChecked == true)
                            {
                                Answer = Chk4.Text;
                            }
                            using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                            {
                                if (con.State == System.Data.ConnectionState.Closed)
                                {
                                    con.Open();
                                    // sta starts as "new" and becomes "update" if the student
                                    // already has a row for this question, so a second save
                                    // overwrites the earlier answer instead of adding a row.
                                    string sta = "new";
                                    SqlDataReader read = new SqlCommand("Select  ServerStudentID,ServerQuestionID,StudentAnswer From TblServerAnswerStudentBank where ServerStudentID='" + GlobalID.ToString() + "' AND ServerQuestionID='" + QustionID.ToString() + "'", con).ExecuteReader();
                                    while (read.Read())
                                    {
                                        sta = "update";
                                    }
                                    read.Close();
                                    if (sta == "update")
                                    {
                                        // Only StudentAnswer changes; the row's Fenish flag and
                                        // ServerQuestionDate keep their first-saved values.
                                        SqlCommand command1 = new SqlCommand("UPDATE TblServerAnswerStudentBank SET StudentAnswer = @StudentAnswer WHERE ServerStudentID='" + GlobalID.ToString() + "' AND ServerQuestionID='" + QustionID.ToString() + "'", con);
                                        command1.Parameters.AddWithValue("@StudentAnswer", Answer ?? "");
                                        command1.ExecuteNonQuery();
                                    }
                                    else if (sta == "new")
                                    {
                                        // New rows start with Fenish 'no', which is what
                                        // BtnLast_Clicked and BtnEnd_Clicked filter on, and they
                                        // are stamped with the device's local time.
                                        SqlCommand command = new SqlCommand("insert Into TblServerAnswerStudentBank(ServerStudentID,ServerQuestionID,StudentAnswer,Fenish,ServerQuestionDate)values('" + GlobalID.ToString() + "','" + QustionID.ToString() + "',@StudentAnswer,'no',@QustionDate)", con);
                                        command.Parameters.AddWithValue("@StudentAnswer", Answer ?? "");
                                        command.Parameters.Add("@QustionDate", System.Data.SqlDbType.DateTime);
                                        command.Parameters["@QustionDate"].Value = DateTime.Now;
                                        command.ExecuteNonQuery();
                                    }
                                    // The boxes are cleared and locked so the revealed result
                                    // cannot be edited. The read below then re-checks the stored
                                    // answer.
                                    Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                    Chk1.IsEnabled = Chk2.IsEnabled = Chk3.IsEnabled = Chk4.IsEnabled = false;
                                    // Reads the saved row back through VWStudentAnswer. Column 2
                                    // is the student's answer and column 3 is AnswerRight.
                                    SqlDataReader reader5 = new SqlCommand("Select  ServerStudentID,ServerQuestionID,StudentAnswer,AnswerRight From VWStudentAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerQuestionID='" + QustionID.ToString() + "'", con).ExecuteReader();
                                    while (reader5.Read())
                                    {
                                        // The box whose text equals the stored answer is checked
                                        // and coloured red.
                                        if (Chk1.Text == reader5.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true;
                                            Chk1.TextColor = Color.Red;
                                        }

                                        if (Chk2.Text == reader5.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true;
                                            Chk2.TextColor = Color.Red;
                                        }

                                        if (Chk3.Text == reader5.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true;
                                            Chk3.TextColor = Color.Red;
                                        }

                                        if (Chk4.Text == reader5.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true;
                                            Chk4.TextColor = Color.Red;
                                        }

                                        // The right answer is coloured green after the red pass.
                                        // If the student chose it, that box ends up checked with
                                        // green text; a wrong choice stays red next to a green
                                        // correct box.
                                        if (Chk1.Text == reader5.GetValue(3).ToString())
                                        {
                                            Chk1.TextColor = Color.Green;
                                            Chk1.Color = Color.Green;
                                        }
                                        if (Chk2.Text == reader5.GetValue(3).ToString())
                                        {
                                            Chk2.TextColor = Color.Green;
                                            Chk2.Color = Color.Green;
                                        }
                                        if (Chk3.Text == reader5.GetValue(3).ToString())
                                        {
                                            Chk3.TextColor = Color.Green;
                                            Chk3.Color = Color.Green;
                                        }
                                        if (Chk4.Text == reader5.GetValue(3).ToString())
                                        {
                                            Chk4.TextColor = Color.Green;
                                            Chk4.Color = Color.Green;
                                        }

                                    }
                                    reader5.Close();
                                    this.Title = "الاجابة الصحيحة";
                                    // Switching the caption makes the next click take the load
                                    // branch.
                                    BtnNext.Text = "التالى";
                                }
                            }
                        }
                    }

                }
                else
                {
                    // Load-next branch: unlocks the boxes, restores save mode and the lesson
                    // title, then asks ProBankQuestion for the next question.
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await System.Threading.Tasks.Task.Delay(100);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    string image = "";
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                            // The boxes are reset and re-enabled before the query, so they are
                            // ready for input even if no new question is found.
                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                            Chk1.IsEnabled = Chk2.IsEnabled = Chk3.IsEnabled = Chk4.IsEnabled = true;
                            BtnNext.Text = "حفظ";
                            this.Title = "اسئلة على " + GlobalLesson;
                            SqlCommand command = new SqlCommand("ProBankQuestion", con);
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            command.Parameters.Add(new SqlParameter("@StudentID", GlobalID));
                            command.Parameters.Add(new SqlParameter("@LevelID", GlobalLevelID));
                            command.Parameters.Add(new SqlParameter("@LessonID", GlobalLissonID));
                            var reader = command.ExecuteReader();
                            // The same last-row rule as in LoadStudentQustion applies: with no
                            // rows returned, QustionID still names the current question.
                            while (reader.Read())
                            {
                                QustionID = int.Parse(reader["ServerQuestionID"].ToString());
                            }
                            reader.Close();
                            // selectcount flags whether the TblQuestion query returned a row. Only
                            // then does the counter advance and the image update.
                            int selectcount = 0;
                            SqlDataReader reader8 = new SqlCommand("Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage,Answer1,Answer2,Answer3,Answer4,QuestionVisible,ServerLevelID From TblQuestion where ServerQuestionID='" + QustionID.ToString() + "' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND QuestionType='bank' AND ServerLevelID='" + GlobalLevelID.ToString()+"'", con).ExecuteReader();
                            while (reader8.Read())
                            {
                                selectcount = 1;
                                image = reader8.GetValue(4).ToString();
                                FirstQuestion = int.Parse(reader8.GetValue(0).ToString());
                                lblQuestion.Text = reader8.GetValue(3).ToString();
                                Chk1.Text = reader8.GetValue(5).ToString();
                                Chk2.Text = reader8.GetValue(6).ToString();
                                Chk3.Text = reader8.GetValue(7).ToString();
                                Chk4.Text = reader8.GetValue(8).ToString();
                            }
                            // When no row came back, the old question text stays on screen in save
                            // mode and lblCount does not move.
                            if (selectcount == 1)
                            {
                                count = count + 1;
                                lblCount.Text = count.ToString();
                                if (image == "" || image == null || image == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    QuestioImage.Source = DBConnection.DomainString + image.Substring(2);
                                }
                            }
                            con.Close();
                        }
                    }
                }
               
            }   
            catch(Exception ex)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }

        private void lstStudentQuestion_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Steps back to the student's most recent earlier unfinished answer after a confirmation.
        /// It shows the stored choice checked and the right answer in green, read-only, then
        /// switches BtnNext to its load-next caption.
        /// </summary>
        async void BtnLast_Clicked(object sender, EventArgs e)
        {
            try
            {
                var res = await DisplayAlert("سؤال", "هل تريد الانتقال الى السابق", "نعم", "لا");
                if (res == true)
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await System.Threading.Tasks.Task.Delay(100);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    // Answer here receives the AnswerRight column, not the student's choice.
                    string Answer = "", image = "";
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                            // Only IsChecked is cleared here; the colours are reset inside the
                            // read loop.
                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                            // Picks the highest ServerQuestionID below the current one among this
                            // student's unfinished rows in VWStudentAnswer. For example, with rows
                            // for questions 4, 7 and 9 and QustionID 9, TOP 1 with descending
                            // order returns 7. Repeating the step from 7 then returns 4.
                            var previous = new SqlCommand("Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage,Answer1,Answer2,Answer3,Answer4,QuestionVisible,Fenish,ServerLevelID,AnswerRight From VWStudentAnswer where QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND QuestionType='bank' AND ServerQuestionID<'" + QustionID.ToString() + "' AND Fenish='no' AND ServerLevelID='" + GlobalLevelID.ToString()+"' AND ServerStudentID=@StudentID order by ServerQuestionID desc", con);
                            previous.Parameters.AddWithValue("@StudentID", GlobalID);
                            var reader = previous.ExecuteReader();
                            while (reader.Read())
                            {
                                // Colours are reset only when an earlier question is found.
                                // Otherwise the current question keeps its labels and colours, and
                                // only its boxes are unchecked.
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Answer = reader.GetValue(12).ToString();
                                image = reader.GetValue(4).ToString();
                                // Moves the cursor back, so a later save or skip applies to this
                                // earlier question.
                                QustionID = int.Parse(reader.GetValue(0).ToString());
                                lblQuestion.Text = reader.GetValue(3).ToString();
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.Text = reader.GetValue(7).ToString();
                                Chk4.Text = reader.GetValue(8).ToString();
                                // The counter drops by one only when an earlier question was
                                // actually found.
                                count = count - 1;
                                lblCount.Text = count.ToString();
                            }
                            // When nothing was found, image is still empty, so the image control
                            // is hidden even if the current question has one.
                            if (image == "" || image == null || image == string.Empty)
                            {
                                QuestioImage.IsVisible = false;
                            }
                            else
                            {
                                QuestioImage.IsVisible = true;
                                QuestioImage.Source = DBConnection.DomainString + image.Substring(2);
                            }
                            reader.Close();

                            // Reads the student's stored answer for the question now shown.
                            SqlDataReader reader8 = new SqlCommand("Select  ServerStudentID,ServerQuestionID,StudentAnswer From TblServerAnswerStudentBank where ServerStudentID='" + GlobalID.ToString() + "' AND ServerQuestionID='" + QustionID.ToString() + "'", con).ExecuteReader();
                            while (reader8.Read())
                            {
                                // The else-if chain checks at most one box, the first whose text
                                // matches. A stored answer that matches no box, such as the skip
                                // marker, leaves all boxes unchecked.
                                if (Chk1.Text == reader8.GetValue(2).ToString())
                                {
                                    Chk1.IsChecked = true;
                                }
                                else if (Chk2.Text == reader8.GetValue(2).ToString())
                                {
                                    Chk2.IsChecked = true;
                                }
                                else if (Chk3.Text == reader8.GetValue(2).ToString())
                                {
                                    Chk3.IsChecked = true;
                                }
                                else if (Chk4.Text == reader8.GetValue(2).ToString())
                                {
                                    Chk4.IsChecked = true;
                                }
                                else
                                {
                                    Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                }

                            }
                            // Colours the box whose text equals AnswerRight green, whether or not
                            // it is the checked one.
                            if (Chk1.Text == Answer)
                            {
                                Chk1.TextColor = Color.Green;
                                Chk1.Color = Color.Green;
                            }
                            if (Chk2.Text == Answer)
                            {
                                Chk2.TextColor = Color.Green;
                                Chk2.Color = Color.Green;
                            }
                            if (Chk3.Text == Answer)
                            {
                                Chk3.TextColor = Color.Green;
                                Chk3.Color = Color.Green;
                            }
                            if (Chk4.Text == Answer)
                            {
                                Chk4.TextColor = Color.Green;
                                Chk4.Color = Color.Green;
                            }
                            // The boxes are locked and the caption switched, so the next BtnNext
                            // click loads a fresh question through ProBankQuestion rather than
                            // re-saving this one.
                            Chk1.IsEnabled = Chk2.IsEnabled = Chk3.IsEnabled = Chk4.IsEnabled = false;
                            this.Title = "اجابة السؤال السابق";
                            BtnNext.Text = "التالى";
                            reader8.Close();
                            con.Close();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
        /// <summary>
        /// Skips the current question after a confirmation. It records a placeholder answer and
        /// reveals the right answer in green without marking any box, then switches BtnNext to load
        /// the next question.
        /// </summary>
        async void BtnSkip_Clicked(object sender, EventArgs e)
        {
            try
            {
                var res = await DisplayAlert("سؤال", "هل تريد تخطى هذا السؤال والانتقال الى التالى", "نعم", "لا");
                if (res == true)
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await System.Threading.Tasks.Task.Delay(100);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();

                    // BtnEnd_Clicked counts this marker value as an empty answer and leaves it out
                    // of the wrong count.
                    string CodePrint = "codeprint";
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                            // A new row is always inserted with Fenish 'no' and no
                            // ServerQuestionDate value; no check is made for an existing row.
                            SqlCommand command = new SqlCommand("insert Into TblServerAnswerStudentBank(ServerStudentID,ServerQuestionID,StudentAnswer,Fenish)values('" + GlobalID.ToString() + "','" + QustionID.ToString() + "',N'" + CodePrint + "','no')", con);
                            command.ExecuteNonQuery();

                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                            Chk1.IsEnabled = Chk2.IsEnabled = Chk3.IsEnabled = Chk4.IsEnabled = false;
                            // Only AnswerRight (column 3) is used here. Since no choice was made,
                            // no box is shown red or checked.
                            SqlDataReader reader = new SqlCommand("Select  ServerStudentID,ServerQuestionID,StudentAnswer,AnswerRight From VWStudentAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND ServerQuestionID='" + QustionID.ToString() + "'", con).ExecuteReader();
                            while (reader.Read())
                            {
                                if (Chk1.Text == reader.GetValue(3).ToString())
                                {
                                    Chk1.TextColor = Color.Green;
                                    Chk1.Color = Color.Green;
                                }
                                if (Chk2.Text == reader.GetValue(3).ToString())
                                {
                                    Chk2.TextColor = Color.Green;
                                    Chk2.Color = Color.Green;
                                }
                                if (Chk3.Text == reader.GetValue(3).ToString())
                                {
                                    Chk3.TextColor = Color.Green;
                                    Chk3.Color = Color.Green;
                                }
                                if (Chk4.Text == reader.GetValue(3).ToString())
                                {
                                    Chk4.TextColor = Color.Green;
                                    Chk4.Color = Color.Green;
                                }
                            }
                            reader.Close();
                            this.Title = "الاجابة الصحيحة";
                            BtnNext.Text = "التالى";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
        /// <summary>
        /// Ends the lesson after a confirmation. It counts the student's unfinished answers for
        /// this lesson in total, right, wrong and skipped, sets them finished, locks the page and
        /// opens FrmStudentResult with the tallies.
        /// </summary>
        async void BtnEnd_Clicked(object sender, EventArgs e)
        {
            try
            {
                var res = await DisplayAlert("سؤال", "هل تريد انهاء هذا الدرس ", "نعم", "لا");
                if (res == true)
                {
                    int rightcount=0, wrongcount=0, emptycount=0, Count=0;
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();

                            // The total is every unfinished, visible bank row for this student and
                            // lesson, with no level filter.
                            SqlDataReader reader1 = new SqlCommand("Select Count(ServerQuestionID) From VWStudentAnswer where ServerStudentID='" + GlobalID.ToString() + "' AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND Fenish='no' ", con).ExecuteReader();
                            while (reader1.Read())
                            {
                                Count = int.Parse(reader1.GetValue(0).ToString());
                            }
                            reader1.Close();

                            //AnswerRight

                            SqlDataReader reader = new SqlCommand("Select Count(ServerQuestionID) From VWStudentAnswer where AnswerRight=StudentAnswer AND ServerStudentID='" + GlobalID.ToString() + "' AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND Fenish='no' ", con).ExecuteReader();
                            // The right count is taken from rows where StudentAnswer equals
                            // AnswerRight.
                            while (reader.Read())
                            {
                                rightcount = int.Parse(reader.GetValue(0).ToString());
                            }
                            reader.Close();



                            //AnswerWrong


                            SqlDataReader reader2 = new SqlCommand("Select Count(ServerQuestionID) From VWStudentAnswer where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID='" + GlobalID.ToString() + "' AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND Fenish='no' ", con).ExecuteReader();
                            while (reader2.Read())
                            {
                                wrongcount = int.Parse(reader2.GetValue(0).ToString());
                            }
                            reader2.Close();


                            //Empty

                            SqlDataReader reader3 = new SqlCommand("Select Count(ServerQuestionID) From VWStudentAnswer where StudentAnswer='codeprint' AND ServerStudentID='" + GlobalID.ToString() + "' AND QuestionType='bank' AND QuestionVisible='yes' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND Fenish='no' ", con).ExecuteReader();
                            // For example, five unfinished rows with three matching AnswerRight,
                            // one different answer and one marker give Count 5, rightcount 3,
                            // wrongcount 1 and emptycount 1.
                            while (reader3.Read())
                            {
                                emptycount = int.Parse(reader3.GetValue(0).ToString());
                            }
                            reader3.Close();

                            // All four counts are read before this update. Afterwards these rows
                            // no longer match Fenish='no', so BtnLast_Clicked and later tallies no
                            // longer see them.
                            SqlCommand command = new SqlCommand("UPDATE VWStudentAnswer SET Fenish='yes' WHERE ServerStudentID='" + GlobalID.ToString() + "' AND ServerLessonID='" + GlobalLissonID.ToString() + "' AND Fenish='no'", con);
                            command.ExecuteNonQuery();
                            con.Close();
                            // StkLay is disabled before navigation, so the buttons cannot act on
                            // the finished lesson if the user returns to this page.
                            StkLay.IsEnabled = false;
                            // The tallies, FirstQuestion, the student and lesson ids and the
                            // lesson name go to the result page, followed by a fixed 0 and two
                            // empty strings.
                            await Navigation.PushAsync(new FrmStudentResult(Count, rightcount, wrongcount, emptycount, FirstQuestion, GlobalID, GlobalLissonID, GlobalLesson,0,"","" ));
                        }
                    }

                }
            }
            catch(Exception ex)
            {
                // Unlike the other handlers, this alert adds the exception text to the message.
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات" + ex.ToString(), "ok");
            }
        }

    }
}
