/*
 * Backs the page shown after a lesson video. It keeps the student id, video name, video id and
 * link it was given, then asks SQL Server whether the video has a visible exam and whether this
 * student has already answered it. Load stores the results in GlobalVedioExamID, ChekExam and
 * ChekStudentExam, and the exam and video handlers call Load again before reading them. The exam
 * button either opens the exam start page or, once answers exist, counts right, wrong and
 * unanswered questions and opens the result page. A third button opens the video's document page,
 * and any failed query ends in a connection-error alert.
 */
using System;
using System.Threading.Tasks;
using System.Data.SqlClient;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;
using Plugin.Connectivity;

using MagicGradients;
using System.Drawing;
using Rectangle = Xamarin.Forms.Rectangle;
using Color = Xamarin.Forms.Color;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmAfterUnit : ContentPage
    {
        /// <summary>
        /// Values from the constructor, passed unchanged to every page this one opens.
        /// </summary>
        private string Globalvedionam;
        private int GlobalVedioID, GlobalID;
        private string GlobalLink;
        /// <summary>
        /// Exam id of the video; it stays 0 until Load finds a visible exam row, and with several
        /// rows the last one read wins.
        /// </summary>
        private int GlobalVedioExamID;
        private int qustionid;
        /// <summary>
        /// Flags are the strings "yes" and "no"; Load only ever sets them to "yes", and nothing
        /// here sets them back to "no".
        /// </summary>
        private string ChekExam = "no";
        private string ChekStudentExam = "no";

       
        /// <summary>
        /// The arguments are stored before Load is called because Load reads GlobalVedioID and
        /// GlobalID.
        /// </summary>
        public FrmAfterUnit(int ID,string vedionam, int VedioID , string Link)
        {
            InitializeComponent();

           
            Globalvedionam = vedionam;
            GlobalVedioID = VedioID;
            GlobalID = ID;
            GlobalLink = Link;

            // Load has no await on its success path, so its queries finish synchronously, on the
            // calling thread, before the constructor returns.
            Load();

        }

        /// <summary>
        /// Runs up to two queries on one connection: the first finds the visible exam for the
        /// video, and the second, run only when an exam id was found, looks for any answer row by
        /// this student for that exam. Callers read the flags right after calling Load; this works
        /// because the queries complete before Load's first await.
        /// </summary>
        private async void Load()
        {
           

            try
            {
                using (SqlConnection McCon = new SqlConnection(DBConnection.ConnectionString))
                {
                    // A newly created connection is always Closed, so this block always runs.
                    if (McCon.State == System.Data.ConnectionState.Closed)
                    {
                        McCon.Open();

                        SqlCommand cmd = new SqlCommand(@"Select  ServerVideoID,ServerVideoExamID,ExamVisible From TblServerVideoExam where ExamVisible='yes' AND ServerVideoID=@ServerVideoID", McCon);
                        cmd.Parameters.AddWithValue("@ServerVideoID", GlobalVedioID.ToString());
                        SqlDataReader sqldr = cmd.ExecuteReader();
                        while (sqldr.Read())
                        {
                            GlobalVedioExamID = int.Parse(sqldr.GetValue(1).ToString());
                            ChekExam = "yes";
                        }
                        // The reader has to be closed before cmd2 runs on the same connection,
                        // which by default allows only one open reader at a time.
                        sqldr.Close();

                        // With no visible exam, the answer lookup is skipped and ChekStudentExam
                        // keeps its current value.
                        if (GlobalVedioExamID > 0)
                        {
                            SqlCommand cmd2 = new SqlCommand(@"Select  ServerVideoExamID,ServerStudentID From TblServerVideoExamAnswer where ServerStudentID=@ServerStudentID AND ServerVideoExamID=@ServerVideoExamID", McCon);
                            cmd2.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            cmd2.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr2 = cmd2.ExecuteReader();
                            while (sqldr2.Read())
                            {
                                ChekStudentExam = "yes";

                            }
                            sqldr2.Close();
                        }

                      
                        McCon.Close();
                    }


                }
            }
            catch (Exception)
            {
                // Any failure, including a non-numeric exam id reaching int.Parse, lands here; the
                // flags keep whatever values they already had.
                await DisplayAlert("خطأ", "خطأ فى الاتصال", "ok");
            }

        }
        private async void BtnExam_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled for the whole handler so that repeated taps cannot
                // push several pages; both the normal end and the catch enable it again.
                BtnExam.IsEnabled = false;
                // The loading indicator shows for about 100 ms and is hidden again before Load
                // runs.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // Refreshes the flags, so a student who has just finished the exam is sent to the
                // results instead.
                Load();
                // With no answers yet, the exam start page opens; this is also the path when no
                // visible exam exists, because ChekStudentExam then stays "no".
                if (ChekStudentExam == "no")
                {
                   
                     await Navigation.PushAsync(new FrmStartExamVedio(GlobalID, Globalvedionam, GlobalVedioID,GlobalLink));
                }
                else
                {
                   
                    using (SqlConnection McCon = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (McCon.State == System.Data.ConnectionState.Closed)
                        {
                            McCon.Open();

                            int Total = 0, Right = 0, Finish = 0, notfound = 0, Wrong = 0, NotAnswered = 0;

                            // Total is the number of visible questions in the exam.
                            SqlCommand cmd = new SqlCommand(@"Select Count(ServerVideoExamQuestionID) From TblServerVideoExamQuestion where VideoExamQuestionVisible='yes' AND ServerVideoExamID=@ServerVideoExamID", McCon);
                            cmd.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr = cmd.ExecuteReader();
                            while (sqldr.Read())
                            {
                                Total = int.Parse(sqldr.GetValue(0).ToString());
                            }
                            sqldr.Close();
                            // Right counts choose and true/false answers that equal AnswerRight.
                            SqlCommand cmd2 = new SqlCommand(@"Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight=StudentAnswer AND ServerStudentID=@ServerStudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ServerVideoExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", McCon);
                            cmd2.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            cmd2.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr2 = cmd2.ExecuteReader();
                            while (sqldr2.Read())
                            {
                                Right = int.Parse(sqldr2.GetValue(0).ToString());
                            }
                            sqldr2.Close();

                            // Finish counts written 'question' answers that match any of Answer1
                            // to Answer4.
                            SqlCommand cmd3 = new SqlCommand(@"Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer) AND ServerStudentID=@ServerStudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ServerVideoExamID AND QuestionTextType='question'", McCon);
                            cmd3.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            cmd3.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr3 = cmd3.ExecuteReader();
                            while (sqldr3.Read())
                            {
                                Finish = int.Parse(sqldr3.GetValue(0).ToString());

                            }
                            sqldr3.Close();
                            // Wrong counts choose and true/false answers that differ from
                            // AnswerRight, leaving out answers equal to 'codeprint'.
                            SqlCommand cmd4 = new SqlCommand(@"Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight!=StudentAnswer AND StudentAnswer!='codeprint' AND ServerStudentID=@ServerStudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ServerVideoExamID AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", McCon);
                            cmd4.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            cmd4.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr4 = cmd4.ExecuteReader();
                            while (sqldr4.Read())
                            {
                                Wrong = int.Parse(sqldr4.GetValue(0).ToString());
                            }
                            sqldr4.Close();

                            // notfound counts 'question' answers that match none of the four
                            // options. COALESCE turns a null option into an empty string, so a
                            // missing option does not make the whole condition unknown and drop
                            // the row.
                            SqlCommand cmd5 = new SqlCommand(@"Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)AND StudentAnswer!='codeprint' AND ServerStudentID=@ServerStudentID AND QuestionVisible='yes' AND ServerVideoExamID=@ServerVideoExamID " + "AND QuestionTextType='question'", McCon);
                            cmd5.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                            cmd5.Parameters.AddWithValue("@ServerVideoExamID", GlobalVedioExamID.ToString());
                            SqlDataReader sqldr5 = cmd5.ExecuteReader();
                            while (sqldr5.Read())
                            {
                                notfound = int.Parse(sqldr5.GetValue(0).ToString());
                            }
                            sqldr5.Close();

                            // Questions with no counted answer make up the remainder: for example,
                            // Total 10, Right 4, Finish 2, Wrong 1 and notfound 1 give NotAnswered
                            // 2.
                            NotAnswered = Total - (Right + Finish + Wrong + notfound);
                                  
                            McCon.Close();
                           
                            // In that example the result page receives 6 correct (Right + Finish)
                            // and 2 wrong (Wrong + notfound), along with a fixed 0 and the ids and
                            // link used to come back.
                            await Navigation.PushAsync(new FrmStudentResult(Total, Right + Finish, Wrong + notfound, NotAnswered, 0, GlobalID, GlobalVedioExamID, "امتحان الحصة", GlobalVedioID, Globalvedionam, GlobalLink));

                        }


                    }
                }
                  
                
                BtnExam.IsEnabled = true;
            }
            catch (Exception)
            {
                BtnExam.IsEnabled = true;
                await DisplayAlert("خطأ", "خطأ فى الاتصال", "ok");
            }
        }
        
        /// <summary>
        /// Blocks the video until the exam is taken: when a visible exam exists and the student has
        /// not answered it, an alert is shown and the exam start page opens instead; otherwise the
        /// video player opens.
        /// </summary>
        private async  void BtnViewVedio_Clicked(object sender, EventArgs e)
        {
            try
            {
                BtnViewVedio.IsEnabled = false;
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await Task.Delay(100);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                Load();
                // While the flags hold only "yes" or "no", the two conditions are complements, so
                // exactly one branch always runs.
                if (ChekExam=="yes" && ChekStudentExam=="no")
                {
                   
                    await DisplayAlert("خطأ","عفوا لا يمكن مشاهدة الفديو قبل تسجيل امتحان الحصة","ok");
                   
                    await Navigation.PushAsync(new FrmStartExamVedio(GlobalID, Globalvedionam, GlobalVedioID, GlobalLink));
                }
                else if (ChekExam == "no" || ChekStudentExam == "yes")
                {
                    await Navigation.PushAsync(new FrmVedioView(GlobalID, Globalvedionam, GlobalVedioID , GlobalLink));
                }
                BtnViewVedio.IsEnabled = true;
            }
            catch (Exception)
            {
                BtnViewVedio.IsEnabled = true;
                await DisplayAlert("خطأ", "خطأ فى الاتصال", "ok");
            }
        }

        /// <summary>
        /// Opens the video's document page; unlike the other handlers it does not call Load and
        /// does not pass the link.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
            BtnVedioFile.IsEnabled = false;
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            await Task.Delay(100);
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            await Navigation.PushAsync(new FrmDocumentVedio(GlobalID,Globalvedionam,GlobalVedioID));
            BtnVedioFile.IsEnabled = true;
            }
            catch (Exception)
            {
                BtnVedioFile.IsEnabled = true;
                await DisplayAlert("خطأ", "خطأ فى الاتصال", "ok");
            }
        }
    }
}
