/*
 * Shows one student's past answers in a read-only review, one question at a time, drawn from one
 * of three sources picked by the lesson label: a video exam, a monthly exam, or the lesson's
 * finished bank questions. The constructor stores the student and lesson IDs and calls
 * LoadStudentQustion, which shows the lowest-ID visible question and marks the student's stored
 * answer. BtnNext_Clicked and BtnLast_Clicked then step to the nearest higher or lower ID, using
 * the current QustionID as the key, so that field is a cursor shared by all three methods and
 * count is the position shown in lblCount. Each step opens its own SQL connection, reads the
 * question row, closes that reader, then reads the student's answer. Marking follows one rule
 * throughout: the option the student chose is checked with red text, and the correct option is
 * painted green afterwards, so a right choice ends up green.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmRevesionQustion : ContentPage
    {
        /// <summary>
        /// GlobalID is the student ID and GlobalLissonID the exam or lesson ID; both feed every
        /// query on the page. QustionID is the ID of the question on screen and is the key the Next
        /// and Last handlers compare against, so it must change whenever a new question is shown.
        /// In bank mode it holds ServerAnswerBankID, not a question ID.
        /// </summary>
        int GlobalID, GlobalLissonID ,QustionID ;
        /// <summary>
        /// GlobalLesson picks the branch in all three methods by exact string comparison. One label
        /// selects the video-exam views, a second selects the monthly-exam views, and any other
        /// text falls through to the bank queries. It is assigned only in the constructor, so a
        /// page never switches modes.
        /// </summary>
        string GlobalLesson;
        /// <summary>
        /// count is the 1-based position shown in lblCount. The first load raises it from 0 to 1,
        /// and each step that finds a row adds or subtracts 1. A step that finds no row leaves it
        /// unchanged, so it cannot move past either end of the list.
        /// </summary>
        int GlobalFirstQustionStudent ,count;
        /// <summary>
        /// The arguments go into fields before LoadStudentQustion runs, because that method and
        /// both navigation handlers read them from the fields rather than from parameters.
        /// </summary>
        public FrmRevesionQustion(int FirstQustionStudent, int ID, int LessonID, string lesson)
        {
            // InitializeComponent has to run first, because it creates Chk1 to Chk4, the labels
            // and the other named controls that the following lines set.
            InitializeComponent();
            GlobalID = ID;
            GlobalLissonID = LessonID;
            GlobalLesson = lesson;
            GlobalFirstQustionStudent = FirstQustionStudent;
            this.Title = "اسئلة على " + GlobalLesson + "";
            // The check boxes are disabled, so they only display the stored answer and cannot be
            // ticked during review. Nothing in this page reads their checked state back.
            Chk1.IsEnabled = Chk2.IsEnabled = Chk3.IsEnabled = Chk4.IsEnabled = false; 
            // Loading the first question here opens the page with count at 1 and QustionID set.
            // The Next and Last handlers need that QustionID as their starting key.
            LoadStudentQustion();
        }
        /// <summary>
        /// Shows the first question of the selected source and marks the student's answer. The
        /// video and monthly branches each return at the end, so the bank section runs only when
        /// GlobalLesson matches neither exam label. Any exception inside, such as a failed
        /// connection or a bad ID, is caught at the bottom and shown as an alert.
        /// </summary>
        void LoadStudentQustion()
        {
            try
            {
                string imageqestion = "";
                // The increment happens before any query, so lblCount shows 1 after the
                // constructor call even when the selected source has no visible questions.
                count++;
                lblCount.Text = count.ToString();
                string RightAnswer = "";
                string Typ = "";
                // Both the text colour and the box colour go back to black before marking, so the
                // red and green set further down start from a known baseline.
                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                
                    #region ExamVideo
                    // Exact, case-sensitive comparison against a fixed label. A lesson title that
                    // differs by even one character skips this branch.
                    if (GlobalLesson == "امتحان الحصة")
                    {
                        // The using block disposes the connection on every exit path, including
                        // the return at the end of the branch and any exception that jumps to the
                        // catch.
                        using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                        {
                            // A newly constructed SqlConnection is always Closed, so this block
                            // always runs. When it is skipped, the method still returns after the
                            // using block.
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                                // Top 1 with an ascending order on ServerVideoExamQuestionID
                                // yields the lowest visible question ID of the exam, which is the
                                // start of the list that Next walks upward. The reader below reads
                                // columns by position, so this column order must stay as it is.
                                SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark
                                                          ,VideoExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion
where ServerVideoExamID=@LessonID AND VideoExamQuestionVisible='yes' order by ServerVideoExamQuestionID", con);
                                // The exam ID is sent as a string parameter. AddWithValue
                                // therefore types it as NVarChar, and SQL Server converts it when
                                // comparing it with the ID column.
                                cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                SqlDataReader dr = cmd.ExecuteReader();
                                // Top 1 returns at most one row, so this loop body runs once or
                                // not at all. With no row, RightAnswer, Typ and imageqestion keep
                                // their empty defaults and QustionID keeps its previous value,
                                // which is 0 on the first load.
                                while (dr.Read())
                                {
                                    // Column 12 is AnswerRight. It is kept in a local so the
                                    // student's answer can be compared with it after this reader
                                    // has been closed.
                                    RightAnswer = dr.GetValue(12).ToString();
                                    // Column 0 is ServerVideoExamQuestionID and becomes the
                                    // cursor. A value that is not an integer makes int.Parse throw
                                    // FormatException, which lands in the catch.
                                    QustionID = int.Parse(dr.GetValue(0).ToString());
                                    imageqestion = dr.GetValue(3).ToString();
                                    // Column 14, QuestionHeader, fills lblTypQuestion, and column
                                    // 4, QuestionText, fills lblQuestion.
                                    lblTypQuestion.Text = dr.GetValue(14).ToString();
                                    lblQuestion.Text = dr.GetValue(4).ToString();
                                    // Column 13, QuestionTextType, decides the layout. Only
                                    // "choose" and "question" are handled by name, and every other
                                    // value gets the two-option layout.
                                    Typ = dr.GetValue(13).ToString();
                                    if (Typ == "choose")
                                    {
                                        stkAnswer.IsVisible = false;
                                        stkRadio.IsVisible = true;
                                        // Chk3 and Chk4 are shown again here because a two-option
                                        // question shown earlier on this page may have hidden
                                        // them.
                                        Chk3.IsVisible = Chk4.IsVisible = true;
                                       
                                            Chk1.Text = dr.GetValue(5).ToString();
                                            Chk2.Text = dr.GetValue(6).ToString();
                                            Chk3.Text = dr.GetValue(7).ToString();
                                            Chk4.Text = dr.GetValue(8).ToString();
                                        
                                    }
                                    else if (Typ == "question")
                                    {

                                        // A free-text question hides the option stack and shows an
                                        // empty text box. The box is filled from the stored answer
                                        // further down, if one exists.
                                        stkRadio.IsVisible = false;
                                        stkAnswer.IsVisible = true;
                                        TxtAnswer.Text = "";
                                    }
                                    else
                                    {
                                        // Two-option layout: only Chk1 and Chk2 get text from
                                        // Answer1 and Answer2. Chk3 and Chk4 are hidden but keep
                                        // whatever text they had.
                                        stkAnswer.IsVisible = false;
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = dr.GetValue(5).ToString();
                                        Chk2.Text = dr.GetValue(6).ToString();
                                        Chk3.IsVisible = Chk4.IsVisible = false;
                                    }
                                   
                                }
                                //image
                                if (imageqestion == "" || imageqestion == null || imageqestion == string.Empty)
                                {
                                    // A NULL image column reaches here as an empty string, because
                                    // DBNull.ToString returns String.Empty, so the image is
                                    // hidden. The null check can never be true because ToString
                                    // always returned a string.
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true ;
                                    // Substring(2) drops the first two characters of the stored
                                    // path before appending the rest to DomainString. A stored
                                    // value "ab/q1.png" gives DomainString + "/q1.png". A
                                    // one-character value throws ArgumentOutOfRangeException and
                                    // goes to the catch.
                                    QuestioImage.Source = DBConnection.DomainString + imageqestion.Substring(2);
                                }
                                // The first reader must be closed before cmd2 executes, because a
                                // SqlConnection allows only one open data reader at a time unless
                                // the connection string enables multiple active result sets.
                                dr.Close();

                                // Reads the student's saved answer for the same student, exam and
                                // question. Only column 2, StudentAnswer, is used, and it is
                                // matched to an option by its text, not by its position.
                                SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,AnswerRight,ServerVideoExamID From VWServerVideoExamVideo
where ServerStudentID=@StudentID AND ServerVideoExamID=@LessonID AND ServerVideoExamQuestionID=@QuestionID", con);
                                cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                                cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                // Uses the QustionID just set by the first reader. If that reader
                                // found no row, this looks up the answer for the previous or
                                // default ID.
                                cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                                SqlDataReader dr2 = cmd2.ExecuteReader();
                                // One row is expected per student and question. If there are
                                // several, each one re-applies its marks, and checks set by an
                                // earlier row are not cleared.
                                while (dr2.Read())
                                {
                                    #region StudentAnswer
                                    // The else-if chain checks at most one box: the first whose
                                    // text equals the stored answer, with red text. Example:
                                    // options "3","5","7","9" and a stored answer "7" check Chk3
                                    // and turn it red.
                                    if (Typ == "choose")
                                    {
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                            
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                        else if (Chk3.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                        }
                                        else if (Chk4.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                        }
                                        else
                                        {
                                            // A stored answer that matches no option text leaves
                                            // all four boxes unchecked.
                                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                        }
                                        // The green pass runs after the red one, so a correct
                                        // choice ends green. Continuing the example with a right
                                        // answer of "7", Chk3 stays checked and turns green. A
                                        // wrong choice of "5" stays red while the "7" box turns
                                        // green.
                                        if(Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                        if (Chk3.Text == RightAnswer)
                                        { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                        if (Chk4.Text == RightAnswer)
                                        { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                    }
                                    else if (Typ == "question")
                                    {

                                        // A free-text answer is shown in red and turns green only
                                        // on an exact match with AnswerRight. Case, spaces and
                                        // punctuation all count in the comparison.
                                        TxtAnswer.Text = dr2.GetValue(2).ToString();
                                        TxtAnswer.TextColor = Color.Red;
                                        if (TxtAnswer.Text == RightAnswer)
                                        {
                                            TxtAnswer.TextColor = Color.Green;
                                        }
                                    }
                                    else
                                    {
                                        // Two-option marking considers only Chk1 and Chk2. There
                                        // is no clearing branch, so an answer matching neither
                                        // leaves the boxes as they were.
                                        if (Chk1.Text == dr2.GetValue(2).ToString()){
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                      
                                        // Green is applied last, as in the four-option case, so a
                                        // correct choice of the two ends green.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    }
                                    #endregion
                                  
                                }
                                dr2.Close();
                                con.Close();
                            }
                            // This return sits outside the State check, so the bank section below
                            // never runs in video-exam mode, even if the block above were skipped.
                            return;
                        }
                    }
                    #endregion
                    #region ExamMonth
                    // The monthly-exam branch follows the same steps as the video branch, using
                    // the month-exam views. The column positions match, so the same indexes apply;
                    // column 10 here is ServerQuestionMark instead of QuestionMark.
                    if (GlobalLesson == "امتحان شهرى")
                    {
                        using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                        {
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                                // Selects the lowest visible ServerMonthExamQuestionID of this
                                // monthly exam, reading visibility from
                                // ServerMonthExamQuestionVisible.
                                SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark
                                                          ,ServerMonthExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion
where ServerMonthExamID=@LessonID AND ServerMonthExamQuestionVisible='yes' order by ServerMonthExamQuestionID", con);
                                cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                SqlDataReader dr = cmd.ExecuteReader();
                                // Runs at most once. With no visible question the labels, layout
                                // and options keep their design-time values.
                                while (dr.Read())
                                {
                                    RightAnswer = dr.GetValue(12).ToString();
                                    // The month question ID becomes the cursor that
                                    // BtnNext_Clicked and BtnLast_Clicked compare against.
                                    QustionID = int.Parse(dr.GetValue(0).ToString());
                                    imageqestion = dr.GetValue(3).ToString();
                                    lblTypQuestion.Text = dr.GetValue(14).ToString();
                                    lblQuestion.Text = dr.GetValue(4).ToString();
                                    Typ = dr.GetValue(13).ToString();
                                    if (Typ == "choose")
                                    {
                                        stkAnswer.IsVisible = false;
                                        stkRadio.IsVisible = true;
                                        // Re-shown in case a two-option question hid them earlier.
                                        Chk3.IsVisible = Chk4.IsVisible = true;

                                        Chk1.Text = dr.GetValue(5).ToString();
                                        Chk2.Text = dr.GetValue(6).ToString();
                                        Chk3.Text = dr.GetValue(7).ToString();
                                        Chk4.Text = dr.GetValue(8).ToString();

                                    }
                                    else if (Typ == "question")
                                    {

                                        // The free-text layout clears TxtAnswer so no earlier text
                                        // remains before the stored answer is loaded.
                                        stkRadio.IsVisible = false;
                                        stkAnswer.IsVisible = true;
                                        TxtAnswer.Text = "";
                                    }
                                    else
                                    {
                                        // Two-option layout, as in the video branch.
                                        stkAnswer.IsVisible = false;
                                        stkRadio.IsVisible = true;
                                        Chk1.Text = dr.GetValue(5).ToString();
                                        Chk2.Text = dr.GetValue(6).ToString();
                                        Chk3.IsVisible = Chk4.IsVisible = false;
                                    }
                                 
                                }
                                //image
                                if (imageqestion == "" || imageqestion == null || imageqestion == string.Empty)
                                {
                                    // The empty-string test covers a NULL image column, because
                                    // ToString on DBNull yields an empty string.
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    // The same two-character trim applies here, so the stored path
                                    // format must match the one used for video questions.
                                    QuestioImage.Source = DBConnection.DomainString + imageqestion.Substring(2);
                                }
                                // Closed before cmd2 so the connection can open the answer reader.
                                dr.Close();

                                // Month-exam answers come from VWServerMonthExamAnswer, filtered
                                // by student, exam and current question, with StudentAnswer in
                                // column 2.
                                SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,AnswerRight,ServerMonthExamID From VWServerMonthExamAnswer
where ServerStudentID=@StudentID AND ServerMonthExamID=@LessonID AND ServerMonthExamQuestionID=@QuestionID", con);
                                cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                                cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                                SqlDataReader dr2 = cmd2.ExecuteReader();
                                while (dr2.Read())
                                {
                                    #region StudentAnswer
                                    // At most one box is checked in red, the first whose text
                                    // equals the stored answer.
                                    if (Typ == "choose")
                                    {
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                        else if (Chk3.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                        }
                                        else if (Chk4.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                        }
                                        else
                                        {
                                            // No option text matches, so all boxes end unchecked.
                                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                        }
                                        // Green runs last, so the correct option is green whether
                                        // or not the student chose it.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                        if (Chk3.Text == RightAnswer)
                                        { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                        if (Chk4.Text == RightAnswer)
                                        { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                    }
                                    else if (Typ== "question")
                                    {

                                        TxtAnswer.Text = dr2.GetValue(2).ToString();
                                        TxtAnswer.TextColor = Color.Red;
                                        // An exact match with AnswerRight turns the free-text
                                        // answer green; anything else stays red.
                                        if (TxtAnswer.Text == RightAnswer)
                                        {
                                            TxtAnswer.TextColor = Color.Green;
                                        }
                                    }
                                    else
                                    {
                                        // Only the first two boxes are considered for a two-option
                                        // question.
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                       
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    }
                                    #endregion

                                }
                                dr2.Close();
                                con.Close();
                            }
                            // Returns here so the bank section stays reserved for lessons that are
                            // not exams.
                            return;
                        }
                    }
                    #endregion

                    #region Bank Questions
                    // Bank questions are shown only as options, so the free-text box is hidden.
                    // stkRadio, Chk3 and Chk4 are not touched here and keep their XAML visibility.
                    stkAnswer.IsVisible = false;
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                            // check2 records whether the query found a row, and only then is the
                            // image updated.
                            int check2 = 0;
                            // VWStudentAnswer carries the student's answer (column 11) and the
                            // right answer (column 12) in the same row as the question, so bank
                            // mode needs no second query. The filters keep only visible, finished,
                            // bank-type questions of this lesson for this student, ordered by
                            // ServerAnswerBankID.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage
                                                         ,Answer1,Answer2,Answer3,Answer4,QuestionVisible,Fenish,StudentAnswer,AnswerRight,ServerStudentID,ServerAnswerBankID
From VWStudentAnswer
where QuestionVisible='yes'
AND Fenish='yes'
AND ServerLessonID=@LessonID
AND QuestionType='bank'
AND ServerStudentID=@StudentID order by ServerAnswerBankID", con);
                            // The parameter is named @LessonID but is matched against
                            // ServerLessonID, so GlobalLissonID holds a lesson ID in this mode.
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            cmd.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // Set inside the loop, so it becomes 1 only when a row was read.
                                check2 = 1;

                                imageqestion = dr.GetValue(4).ToString();

                                // Column 14, ServerAnswerBankID, becomes the cursor, and the bank
                                // navigation queries compare against that same column.
                                QustionID = int.Parse(dr.GetValue(14).ToString());

                                lblQuestion.Text = dr.GetValue(3).ToString();
                                // All four options are filled from Answer1 to Answer4 regardless
                                // of QuestionType, because bank rows have no text-type column.
                                Chk1.Text = dr.GetValue(5).ToString();
                                Chk2.Text = dr.GetValue(6).ToString();
                                Chk3.Text = dr.GetValue(7).ToString();
                                Chk4.Text = dr.GetValue(8).ToString();

                                // These are independent ifs, not an else-if chain, so every option
                                // whose text equals the student's answer is checked. Two options
                                // with identical text would both be checked and turned red.
                                if (Chk1.Text == dr.GetValue(11).ToString())
                                {
                                    Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                }
                                if (Chk2.Text == dr.GetValue(11).ToString())
                                {
                                    Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                }
                                if (Chk3.Text == dr.GetValue(11).ToString())
                                {
                                    Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                }
                                if (Chk4.Text == dr.GetValue(11).ToString())
                                {
                                    Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                }
                                // The right answer from column 12 is painted green after the red
                                // marks, so a correct choice ends green.
                                if (Chk1.Text == dr.GetValue(12).ToString())
                                { Chk1.TextColor = Color.Green;  Chk1.Color = Color.Green; }

                                if (Chk2.Text == dr.GetValue(12).ToString())
                                { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }

                                if (Chk3.Text == dr.GetValue(12).ToString())
                                { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }

                                if (Chk4.Text == dr.GetValue(12).ToString())
                                { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                            }
                            // Without a row the image keeps its XAML state, because the visibility
                            // and source are set only when check2 is 1.
                            if (check2 == 1)
                            {
                                if (imageqestion == "" || imageqestion == null || imageqestion == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    // The same two-character trim as the exam branches; a
                                    // one-character path throws and goes to the catch.
                                    QuestioImage.Source = DBConnection.DomainString + imageqestion.Substring(2);
                                }
                            }
                            dr.Close();
                            con.Close();
                        }
                    }
                    #endregion
            }
            catch (Exception)
            {
                 // Any exception in the three branches ends here. Controls already updated before
                 // the failure keep their new values, and count has already been incremented.
                 DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
               
            }
        }
        /// <summary>
        /// Steps back to the nearest lower question ID in the current mode and redraws it with the
        /// student's marks. When no lower question exists, the screen, cursor and count stay as
        /// they were.
        /// </summary>
        async private  void BtnLast_Clicked(object sender, EventArgs e)
        {
            try
            {
                // These locals are fresh on each tap. answer1 to answer4 keep every option text so
                // that a free-text answer can be checked against any of them.
                string imagenext = "";
                string answer1 = "", answer2 = "", answer3 = "", answer4 = "";
                string RightAnswer = "";
                string typ = "";
              
                // The button is disabled while the loading page shows, so a second tap cannot
                // start another step during the delay.
                BtnLast.IsEnabled = false;
                // DependencyService resolves the platform's ILodingPageService. The page has to be
                // initialised with the indicator before ShowLoadingPage is called.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                // The 100 ms await lets the indicator render. The queries that follow run after it
                // is hidden and the button is re-enabled.
                await System.Threading.Tasks.Task.Delay(100);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                BtnLast.IsEnabled = true;
                // The same exact label as in LoadStudentQustion selects the video-exam queries.
                if (GlobalLesson == "امتحان الحصة")
                {
                    using (SqlConnection com = new SqlConnection(DBConnection.ConnectionString))
                    {
                        // Always true for a newly constructed connection, so the body always runs.
                        if (com.State == System.Data.ConnectionState.Closed )
                        {
                            com.Open();
                            int check3 = 0;
                            // Keyset paging: the largest visible ID below the current one, taken
                            // by Top 1 with a descending order. With visible IDs 5, 9 and 14 and
                            // QustionID 9, this returns 5. With QustionID 5, it returns nothing.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark
                                                          ,VideoExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion
where ServerVideoExamID=@LessonID AND VideoExamQuestionVisible='yes' AND ServerVideoExamQuestionID<@QuestionID order by ServerVideoExamQuestionID desc", com);
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            // Uses the current cursor, so this query depends on LoadStudentQustion
                            // or an earlier step having set QustionID.
                            cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // check3 gates the count change, the image and the answer marks.
                                // Without a row, none of them change.
                                check3 = 1;
                                // All four option texts are kept for the free-text comparison
                                // further down, which accepts any of them.
                                answer1 = dr.GetValue(5).ToString();
                                answer2 = dr.GetValue(6).ToString();
                                answer3 = dr.GetValue(7).ToString();
                                answer4 = dr.GetValue(8).ToString();
                                RightAnswer = dr.GetValue(12).ToString();

                                // The cursor moves only when a row is read, so repeated taps at
                                // the first question keep QustionID where it is.
                                QustionID = int.Parse(dr.GetValue(0).ToString());
                                imagenext = dr.GetValue(3).ToString();
                                lblTypQuestion.Text = dr.GetValue(14).ToString();
                                lblQuestion.Text = dr.GetValue(4).ToString();
                                typ = dr.GetValue(13).ToString();
                                // The layout and option texts change inside the loop, before
                                // check3 is tested. With no row none of this runs, so the screen
                                // is untouched.
                                if (typ == "choose")
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk3.IsVisible = Chk4.IsVisible = true;

                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.Text = dr.GetValue(7).ToString();
                                    Chk4.Text = dr.GetValue(8).ToString();

                                }
                                else if (typ == "question")
                                {

                                    stkRadio.IsVisible = false;
                                    stkAnswer.IsVisible = true;
                                    TxtAnswer.Text = "";
                                }
                                else
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }

                            }
                            // Closed before the answer query because the connection can hold only
                            // one open reader.
                            dr.Close();
                            if (check3 == 1)
                            {
                                // Moving back lowers the displayed position. Example: open at 1,
                                // Next twice to 3, then Last gives 2.
                                count = count - 1;
                                lblCount.Text = count.ToString();



                                // A NULL or empty image column hides the image for the new
                                // question.
                                if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                                }

                                // The earlier question's colours and checks are cleared here,
                                // after the new option texts are set and before the student's
                                // answer is applied. Otherwise marks from the earlier question
                                // would carry over.
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                            
                            // The answer query is built inside the check3 block, so it runs only
                            // for a question that was actually found.
                            SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,AnswerRight,ServerVideoExamID From VWServerVideoExamVideo
                                                                where ServerStudentID=@StudentID AND ServerVideoExamID=@LessonID AND ServerVideoExamQuestionID=@QuestionID", com);
                            cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                            cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            // QustionID now holds the question just read, so the answer fetched
                            // belongs to the question on screen.
                            cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            SqlDataReader dr2 = cmd2.ExecuteReader();
                            while (dr2.Read())
                            {
                                #region StudentAnswer
                                // Four-option marking: the first box whose text equals the stored
                                // answer is checked in red.
                                if (typ == "choose")
                                {
                                    if (Chk1.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                    }
                                    else if (Chk2.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                    }
                                    else if (Chk3.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                    }
                                    else if (Chk4.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                    }
                                    else
                                    {
                                        // A stored answer matching no option leaves every box
                                        // unchecked.
                                        Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                    }
                                    // Green is applied after red, so a right choice shows green
                                    // and a wrong one shows red beside a green correct option.
                                    if (Chk1.Text == RightAnswer)
                                    { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                    if (Chk2.Text == RightAnswer)
                                    { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    if (Chk3.Text == RightAnswer)
                                    { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                    if (Chk4.Text == RightAnswer)
                                    { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                }
                                else if (typ == "question")
                                {

                                    TxtAnswer.Text = dr2.GetValue(2).ToString();
                                    TxtAnswer.TextColor = Color.Red;
                                    // In this handler a free-text answer is green when it equals
                                    // any of the four option texts. Otherwise it stays red and is
                                    // rewritten as the answer, " || ", and Answer1. Example:
                                    // student "12" with Answer1 "15" shows "12 || 15" in red.
                                    if (TxtAnswer.Text == answer1 || TxtAnswer.Text == answer2 || TxtAnswer.Text == answer3 || TxtAnswer.Text == answer4)
                                    {
                                        TxtAnswer.TextColor = Color.Green;
                                    }
                                    else
                                    {
                                        TxtAnswer.Text = dr2.GetValue(2).ToString() + " || " + answer1;
                                    }
                                }
                                else
                                {
                                  
                                    // Two-option marking: only Chk1 and Chk2 are compared with the
                                    // stored answer.
                                    if (Chk1.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                    }
                                    else if (Chk2.Text == dr2.GetValue(2).ToString())
                                    {
                                        Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                    }
                                  
                                    // The correct option of the two is painted green last.
                                    if (Chk1.Text == RightAnswer)
                                    { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                    if (Chk2.Text == RightAnswer)
                                    { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                }
                                #endregion
                                
                            }
                            // Closes the answer reader before the connection is closed.
                            dr2.Close();
                            }


                            // Closing here comes before the using block disposes the same
                            // connection.
                            com.Close();
                        }
                        // Returns so the monthly and bank sections are not reached in video-exam
                        // mode.
                        return;
                    }
                }
                // The monthly-exam step back uses the month-exam views with the same column
                // positions.
                if (GlobalLesson == "امتحان شهرى")
                {
                    using (SqlConnection com = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (com.State == System.Data.ConnectionState.Closed)
                        {
                            com.Open();
                            int check3 = 0;
                            // The largest visible ServerMonthExamQuestionID below the current
                            // cursor, chosen by a descending order with Top 1.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark
                                                          ,ServerMonthExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion
where ServerMonthExamID=@LessonID AND ServerMonthExamQuestionVisible='yes' AND ServerMonthExamQuestionID<@QuestionID order by ServerMonthExamQuestionID desc", com);
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // Set only when a row exists, so a tap at the first monthly
                                // question changes nothing on screen.
                                check3 = 1;
                                answer1 = dr.GetValue(5).ToString();
                                answer2 = dr.GetValue(6).ToString();
                                answer3 = dr.GetValue(7).ToString();
                                answer4 = dr.GetValue(8).ToString();
                                RightAnswer = dr.GetValue(12).ToString();

                                // The cursor moves to the lower month question ID read here.
                                QustionID = int.Parse(dr.GetValue(0).ToString());
                                imagenext = dr.GetValue(3).ToString();
                                lblTypQuestion.Text = dr.GetValue(14).ToString();
                                lblQuestion.Text = dr.GetValue(4).ToString();
                                typ = dr.GetValue(13).ToString();
                                // The layout is chosen from QuestionTextType in column 13.
                                if (typ == "choose")
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk3.IsVisible = Chk4.IsVisible = true;

                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.Text = dr.GetValue(7).ToString();
                                    Chk4.Text = dr.GetValue(8).ToString();

                                }
                                else if (typ == "question")
                                {

                                    stkRadio.IsVisible = false;
                                    stkAnswer.IsVisible = true;
                                    TxtAnswer.Text = "";
                                }
                                else
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }

                            }
                            // The first reader is closed before the answer query opens its own
                            // reader.
                            dr.Close();
                            if (check3 == 1)
                            {
                                // Example: at position 4, a found lower question gives 3. At the
                                // first question, check3 stays 0 and count stays 1.
                                count = count - 1;
                                lblCount.Text = count.ToString();



                                // The empty check also covers NULL image columns, because ToString
                                // on DBNull gives an empty string.
                                if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                                }

                                // Marks from the earlier question are cleared before the new
                                // student answer is applied.
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;

                                // Reads the student's monthly-exam answer for the question now on
                                // screen.
                                SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,AnswerRight,ServerMonthExamID From VWServerMonthExamAnswer
                                                                where ServerStudentID=@StudentID AND ServerMonthExamID=@LessonID AND ServerMonthExamQuestionID=@QuestionID", com);
                                cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                                cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                                SqlDataReader dr2 = cmd2.ExecuteReader();
                                while (dr2.Read())
                                {
                                    #region StudentAnswer
                                    // The first box whose text matches the stored answer is
                                    // checked in red; later boxes are not tried.
                                    if (typ == "choose")
                                    {
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                        else if (Chk3.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                        }
                                        else if (Chk4.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                        }
                                        else
                                        {
                                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                        }
                                        // Green after red, so the correct option is green
                                        // whichever box the student chose.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                        if (Chk3.Text == RightAnswer)
                                        { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                        if (Chk4.Text == RightAnswer)
                                        { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                    }
                                    else if (typ == "question")
                                    {

                                        TxtAnswer.Text = dr2.GetValue(2).ToString();
                                        TxtAnswer.TextColor = Color.Red;
                                        // A free-text answer equal to any option text turns green.
                                        // A non-match stays red with " || " and Answer1 appended.
                                        if (TxtAnswer.Text == answer1 || TxtAnswer.Text == answer2 || TxtAnswer.Text == answer3 || TxtAnswer.Text == answer4)
                                        {
                                            TxtAnswer.TextColor = Color.Green;
                                        }
                                        else
                                        {
                                            TxtAnswer.Text = dr2.GetValue(2).ToString() + " || " + answer1;
                                        }
                                    }
                                    else
                                    {

                                        // Only the first two boxes are compared for two-option
                                        // questions.
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }

                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    }
                                    #endregion

                                }
                                dr2.Close();
                            }


                            com.Close();
                        }
                        // Ends the monthly branch so the bank section does not run.
                        return;
                    }
                }
                // Bank step back: the student's finished bank answers for this lesson, keyed by
                // ServerAnswerBankID.
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (con.State == System.Data.ConnectionState.Closed)
                    {
                        con.Open();
                        int check2 = 0;
                        // The largest ServerAnswerBankID below the cursor for this student and
                        // lesson. The bank row also carries the student's answer and the right
                        // answer, so one reader is enough.
                        SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage
                                                         ,Answer1,Answer2,Answer3,Answer4,QuestionVisible,Fenish,StudentAnswer,AnswerRight,ServerStudentID,ServerAnswerBankID
From VWStudentAnswer
where QuestionVisible='yes'
AND Fenish='yes'
AND ServerLessonID=@LessonID
AND QuestionType='bank'
AND ServerAnswerBankID<@QuestionID AND ServerStudentID=@StudentID order by ServerAnswerBankID desc", con);
                        cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                        // QustionID here is always a bank ID, because GlobalLesson is set only in
                        // the constructor and bank mode always stores ServerAnswerBankID in it.
                        cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                        cmd.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            check2 = 1;
                            // The reset runs inside the loop, so without a row the previous
                            // question and its marks stay on screen.
                            Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                            Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                            // The free-text box stays hidden for bank questions, which are always
                            // shown as four options.
                            stkAnswer.IsVisible = false;

                            imagenext = dr.GetValue(4).ToString();
                            
                            // Column 14, ServerAnswerBankID, moves the cursor back.
                            QustionID = int.Parse( dr.GetValue(14).ToString());

                            lblQuestion.Text = dr.GetValue(3).ToString();
                            Chk1.Text = dr.GetValue(5).ToString();
                            Chk2.Text = dr.GetValue(6).ToString();
                            Chk3.Text = dr.GetValue(7).ToString();
                            Chk4.Text = dr.GetValue(8).ToString();

                            // Independent ifs: every option whose text equals the student's answer
                            // in column 11 is checked in red.
                            if (Chk1.Text == dr.GetValue(11).ToString())
                            {
                                Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                            }
                            if (Chk2.Text == dr.GetValue(11).ToString())
                            {
                                Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                            }
                            if (Chk3.Text == dr.GetValue(11).ToString())
                            {
                                Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                            }
                            if (Chk4.Text == dr.GetValue(11).ToString())
                            {
                                Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                            }
                            // Every option equal to AnswerRight in column 12 turns green after the
                            // red pass.
                            if (Chk1.Text == dr.GetValue(12).ToString())
                            { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }

                            if (Chk2.Text == dr.GetValue(12).ToString())
                            { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }

                            if (Chk3.Text == dr.GetValue(12).ToString())
                            { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }

                            if (Chk4.Text == dr.GetValue(12).ToString())
                            { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                        }
                        // The position and image update only when a lower bank row was found.
                        if (check2 == 1)
                        {
                            // Example: at position 2 with a lower bank row, count becomes 1. A
                            // further tap finds nothing and count stays 1.
                            count = count - 1;
                            lblCount.Text = count.ToString();
                            if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                            {
                                QuestioImage.IsVisible = false;
                            }
                            else
                            {
                                QuestioImage.IsVisible = true;
                                // The same two-character trim as everywhere else on this page.
                                QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                            }
                        }
                        dr.Close();
                        con.Close();
                    }
                }
            }
            catch (Exception)
            {
                // An exception from any branch shows an error alert. Controls already changed
                // before the failure are not restored.
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
        void BtnSkip_Clicked(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Steps forward to the nearest higher question ID in the current mode and redraws it with
        /// the student's marks. It mirrors BtnLast_Clicked, using "&gt;" with an ascending order
        /// and adding 1 to count.
        /// </summary>
        async private void BtnNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Locals are fresh per tap. answer1 to answer4 keep every option so that a
                // free-text answer can be matched against any of them.
                string imagenext = "";
                string typ = "";
                string answer1 = "", answer2 = "", answer3 = "", answer4 = "";
              
                // The button stays disabled only while the loading indicator is up, so taps during
                // that delay are ignored.
                BtnNext.IsEnabled = false;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                // The short awaited delay gives the indicator time to appear, then it is hidden
                // before the queries run.
                await System.Threading.Tasks.Task.Delay(100);

                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                BtnNext.IsEnabled = true;
                string RightAnswer = "";

                // The video-exam step forward; the label must match exactly.
                if (GlobalLesson == "امتحان الحصة")
                {
                    using (SqlConnection com = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (com.State == System.Data.ConnectionState.Closed)
                        {
                            com.Open();
                            int check3 = 0;
                            // The smallest visible ID above the current one. With visible IDs 5, 9
                            // and 14 and QustionID 9, this returns 14. With QustionID 14, it
                            // returns nothing and the page stays on 14.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark
                                                          ,VideoExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion
where ServerVideoExamID=@LessonID AND VideoExamQuestionVisible='yes' AND ServerVideoExamQuestionID>@QuestionID order by ServerVideoExamQuestionID", com);
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            // The current cursor is the lower bound, so this depends on QustionID
                            // having been set by an earlier load or step.
                            cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // Marks that a next question exists; without it nothing further
                                // changes on screen.
                                check3 = 1;
                                RightAnswer = dr.GetValue(12).ToString();
                                answer1 = dr.GetValue(5).ToString();
                                answer2 = dr.GetValue(6).ToString();
                                answer3 = dr.GetValue(7).ToString();
                                answer4 = dr.GetValue(8).ToString();

                                // The cursor moves forward only when a row is read.
                                QustionID = int.Parse(dr.GetValue(0).ToString());
                                imagenext = dr.GetValue(3).ToString();
                                lblTypQuestion.Text = dr.GetValue(14).ToString();
                                lblQuestion.Text = dr.GetValue(4).ToString();
                                typ = dr.GetValue(13).ToString();
                                // The layout follows QuestionTextType: four options, free text, or
                                // two options for any other value.
                                if (typ == "choose")
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    // Re-shown because a two-option question on an earlier step
                                    // may have hidden them.
                                    Chk3.IsVisible = Chk4.IsVisible = true;

                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.Text = dr.GetValue(7).ToString();
                                    Chk4.Text = dr.GetValue(8).ToString();

                                }
                                else if (typ == "question")
                                {

                                    // The free-text layout starts with an empty box so no earlier
                                    // answer stays visible.
                                    stkRadio.IsVisible = false;
                                    stkAnswer.IsVisible = true;
                                    TxtAnswer.Text = "";
                                }
                                else
                                {
                                    // The two-option layout hides Chk3 and Chk4, which keep their
                                    // earlier text.
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }

                            }
                            // Closed before cmd2, because the connection can hold only one open
                            // reader.
                            dr.Close();
                            if (check3 == 1)
                            {
                                // Moving forward raises the displayed position. Example: from 1, a
                                // found next question gives 2.
                                count = count + 1;
                                lblCount.Text = count.ToString();



                                // The image is hidden when the column is NULL or empty.
                                if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                                }

                                // The earlier question's red, green and checks are cleared before
                                // the new answer is marked.
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;

                                // Fetches the student's stored video-exam answer for the question
                                // just shown.
                                SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,AnswerRight,ServerVideoExamID From VWServerVideoExamVideo
                                                                where ServerStudentID=@StudentID AND ServerVideoExamID=@LessonID AND ServerVideoExamQuestionID=@QuestionID", com);
                                cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                                cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                                SqlDataReader dr2 = cmd2.ExecuteReader();
                                while (dr2.Read())
                                {
                                    #region StudentAnswer
                                    // The first box whose text equals the stored answer is checked
                                    // in red.
                                    if (typ == "choose")
                                    {
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                        else if (Chk3.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                        }
                                        else if (Chk4.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                        }
                                        else
                                        {
                                            // An answer matching none of the four texts leaves all
                                            // boxes unchecked.
                                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                        }
                                        // The correct option turns green last, so a right choice
                                        // ends green.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                        if (Chk3.Text == RightAnswer)
                                        { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                        if (Chk4.Text == RightAnswer)
                                        { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                    }
                                    else if (typ == "question")
                                    {

                                        TxtAnswer.Text = dr2.GetValue(2).ToString();
                                        TxtAnswer.TextColor = Color.Red;
                                        // The free-text check accepts any of the four option
                                        // texts. A non-match is shown as the answer, " || " and
                                        // Answer1, in red.
                                        if (TxtAnswer.Text == answer1 || TxtAnswer.Text == answer2 || TxtAnswer.Text == answer3 || TxtAnswer.Text == answer4)
                                        {
                                            TxtAnswer.TextColor = Color.Green;
                                        }
                                        else
                                        {
                                            TxtAnswer.Text = dr2.GetValue(2).ToString() + " || " + answer1;
                                        }
                                    }
                                    else
                                    {

                                        // Two-option marking uses only Chk1 and Chk2.
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }

                                        // The correct option of the two turns green after the red
                                        // mark.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    }
                                    #endregion

                                }
                                dr2.Close();
                            }


                            com.Close();
                        }
                        // Returns so the monthly and bank branches are skipped in video-exam mode.
                        return;
                    }
                }
                // The monthly-exam step forward uses the month-exam views and the same column
                // layout.
                if (GlobalLesson == "امتحان شهرى")
                {
                    using (SqlConnection com = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (com.State == System.Data.ConnectionState.Closed)
                        {
                            com.Open();
                            int check3 = 0;
                            // The smallest visible ServerMonthExamQuestionID above the cursor, in
                            // ascending order.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage
                                                          ,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark
                                                          ,ServerMonthExamQuestionVisible,AnswerRight,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion
where ServerMonthExamID=@LessonID AND ServerMonthExamQuestionVisible='yes' AND ServerMonthExamQuestionID>@QuestionID order by ServerMonthExamQuestionID", com);
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // A next monthly question exists; without one the screen and count
                                // stay as they are.
                                check3 = 1;
                                RightAnswer = dr.GetValue(12).ToString();
                                answer1 = dr.GetValue(5).ToString();
                                answer2 = dr.GetValue(6).ToString();
                                answer3 = dr.GetValue(7).ToString();
                                answer4 = dr.GetValue(8).ToString();

                                // The cursor moves forward to this month question ID.
                                QustionID = int.Parse(dr.GetValue(0).ToString());
                                imagenext = dr.GetValue(3).ToString();
                                lblTypQuestion.Text = dr.GetValue(14).ToString();
                                lblQuestion.Text = dr.GetValue(4).ToString();
                                typ = dr.GetValue(13).ToString();
                                // Column 13 chooses the layout, as in every other exam branch.
                                if (typ == "choose")
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk3.IsVisible = Chk4.IsVisible = true;

                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.Text = dr.GetValue(7).ToString();
                                    Chk4.Text = dr.GetValue(8).ToString();

                                }
                                else if (typ == "question")
                                {

                                    stkRadio.IsVisible = false;
                                    stkAnswer.IsVisible = true;
                                    TxtAnswer.Text = "";
                                }
                                else
                                {
                                    stkAnswer.IsVisible = false;
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = dr.GetValue(5).ToString();
                                    Chk2.Text = dr.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }

                            }
                            // The question reader is closed before the answer reader opens.
                            dr.Close();
                            if (check3 == 1)
                            {
                                // Example: from position 3, a found next question gives 4.
                                count = count + 1;
                                lblCount.Text = count.ToString();



                                if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    // The stored path loses its first two characters before being
                                    // joined to DomainString.
                                    QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                                }

                                // Clears the earlier question's colours and checks so only the new
                                // marks show.
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;

                                // Reads the student's stored monthly answer for the current
                                // question.
                                SqlCommand cmd2 = new SqlCommand(@"Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,AnswerRight,ServerMonthExamID From VWServerMonthExamAnswer
                                                                where ServerStudentID=@StudentID AND ServerMonthExamID=@LessonID AND ServerMonthExamQuestionID=@QuestionID", com);
                                cmd2.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                                cmd2.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                                cmd2.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                                SqlDataReader dr2 = cmd2.ExecuteReader();
                                while (dr2.Read())
                                {
                                    #region StudentAnswer
                                    // At most one box is checked in red, the first whose text
                                    // matches.
                                    if (typ == "choose")
                                    {
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }
                                        else if (Chk3.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                        }
                                        else if (Chk4.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                        }
                                        else
                                        {
                                            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                        }
                                        // The correct option turns green after the red pass.
                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                        if (Chk3.Text == RightAnswer)
                                        { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }
                                        if (Chk4.Text == RightAnswer)
                                        { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                                    }
                                    else if (typ == "question")
                                    {

                                        TxtAnswer.Text = dr2.GetValue(2).ToString();
                                        TxtAnswer.TextColor = Color.Red;
                                        // Any of the four option texts counts as a match for a
                                        // free-text answer. Otherwise " || " and Answer1 are
                                        // appended in red.
                                        if (TxtAnswer.Text == answer1 || TxtAnswer.Text == answer2 || TxtAnswer.Text == answer3 || TxtAnswer.Text == answer4)
                                        {
                                            TxtAnswer.TextColor = Color.Green;
                                        }
                                        else
                                        {
                                            TxtAnswer.Text = dr2.GetValue(2).ToString() + " || " + answer1;
                                        }
                                    }
                                    else
                                    {

                                        // Only the first two options are compared for two-option
                                        // questions.
                                        if (Chk1.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                        }
                                        else if (Chk2.Text == dr2.GetValue(2).ToString())
                                        {
                                            Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                        }

                                        if (Chk1.Text == RightAnswer)
                                        { Chk1.TextColor = Color.Green; Chk1.Color = Color.Green; }
                                        if (Chk2.Text == RightAnswer)
                                        { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }
                                    }
                                    #endregion

                                }
                                dr2.Close();
                            }


                            com.Close();
                        }
                        // Ends the monthly branch so the bank section does not run.
                        return;
                    }
                }

                // Bank step forward, over the student's finished bank answers for this lesson.
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                            int check2 = 0;
                            // The smallest ServerAnswerBankID above the cursor for this student
                            // and lesson. Question, student answer and right answer all come from
                            // the one row.
                            SqlCommand cmd = new SqlCommand(@"Select Top 1 ServerQuestionID,ServerLessonID,QuestionType,QuestionText,QuestionImage
                                                         ,Answer1,Answer2,Answer3,Answer4,QuestionVisible,Fenish,StudentAnswer,AnswerRight,ServerStudentID,ServerAnswerBankID
From VWStudentAnswer
where QuestionVisible='yes'
AND Fenish='yes'
AND ServerLessonID=@LessonID
AND QuestionType='bank'
AND ServerAnswerBankID>@QuestionID AND ServerStudentID=@StudentID order by ServerAnswerBankID", con);
                            cmd.Parameters.AddWithValue("@LessonID", GlobalLissonID.ToString());
                            cmd.Parameters.AddWithValue("@QuestionID", QustionID.ToString());
                            // The student filter keeps the bank list to this student's own answer
                            // rows.
                            cmd.Parameters.AddWithValue("@StudentID", GlobalID.ToString());
                            SqlDataReader dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                // The reset sits inside the loop, so the current question stays on
                                // screen when there is no next row.
                                check2 = 1;
                                Chk1.TextColor = Chk2.TextColor = Chk3.TextColor = Chk4.TextColor = Color.Black;
                                Chk1.Color = Chk2.Color = Chk3.Color = Chk4.Color = Color.Black;
                                Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
                                stkAnswer.IsVisible = false;

                                imagenext = dr.GetValue(4).ToString();
                                // ServerAnswerBankID becomes the new cursor, keeping the bank key
                                // consistent with the "<" and ">" comparisons.
                                QustionID = int.Parse(dr.GetValue(14).ToString());
                                lblQuestion.Text = dr.GetValue(3).ToString();
                                Chk1.Text = dr.GetValue(5).ToString();
                                Chk2.Text = dr.GetValue(6).ToString();
                                Chk3.Text = dr.GetValue(7).ToString();
                                Chk4.Text = dr.GetValue(8).ToString();

                                // Independent ifs: every option equal to the student's answer is
                                // checked in red.
                                if (Chk1.Text == dr.GetValue(11).ToString())
                                {
                                    Chk1.IsChecked = true; Chk1.TextColor = Color.Red;
                                }
                                if (Chk2.Text == dr.GetValue(11).ToString())
                                {
                                    Chk2.IsChecked = true; Chk2.TextColor = Color.Red;
                                }
                                if (Chk3.Text == dr.GetValue(11).ToString())
                                {
                                    Chk3.IsChecked = true; Chk3.TextColor = Color.Red;
                                }
                                if (Chk4.Text == dr.GetValue(11).ToString())
                                {
                                    Chk4.IsChecked = true; Chk4.TextColor = Color.Red;
                                }
                                // Every option equal to the right answer turns green, after the
                                // red marks.
                                if (Chk1.Text == dr.GetValue(12).ToString())
                                { Chk1.TextColor = Color.Green;Chk1.Color = Color.Green; }

                                if (Chk2.Text == dr.GetValue(12).ToString())
                                { Chk2.TextColor = Color.Green; Chk2.Color = Color.Green; }

                                if (Chk3.Text == dr.GetValue(12).ToString())
                                { Chk3.TextColor = Color.Green; Chk3.Color = Color.Green; }

                                if (Chk4.Text == dr.GetValue(12).ToString())
                                { Chk4.TextColor = Color.Green; Chk4.Color = Color.Green; }
                            }
                            // The count and image update only when a next bank row was found.
                            if (check2 == 1)
                            {
                                // Example: from position 1, a found next bank row gives 2. At the
                                // last row, count stays where it is.
                                count = count + 1;
                                lblCount.Text = count.ToString();
                                if (imagenext == "" || imagenext == null || imagenext == string.Empty)
                                {
                                    QuestioImage.IsVisible = false;
                                }
                                else
                                {
                                    QuestioImage.IsVisible = true;
                                    // The image source is DomainString plus the stored path
                                    // without its first two characters.
                                    QuestioImage.Source = DBConnection.DomainString + imagenext.Substring(2);
                                }
                            }
                            dr.Close();
                            con.Close();
                        }
                    
                }
            }
            catch (Exception ex)
            {
                // The alert text is the fixed message followed by the exception's ToString output,
                // so the type, message and stack trace appear in the dialog.
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات"+ex, "ok");
            }
        }
    }
}
