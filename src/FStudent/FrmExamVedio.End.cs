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

        private async void DisplayAlertAsync()
        {
            try
            {
                if (await DisplayAlert("سؤال", "هل تريد انهاء هذا الامتحان ", "نعم", "لا"))
                {
                   

                    isTimerCancel = 1;
                    int CountQuestion = 0, RightQus = 0, WronQus = 0, QusANoAu = 0, QusANoCA = 0, QusCorrect = 0;
                    string name = "codeprint";

                    if (Chk1.IsChecked == true)
                    {
                        name = Chk1.Text;
                    }
                    else if (Chk2.IsChecked == true)
                    {
                        name = Chk2.Text;
                    }
                    else if (Chk3.IsChecked == true)
                    {
                        name = Chk3.Text;
                    }
                    else if (Chk4.IsChecked == true)
                    {
                        name = Chk4.Text;
                    }

                    if (TxtAnswer.Text != "" & TxtAnswer.Text != string.Empty & TxtAnswer.Text != null)
                    {
                        name = TxtAnswer.Text;
                    }
                    BtnEnd.IsEnabled = false;

                    var lodingpage = DependencyService.Get<ILodingPageService>();
                    lodingpage.InitLoadingPage(new LoadingIndicatorPage1());
                    lodingpage.ShowLoadingPage();
                    await Task.Delay(100);

                    lodingpage.HideLoadingPage();
                    BtnEnd.IsEnabled = true;

                    if (GlobalVedioLink == "امتحان شهرى")
                    {

                        using (SqlConnection ConnectionOpen8 = new SqlConnection(DBConnection.ConnectionString))
                        {
                            if ((ConnectionOpen8.State == ConnectionState.Closed))
                            {
                                ConnectionOpen8.Open();
                                string cyy;
                                cyy = "new";
                                SqlDataReader rdd9 = CreateExamCommand("Select  ServerStudentID,ServerMonthExamQuestionID,StudentAnswer,ServerMonthExamID From TblServerMonthExamAnswer" + " where ServerStudentID=@StudentID" + " AND ServerMonthExamQuestionID=@QuestionID" + " AND ServerMonthExamID=@ExamID", ConnectionOpen8).ExecuteReader();
                                while ((rdd9.Read()))
                                {
                                    cyy = "update";
                                }
                                rdd9.Close();
                                if ((cyy == "update"))
                                {
                                    var cmdUpdate9 = CreateExamCommand("UPDATE TblServerMonthExamAnswer SET StudentAnswer = @StudentAnswer " + "WHERE ServerStudentID=@StudentID" + " AND ServerMonthExamQuestionID=@QuestionID" + " AND ServerMonthExamID=@ExamID", ConnectionOpen8);
                                    cmdUpdate9.Parameters.AddWithValue("@StudentAnswer", name ?? string.Empty);
                                    cmdUpdate9.ExecuteNonQuery();
                                }
                                else if ((cyy == "new"))
                                {
                                    var cmd10 = CreateExamCommand("insert Into TblServerMonthExamAnswer" + "(ServerStudentID,ServerMonthExamQuestionID,ServerMonthExamID,StudentAnswer,MonthExamFinish,MonthExamDate)" + "values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", ConnectionOpen8);
                                    cmd10.Parameters.AddWithValue("@StudentAnswer", name ?? string.Empty);
                                    cmd10.Parameters.Add("@VideoExamDate", SqlDbType.DateTime);
                                    cmd10.Parameters["@VideoExamDate"].Value = (DateTime.Now);
                                    cmd10.ExecuteNonQuery();
                                }
                                SqlDataReader rdd11 = CreateExamCommand("Select Count(ServerMonthExamQuestionID) From VWServerMonthExamQuestion where ServerMonthExamQuestionVisible='yes' AND ServerMonthExamID=@ExamID", ConnectionOpen8).ExecuteReader();
                                while ((rdd11.Read()))
                                {
                                    CountQuestion = (int.Parse((rdd11.GetValue(0).ToString())));
                                }
                                rdd11.Close();
                                SqlDataReader rdd12 = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight=StudentAnswer" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", ConnectionOpen8).ExecuteReader();
                                while ((rdd12.Read()))
                                {
                                    RightQus = (int.Parse((rdd12.GetValue(0).ToString())));
                                }
                                rdd12.Close();
                                SqlDataReader rdd13 = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer)" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND QuestionTextType='question'", ConnectionOpen8).ExecuteReader();
                                while ((rdd13.Read()))
                                {
                                    QusANoAu = (int.Parse((rdd13.GetValue(0).ToString())));
                                }
                                rdd13.Close();
                                SqlDataReader rdd14 = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where AnswerRight!=StudentAnswer" + " AND StudentAnswer!='codeprint'" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", ConnectionOpen8).ExecuteReader();
                                while ((rdd14.Read()))
                                {
                                    WronQus = (int.Parse((rdd14.GetValue(0).ToString())));
                                }
                                rdd14.Close();
                                SqlDataReader rdd15 = CreateExamCommand("Select Count(ServerMonthExamAnswerID) From VWServerMonthExamAnswer where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)" + "AND StudentAnswer!='codeprint'" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerMonthExamID=@ExamID" + " AND QuestionTextType='question'", ConnectionOpen8).ExecuteReader();
                                while ((rdd15.Read()))
                                {
                                    QusCorrect = (int.Parse((rdd15.GetValue(0).ToString())));
                                }
                                rdd15.Close();
                                QusANoCA = (CountQuestion - (RightQus + QusANoAu + WronQus + QusCorrect));
                                var cmdFinish8 = CreateExamCommand("UPDATE VWServerMonthExamAnswer" + " SET MonthExamFinish='yes',MonthExamTimer=@ExamTimer,MonthExamNote=N'تم انهاء الامتحان من قبل الطالب'" + " WHERE ServerStudentID=@StudentID" + " AND ServerMonthExamID=@ExamID", ConnectionOpen8);
                                cmdFinish8.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                                cmdFinish8.ExecuteNonQuery();
                                ConnectionOpen8.Close();
                                StkLay.IsEnabled = false;
                                await Application.Current.MainPage.Navigation.PopAsync();
                                await Application.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, RightQus + QusANoAu, WronQus + QusCorrect, QusANoCA, FirstQuestion, GlobalID, GlobalVedioID, "امتحان شهرى", VediwoID, Globalvedionam, GlobalVedioLink));
                            }
                        }

                    }

                    else
                    {
                        using (SqlConnection ConnectionOpen16 = new SqlConnection(DBConnection.ConnectionString))
                        {
                            if ((ConnectionOpen16.State == ConnectionState.Closed))
                            {
                                ConnectionOpen16.Open();
                                string cyy17;
                                cyy17 = "new";
                                SqlDataReader rdd18 = CreateExamCommand("Select  ServerStudentID,ServerVideoExamQuestionID,StudentAnswer,ServerVideoExamID From TblServerVideoExamAnswer" + " where ServerStudentID=@StudentID" + " AND ServerVideoExamQuestionID=@QuestionID" + " AND ServerVideoExamID=@ExamID", ConnectionOpen16).ExecuteReader();
                                while ((rdd18.Read()))
                                {
                                    cyy17 = "update";
                                }
                                rdd18.Close();
                                if ((cyy17 == "update"))
                                {
                                    var cmdUpdate18 = CreateExamCommand("UPDATE TblServerVideoExamAnswer SET StudentAnswer = @StudentAnswer " + "WHERE ServerStudentID=@StudentID" + " AND ServerVideoExamQuestionID=@QuestionID" + " AND ServerVideoExamID=@ExamID", ConnectionOpen16);
                                    cmdUpdate18.Parameters.AddWithValue("@StudentAnswer", name ?? string.Empty);
                                    cmdUpdate18.ExecuteNonQuery();
                                }
                                else if ((cyy17 == "new"))
                                {
                                    var cmd19 = CreateExamCommand("insert Into TblServerVideoExamAnswer" + "(ServerStudentID,ServerVideoExamQuestionID,ServerVideoExamID,StudentAnswer,VideoExamFinish,VideoExamDate)" + "values(@StudentID,@QuestionID,@ExamID,@StudentAnswer,'no',@VideoExamDate)", ConnectionOpen16);
                                    cmd19.Parameters.AddWithValue("@StudentAnswer", name ?? string.Empty);
                                    cmd19.Parameters.Add("@VideoExamDate", SqlDbType.DateTime);
                                    cmd19.Parameters["@VideoExamDate"].Value = (DateTime.Now);
                                    cmd19.ExecuteNonQuery();
                                }
                                SqlDataReader rdd20 = CreateExamCommand("Select Count(ServerVideoExamQuestionID) From TblServerVideoExamQuestion where VideoExamQuestionVisible='yes'" + " AND ServerVideoExamID=@ExamID", ConnectionOpen16).ExecuteReader();
                                while ((rdd20.Read()))
                                {
                                    CountQuestion = (int.Parse((rdd20.GetValue(0).ToString())));
                                }
                                rdd20.Close();
                                SqlDataReader rdd21 = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight=StudentAnswer " + "AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", ConnectionOpen16).ExecuteReader();
                                while ((rdd21.Read()))
                                {
                                    RightQus = (int.Parse((rdd21.GetValue(0).ToString())));
                                }
                                rdd21.Close();
                                SqlDataReader rdd22 = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (Answer1=StudentAnswer or Answer2=StudentAnswer or Answer3=StudentAnswer or Answer4=StudentAnswer)" + " AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND QuestionTextType='question'", ConnectionOpen16).ExecuteReader();
                                while ((rdd22.Read()))
                                {
                                    QusANoAu = (int.Parse((rdd22.GetValue(0).ToString())));
                                }
                                rdd22.Close();
                                SqlDataReader rdd23 = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where AnswerRight!=StudentAnswer " + "AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND (QuestionTextType='choose' or QuestionTextType='trueorfalse')", ConnectionOpen16).ExecuteReader();
                                while ((rdd23.Read()))
                                {
                                    WronQus = (int.Parse((rdd23.GetValue(0).ToString())));

                                }
                                rdd23.Close();
                                SqlDataReader rdd24 = CreateExamCommand("Select Count(ServerAnswerVideoExamID) From VWServerVideoExamVideo where (COALESCE(Answer1,'')!=StudentAnswer and COALESCE(Answer2,'')!=StudentAnswer and COALESCE(Answer3,'')!=StudentAnswer and COALESCE(Answer4,'')!=StudentAnswer)" + "AND StudentAnswer!='codeprint' AND ServerStudentID=@StudentID" + " AND QuestionVisible='yes' AND ServerVideoExamID=@ExamID" + " AND QuestionTextType='question'", ConnectionOpen16).ExecuteReader();
                                while ((rdd24.Read()))
                                {
                                    QusCorrect = (int.Parse((rdd24.GetValue(0).ToString())));
                                }
                                rdd24.Close();
                                QusANoCA = (CountQuestion - (RightQus + QusANoAu + WronQus + QusCorrect));
                                var cmdFinish16 = CreateExamCommand("UPDATE VWServerVideoExamVideo" + " SET VideoExamFinish='yes',VideoExamTimer=@ExamTimer,VideoExamNote=N'تم انهاء الامتحان من قبل الطالب'" + " WHERE ServerStudentID=@StudentID" + " AND ServerVideoExamID=@ExamID AND VideoExamFinish='no'", ConnectionOpen16);
                                cmdFinish16.Parameters.AddWithValue("@ExamTimer", lblStopwatch.Text ?? string.Empty);
                                cmdFinish16.ExecuteNonQuery();
                                ConnectionOpen16.Close();
                                StkLay.IsEnabled = false;
                                await Application.Current.MainPage.Navigation.PopAsync();
                                await Application.Current.MainPage.Navigation.PushAsync(new FrmStudentResult(CountQuestion, RightQus + QusANoAu, WronQus + QusCorrect, QusANoCA, FirstQuestion, GlobalID, GlobalVedioID, "امتحان الحصة", VediwoID, Globalvedionam, GlobalVedioLink));
                            }
                        }

                    }
                    name = null;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات" + (error), "ok");
            }

        }
    }
}
