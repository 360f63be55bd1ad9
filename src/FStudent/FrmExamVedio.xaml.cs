/*
 * Runs a timed exam page that shows one question at a time from either the monthly-exam views or
 * the video-exam views, depending on the marker passed in as the link. The constructor stores the
 * identifiers, loads the first visible question through LoadStudentExam, then reads the exam
 * duration in minutes and splits it into the hour, mins and counter fields. A one-second device
 * timer then counts these down. StartTimer can restart the countdown from any values, and it calls
 * BtnEnd_Clicked when all three fields reach zero. Every database read opens its own connection
 * and builds the query by joining GlobalVedioID into the SQL text.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmExamVedio : ContentPage
    {

        string Globalvedionam;
        /// <summary>
        /// GlobalVedioID is the exam row key used by every query on this page. It is matched
        /// against ServerMonthExamID or ServerVideoExamID, depending on the link marker.
        /// </summary>
        int GlobalVedioID, GlobalID;
        /// <summary>
        /// Besides holding the link, this value picks the data source. When it equals the fixed
        /// marker string, the page reads the month-exam tables and views; any other value reads the
        /// video-exam ones.
        /// </summary>
        string GlobalVedioLink;
        /// <summary>
        /// Counts how many times LoadStudentExam has run on this page. It is shown in lblCount as
        /// the question number.
        /// </summary>
        int count;
        /// <summary>
        /// QustionID holds the key of the question on screen. FirstQuestion is copied from it after
        /// each load. VediwoID is filled from the video-exam row and is never set on the month-exam
        /// path.
        /// </summary>
        int FirstQuestion, QustionID , VediwoID;
        int hour;
        int counter;
        int mins;
        /// <summary>
        /// The countdown callback in StartTimer stops on its next tick once this field equals 1.
        /// </summary>
        int isTimerCancel;

        public FrmExamVedio(int ID, string vedionam, int VedioID , int QuestionID, string link)
        {
            InitializeComponent();
            Globalvedionam = vedionam;
            GlobalVedioID = VedioID;
            GlobalID = ID;
            GlobalVedioLink = link;
            Title = "امتحان حصة";
            // The first question is loaded before the duration query, so the question is on screen
            // even if reading the time fails later.
            LoadStudentExam();
            // If the duration query returns no row, this stays 0. Time then becomes -1, and hour,
            // mins and counter become 0, -1 and -1.
            int SecondTime = 0;
            if (GlobalVedioLink == "امتحان شهرى")
            {
                using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        SqlDataReader reader = new SqlCommand("Select ServerExamTime From TblServerMonthExam where ServerMonthExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            // The value is parsed with int.Parse, so a non-numeric or null column
                            // throws here. That exception is not caught inside the constructor. If
                            // several rows match, the last one read wins.
                            SecondTime = int.Parse(reader.GetValue(0).ToString());
                        }
                        reader.Close();
                        conn.Close();
                    }
                }
            }
            else
            {
                using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        // The third column repeats ServerVideoID. Only that copy is read into
                        // VediwoID, and ExamTime goes into SecondTime.
                        SqlDataReader reader = new SqlCommand("Select ServerVideoID,ExamTime,ServerVideoID From TblServerVideoExam where ServerVideoExamID='" + GlobalVedioID.ToString() + "'", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            VediwoID = int.Parse(reader.GetValue(2).ToString());
                            SecondTime = int.Parse(reader.GetValue(1).ToString());
                        }
                        reader.Close();
                        conn.Close();
                    }
                }
            }
            // SecondTime is a number of minutes. The one second taken off makes the display start
            // just below the full time. For example, 90 minutes gives 5399 seconds, so hour is 1,
            // mins is 90-60-1=29 and counter is 59, shown as 1:29:59.
            int Time = (SecondTime * 60) - 1;
            hour = Time / 3600;
            if (SecondTime > 60)
            {
                // Taking off hour*60 leaves the minutes past the whole hours. For example, 120
                // minutes gives hour 1 and mins 120-60-1=59.
                mins = SecondTime - (hour * 60) - 1;
            }
            else
            {
                // For 60 minutes or less, hour is 0. For example, 30 minutes gives Time 1799, mins
                // 29 and counter 59.
                mins = SecondTime - 1;
            }
            counter = Time % 60;
            // The constructor's timer uses the CountDown callback, not the lambda in StartTimer.
            Device.StartTimer(new TimeSpan(0, 0, 1), CountDown);
        }
        /// <summary>
        /// This resets the three countdown fields and starts a separate one-second timer. The
        /// try/catch only covers scheduling the timer; exceptions thrown later inside the tick are
        /// not caught by it.
        /// </summary>
        public void StartTimer(int h,int m,int sec)
        {
            try
            {
                hour = h;
                mins = m;
                counter = sec;
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    // Returning false removes the timer from the device loop, so setting
                    // isTimerCancel to 1 ends this countdown within one second.
                    if (isTimerCancel == 1) { return false; }
                    {
                        counter--;
                        // Minutes and hours are only borrowed when the seconds reach 0, not when
                        // they pass below it. So the display goes from n:m:1 straight to a refill
                        // of 59 seconds.
                        if (counter == 0)
                        {
                            mins--;
                            if (mins == 0)
                            {
                                if (hour == 0)
                                {
                                    // At 0 hours the alert fires, and mins is left at 0. The check
                                    // below then sees all three fields at zero.
                                    DisplayAlert("Over", "انتهت المحاولة", "ok");
                                }
                                else
                                {
                                    hour--;
                                    mins = 59;
                                    counter = 59;
                                        lblStopwatch.Text = hour + ":" + mins + ":" + counter;
                                }
                            }
                            else
                            {
                                counter = 59;
                                lblStopwatch.Text = hour + ":" + mins + ":" + counter;
                            }

                        }
                        else
                        {
                            lblStopwatch.Text = hour + ":" + mins + ":" + counter;
                        }

                        // When everything reaches zero, the exam is ended through the same handler
                        // as the End button. The timer then stops.
                        if (hour == 0 && mins == 0 && counter == 0)
                        {
                            BtnEnd_Clicked(null, null);
                            return false;
                        }
                    }
                    
                    return true; // runs again, or false to stop
                });
            }
            catch (Exception ex)
            {
                DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }
        /// <summary>
        /// Reads the first visible question of the current exam, ordered by its question ID, and
        /// shows it. The layout depends on the question type. Any exception, whether from the
        /// connection or from parsing, is caught and shown as a connection alert instead of being
        /// thrown.
        /// </summary>
        private void LoadStudentExam()
        {
            try
            {
                var image = "";
                count++;
                lblCount.Text = count.ToString();
                var QuestionType = "";
                // All answer areas are reset first. Otherwise a layout left over from the previous
                // question would stay visible when the new one uses the other area.
                stkRadio.IsVisible = stkAnswer.IsVisible = false;
                Chk3.IsVisible = Chk4.IsVisible = true;
                if (GlobalVedioLink == "امتحان شهرى")
                {
                    using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            // Top 1 with ORDER BY returns at most one row. If no visible question
                            // is left, the loop body never runs, and QustionID keeps its previous
                            // value.
                            SqlDataReader reader = new SqlCommand("Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID='" + GlobalVedioID.ToString() + "' AND ServerMonthExamQuestionVisible='yes' order by ServerMonthExamQuestionID", conn).ExecuteReader();
                            while (reader.Read())
                            {
                                QustionID = int.Parse(reader.GetValue(0).ToString());
                                image = reader.GetValue(3).ToString();
                                lblTypQuestion.Text= reader.GetValue(13).ToString();
                                lblQuestion.Text = reader.GetValue(4).ToString();
                                // The layout is chosen by column 12, QuestionTextType, not by
                                // column 9, QuestionType.
                                QuestionType = reader.GetValue(12).ToString();
                                if (QuestionType == "choose")
                                {
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = reader.GetValue(5).ToString();
                                    Chk2.Text = reader.GetValue(6).ToString();
                                    Chk3.Text = reader.GetValue(7).ToString();
                                    Chk4.Text = reader.GetValue(8).ToString();
                                }
                                else if (QuestionType == "question")
                                {
                                    stkAnswer.IsVisible = true;
                                }
                                else
                                {
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = reader.GetValue(5).ToString();
                                    Chk2.Text = reader.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }
                            }
                            // When the question has no image, the image view is hidden. A null
                            // column value reaches this check as an empty string, because ToString
                            // is called on the value first.
                            if (image == "" || image == null || image == string.Empty)
                            {
                                QuestioImage.IsVisible = false;
                            }
                            else
                            {
                                QuestioImage.IsVisible = true;
                                // The first two characters of the stored path are dropped before
                                // it is appended to DomainString. A non-empty path shorter than
                                // two characters throws here and ends up in the catch.
                                QuestioImage.Source = DBConnection.DomainString + image.Substring(2);
                            }
                            FirstQuestion = QustionID;
                            reader.Close();
                            conn.Close();
                        }
                    }
                }
                else
                {
                    using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            // This mirrors the month-exam branch against the video-exam view. The
                            // column order is the same, so the same reader indexes apply.
                            SqlDataReader reader = new SqlCommand("Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion where ServerVideoExamID='" + GlobalVedioID.ToString() + "' AND VideoExamQuestionVisible='yes' order by ServerVideoExamQuestionID", conn).ExecuteReader();
                            while (reader.Read())
                            {
                                QustionID = int.Parse(reader.GetValue(0).ToString());
                                image = reader.GetValue(3).ToString();
                                lblTypQuestion.Text = reader.GetValue(13).ToString();
                                lblQuestion.Text = reader.GetValue(4).ToString();
                                QuestionType = reader.GetValue(12).ToString();
                                if (QuestionType == "choose")
                                {
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = reader.GetValue(5).ToString();
                                    Chk2.Text = reader.GetValue(6).ToString();
                                    Chk3.Text = reader.GetValue(7).ToString();
                                    Chk4.Text = reader.GetValue(8).ToString();
                                }
                                else if (QuestionType == "question")
                                {
                                    stkAnswer.IsVisible = true;
                                }
                                else
                                {
                                    stkRadio.IsVisible = true;
                                    Chk1.Text = reader.GetValue(5).ToString();
                                    Chk2.Text = reader.GetValue(6).ToString();
                                    Chk3.IsVisible = Chk4.IsVisible = false;
                                }
                            }
                            if (image == "" || image == null || image == string.Empty)
                            {
                                QuestioImage.IsVisible = false;
                            }
                            else
                            {
                                QuestioImage.IsVisible = true;
                                QuestioImage.Source = DBConnection.DomainString + image.Substring(2);
                            }
                            FirstQuestion = QustionID;
                            reader.Close();
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }
        /// <summary>
        /// Used both by the End button and by the countdown when time runs out. It starts
        /// DisplayAlertAsync without awaiting it, so this handler returns straight away.
        /// </summary>
        private void BtnEnd_Clicked(object sender, EventArgs e)
        {
            DisplayAlertAsync();
        }
        /// <summary>
        /// Set by BtnSkip_Clicked just before it hands off to BtnNext_Clicked.
        /// </summary>
        bool skip;
        private void BtnSkip_Clicked(object sender, EventArgs e)
        {
            // The flag is set before the call, so it is already true while the next-question
            // handler runs. The same sender and event arguments are passed through.
            skip = true;
            BtnNext_Clicked(sender, e);
        }
    }
}
