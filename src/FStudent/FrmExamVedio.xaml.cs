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
        int GlobalVedioID, GlobalID;
        string GlobalVedioLink;
        int count;
        int FirstQuestion, QustionID , VediwoID;
        int hour;
        int counter;
        int mins;
        int isTimerCancel;

        public FrmExamVedio(int ID, string vedionam, int VedioID , int QuestionID, string link)
        {
            InitializeComponent();
            Globalvedionam = vedionam;
            GlobalVedioID = VedioID;
            GlobalID = ID;
            GlobalVedioLink = link;
            Title = "امتحان حصة";
            LoadStudentExam();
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
            int Time = (SecondTime * 60) - 1;
            hour = Time / 3600;
            if (SecondTime > 60)
            {
                mins = SecondTime - (hour * 60) - 1;
            }
            else
            {
                mins = SecondTime - 1;
            }
            counter = Time % 60;
            StartTimer(hour, mins, counter);
        }
        public void StartTimer(int h,int m,int sec)
        {
            try
            {
                hour = h;
                mins = m;
                counter = sec;
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    {
                        counter--;
                        if (counter == 0)
                        {
                            mins--;
                            if (mins == 0)
                            {
                                hour--;
                                if (hour == 0)
                                {
                                    DisplayAlert("Over", "انتهت المحاولة", "ok");
                                }
                                else
                                {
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
        private void LoadStudentExam()
        {
            try
            {
                var image = "";
                count++;
                lblCount.Text = count.ToString();
                var QuestionType = "";
                stkRadio.IsVisible = stkAnswer.IsVisible = false;
                Chk3.IsVisible = Chk4.IsVisible = true;
                if (GlobalVedioLink == "امتحان شهرى")
                {
                    using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            SqlDataReader reader = new SqlCommand("Select Top 1 ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID='" + GlobalVedioID.ToString() + "' AND ServerMonthExamQuestionVisible='yes'", conn).ExecuteReader();
                            while (reader.Read())
                            {
                                QustionID = int.Parse(reader.GetValue(0).ToString());
                                image = reader.GetValue(3).ToString();
                                lblTypQuestion.Text= reader.GetValue(13).ToString();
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
                else
                {
                    using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            SqlDataReader reader = new SqlCommand("Select Top 1 ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerVideoExamQuestion where ServerVideoExamID='" + GlobalVedioID.ToString() + "' AND VideoExamQuestionVisible='yes'", conn).ExecuteReader();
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
        private async void BtnEnd_Clicked(object sender, EventArgs e)
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(DBConnection.ConnectionString);

            HttpClient client2 = new HttpClient();
            client2.BaseAddress = new Uri(DBConnection.ConnectionString);

            string Response2 = "";
            string vediotype = "";
            string vediotype2 = "";

            if (GlobalVedioLink == "امتحان شهرى")
            {
                {
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                     vediotype2 = myRecords.Where(a => a.ITypeRecorderID == 18).FirstOrDefault().StoreProc.ToString();

                    Response2 = "exec " + vediotype2 + " " + GlobalID.ToString() + "," + GlobalVedioID.ToString() + "," + FirstQuestion + ",'" + DateTime.Now + "'";
                    //find if end  
                    var responses2 = await client2.GetAsync("AddProcedure?procedurename=" + Response2 + " ");
                }
                {
                    //save degree
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    vediotype = myRecords.Where(a => a.ITypeRecorderID == 43).FirstOrDefault().StoreProc.ToString();

                    string Response = "exec " + vediotype + " " + GlobalID.ToString() + "," + GlobalVedioID.ToString() + "";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                    HttpResponseMessage response3 = await client.GetAsync("GetTypeRecordByID");
                    string json2 = await response3.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords2 = WService.CTypeRecord.CreateData(json2);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 65).FirstOrDefault().StoreProc.ToString();

                    string Response3 = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response3 + " ");
                }
                {
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 65).FirstOrDefault().StoreProc.ToString();
                    string Response = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
            }
            else
            {
                {
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                     vediotype2 = myRecords.Where(a => a.ITypeRecorderID == 17).FirstOrDefault().StoreProc.ToString();

                    Response2 = "exec " + vediotype2 + " " + VediwoID.ToString() + "," + GlobalVedioID.ToString() + "," + FirstQuestion + ",'" + DateTime.Now + "'";
                    //find if end  
                    var responses2 = await client2.GetAsync("AddProcedure?procedurename=" + Response2 + " ");
                }
                {
                    //save degree
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    vediotype = myRecords.Where(a => a.ITypeRecorderID == 42).FirstOrDefault().StoreProc.ToString();

                    string Response = "exec " + vediotype + " " + VediwoID.ToString() + "," + GlobalVedioID.ToString() + "";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                    HttpResponseMessage response3 = await client.GetAsync("GetTypeRecordByID");
                    string json2 = await response3.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords2 = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 67).FirstOrDefault().StoreProc.ToString();

                    string Response3 = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response3 + " ");

                }
                {
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 67).FirstOrDefault().StoreProc.ToString();

                    string Response = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
            }
            if (GlobalVedioLink == "امتحان شهرى")
            {
                await Navigation.PushAsync(new MonthlyExamPage(Globalvedionam, GlobalID, GlobalVedioID.ToString()));

            }
            else
            {
                await Navigation.PushAsync(new FStudentExamPage(Globalvedionam, GlobalID, GlobalVedioID, GlobalVedioLink));
            }
        }
        private async void BtnLast_Clicked(object sender, EventArgs e)
        {
            string fillquestion = "", firstquestion = "", secondquestion = "", thirdquestion = "", fourquestion = "";
            if (Chk1.IsChecked == true)
            {
                fillquestion = "1";
            }
            if (Chk2.IsChecked == true)
            {
                firstquestion = "1";
            }
            if (Chk3.IsChecked == true)
            {
                secondquestion = "1";
            }
            if (Chk4.IsChecked == true)
            {
                thirdquestion = "1";
            }
            if (TxtAnswer.Text != "" && TxtAnswer.Text != null)
            {
                fourquestion  = TxtAnswer.Text.Replace("'", "''");
            }

            if (GlobalVedioLink == "امتحان شهرى")
            {
                {
                    HttpClient client = new HttpClient();

                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 19).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalID.ToString() + ", " + GlobalVedioID.ToString() + ", " + StudentOn.ID.ToString() + ", '" + fillquestion + "' ,'" + firstquestion + "' ,'" + secondquestion + "' ,'" + thirdquestion + "' ,'" + fourquestion + "' " +
                   "," + QustionID.ToString() + ",'" + DateTime.Now + "'";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
                {
                    //Choose answer 
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 54).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalVedioID.ToString() + ", '" + StudentOn.ID.ToString() + "','" + QustionID.ToString() + "' ";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
            }
            else
            {
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 37).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalID.ToString() + ", " + GlobalVedioID.ToString() + ", " + StudentOn.ID.ToString() + ", '" + fillquestion + "' ,'" + firstquestion + "' ,'" + secondquestion + "' ,'" + thirdquestion + "' ,'" + fourquestion + "' " +
                   "," + QustionID.ToString() + ",'" + DateTime.Now + "'";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
                {
                    //get answer 
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(d => d.ITypeRecorderID == 55).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalVedioID.ToString() + ", '" + StudentOn.ID.ToString() + "','" + QustionID.ToString() + "' ";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
            }
            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
            count++;
            lblCount.Text = count.ToString();
            var image = "";

            if (GlobalVedioLink == "امتحان شهرى")
            {
                using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        SqlDataReader reader = new SqlCommand("Select ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID='" + GlobalVedioID.ToString() + "' AND ServerMonthExamQuestionVisible='yes' AND ServerMonthExamQuestionID > " + QustionID + "", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            QustionID = int.Parse(reader.GetValue(0).ToString());
                            image = reader.GetValue(3).ToString();
                            lblTypQuestion.Text = reader.GetValue(13).ToString();

                            lblQuestion.Text = reader.GetValue(4).ToString();
                            var QuestionType = reader.GetValue(12).ToString();
                            if (QuestionType == "choose")
                            {
                                stkRadio.IsVisible = true; stkAnswer.IsVisible = false;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.Text = reader.GetValue(7).ToString();
                                Chk4.Text = reader.GetValue(8).ToString();
                            }
                            else if (QuestionType == "question")
                            {
                                stkAnswer.IsVisible = true;
                                stkRadio.IsVisible = false;
                            }
                            else
                            {
                                stkRadio.IsVisible = true;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.IsVisible = Chk4.IsVisible = false;
                            }
                        }
                        if (QustionID == 0)
                        {
                            if (GlobalVedioLink == "امتحان شهرى")
                            {
                                isTimerCancel = 0;

                                using (SqlConnection cone = new SqlConnection(DBConnection.ConnectionString))
                                {
                                    if (cone.State == System.Data.ConnectionState.Closed)
                                    {
                                        cone.Open();
                                        SqlDataReader reade = new SqlCommand("Select ServerMonthID From VWServerMonthExam where ServerMonthExamID='" + GlobalVedioID.ToString() + "'", cone).ExecuteReader();
                                        while (reade.Read())
                                        {
                                            VediwoID = int.Parse(reade.GetValue(0).ToString());
                                        }
                                        reade.Close();
                                        cone.Close();
                                    }

                                    await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, "امتحان شهرى",VediwoID));
                                }

                            }
                            else
                            {
                                isTimerCancel = 0;
                                await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, GlobalVedioLink ,VediwoID));
                            }
                        }
                        else
                        {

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
                        SqlDataReader reader = new SqlCommand("Select ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType From VWServerVideoExamQuestion where ServerVideoExamID='" + GlobalVedioID.ToString() + "' AND VideoExamQuestionVisible='yes' AND ServerVideoExamQuestionID > " + QustionID + "", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            QustionID = int.Parse(reader.GetValue(0).ToString());
                            image = reader.GetValue(3).ToString();
                            lblTypQuestion.Text = reader.GetValue(1).ToString();

                            lblQuestion.Text = reader.GetValue(4).ToString();
                            var QuestionType = reader.GetValue(9).ToString();

                            if (QuestionType == "choose")
                            {
                                stkRadio.IsVisible = true; stkAnswer.IsVisible = false;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.Text = reader.GetValue(7).ToString();
                                Chk4.Text = reader.GetValue(8).ToString();
                            }
                            else if (QuestionType == "question")
                            {
                                stkAnswer.IsVisible = true;
                                stkRadio.IsVisible = false;
                            }
                            else
                            {
                                stkRadio.IsVisible = true;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.IsVisible = Chk4.IsVisible = false;
                            }

                        }
                        if (QustionID == 0)
                        {
                            if (GlobalVedioLink == "امتحان شهرى")
                            {
                                isTimerCancel = 0;
                                using (SqlConnection cone = new SqlConnection(DBConnection.ConnectionString))
                                {
                                    if (cone.State == System.Data.ConnectionState.Closed)
                                    {
                                        cone.Open();
                                        SqlDataReader reade = new SqlCommand("Select ServerMonthID From VWServerMonthExam where ServerMonthExamID='" + GlobalVedioID.ToString() + "'", cone).ExecuteReader();
                                        while (reade.Read())
                                        {
                                            VediwoID = int.Parse(reade.GetValue(0).ToString());
                                        }
                                        reade.Close();
                                        cone.Close();
                                    }

                                    await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, "امتحان شهرى",VediwoID));

                                }
                            }
                            else
                            {
                                isTimerCancel = 0;
                                await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, GlobalVedioLink,VediwoID));

                            }
                        }
                        else
                        {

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

                        
                        reader.Close();
                        conn.Close();


                    
                    }
                }
            }

        }

        private async void BtnSkip_Clicked(object sender, EventArgs e)
        {
            isTimerCancel = 0;
            if (GlobalVedioLink == "امتحان شهرى")
            {
                {
                    //Find if end 

                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(d => d.ITypeRecorderID == 18).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalID.ToString() + ", " + GlobalVedioID.ToString() + ", " + FirstQuestion + ",'" + DateTime.Now + "'";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
                {
                    //get degree
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(d => d.ITypeRecorderID == 43).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalID.ToString() + ", " + GlobalVedioID.ToString() + "";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                    HttpResponseMessage response3 = await client.GetAsync("GetTypeRecordByID");
                    string json2 = await response3.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords2 = WService.CTypeRecord.CreateData(json2);
                    var type3 = myRecords.Where(a => a.ITypeRecorderID == 65).FirstOrDefault().StoreProc.ToString();

                    var Response3 = "exec " + type3 + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response3 + " ");

                } 
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 65).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
            }
            else
            {
                {
                    //Find if end 

                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(d => d.ITypeRecorderID == 17).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + VediwoID.ToString() + "," + GlobalVedioID.ToString() + ", " + FirstQuestion + ",'" + DateTime.Now + "'";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
                {
                    //get degree
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(d => d.ITypeRecorderID == 42).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + VediwoID.ToString() + ", " + GlobalVedioID.ToString() + "";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                    HttpResponseMessage response3 = await client.GetAsync("GetTypeRecordByID");
                    string json2 = await response3.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords2 = WService.CTypeRecord.CreateData(json2);
                    var type3 = myRecords.Where(a => a.ITypeRecorderID == 67).FirstOrDefault().StoreProc.ToString();

                    var Response3 = "exec " + type3 + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response3 + " ");

                }
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 67).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalVedioID.ToString() + "";
                    var res = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
            }
                if (GlobalVedioLink == "امتحان شهرى")
            {
                await Navigation.PushAsync(new MonthlyExamPage(Globalvedionam, GlobalID, GlobalVedioID.ToString()));

            }
            else
            {
                await Navigation.PushAsync(new FStudentExamPage(Globalvedionam, GlobalID, GlobalVedioID, GlobalVedioLink));
            }
        }

        private async void BtnNext_Clicked(object sender, EventArgs e)
        {
            string fillquestion = "", firstquestion = "", secondquestion = "", thirdquestion = "", fourquestion = "";
            if (Chk1.IsChecked == true)
            {
                fillquestion = "1";
            }
            if (Chk2.IsChecked == true)
            {
                firstquestion = "1";
            }
            if (Chk3.IsChecked == true)
            {
                secondquestion = "1";
            }
            if (Chk4.IsChecked == true)
            {
                thirdquestion = "1";
            }
            if (TxtAnswer.Text != "" && TxtAnswer.Text != null)
            {
                fourquestion  = TxtAnswer.Text.Replace("'", "''");
            }

            if (GlobalVedioLink == "امتحان شهرى")
            {
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 19).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalID.ToString() + ", " + GlobalVedioID.ToString() + ", " + StudentOn.ID.ToString() + ", '" + fillquestion + "' ,'" + firstquestion + "' ,'" + secondquestion + "' ,'" + thirdquestion + "' ,'" + fourquestion + "' " +
                   "," + QustionID.ToString() + ",'" + DateTime.Now + "'";
                    var response2 = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");
                }
                {
                    //Choose answer 
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);

                    var Response = "exec " + "AddMonthExamAnswerRecord" + " " + GlobalVedioID.ToString() + ", '" + StudentOn.ID.ToString() + "','" + QustionID.ToString() + "' ";
                    var responses = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
            }
            else
            {
                {
                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(DBConnection.ConnectionString);
                    HttpResponseMessage response = await client.GetAsync("GetTypeRecordByID");
                    string json = await response.Content.ReadAsStringAsync();
                    List<WService.CTypeRecord> myRecords = WService.CTypeRecord.CreateData(json);
                    var type = myRecords.Where(a => a.ITypeRecorderID == 53).FirstOrDefault().StoreProc.ToString();

                    var Response = "exec " + type + " " + GlobalVedioID.ToString() + ", '" + StudentOn.ID.ToString() + "','" + QustionID.ToString() + "','" + fillquestion + "','" + firstquestion + "','" + secondquestion + "','" + thirdquestion + "','" + fourquestion + "','" + DateTime.Now + "'";
                    var response2 = await client.GetAsync("AddProcedure?procedurename=" + Response + " ");

                }
            }
            Chk1.IsChecked = Chk2.IsChecked = Chk3.IsChecked = Chk4.IsChecked = false;
            count++;
            lblCount.Text = count.ToString();
            var image = "";
            if (GlobalVedioLink == "امتحان شهرى")
            {
                using (SqlConnection conn = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        SqlDataReader reader = new SqlCommand("Select ServerMonthExamQuestionID,ServerMonthExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,ServerQuestionMark,ServerMonthExamQuestionVisible,QuestionTextType,QuestionHeader From VWServerMonthExamQuestion where ServerMonthExamID='" + GlobalVedioID.ToString() + "' AND ServerMonthExamQuestionVisible='yes' AND ServerMonthExamQuestionID > " + QustionID + "", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            QustionID = int.Parse(reader.GetValue(0).ToString());
                            image = reader.GetValue(3).ToString();
                            lblTypQuestion.Text = reader.GetValue(13).ToString() + " " + reader.GetValue(12).ToString();
                            lblQuestion.Text = reader.GetValue(4).ToString();
                            var QuestionType = reader.GetValue(9).ToString();
                            if (QuestionType == "اختياري")
                            {
                                stkRadio.IsVisible = true; stkAnswer.IsVisible = false;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.Text = reader.GetValue(7).ToString();
                                Chk4.Text = reader.GetValue(8).ToString();
                            }
                            else if (QuestionType == "سؤال")
                            {
                                stkAnswer.IsVisible = true;
                                stkRadio.IsVisible = false;
                            }
                            else
                            {
                                stkRadio.IsVisible = true;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.IsVisible = Chk4.IsVisible = false;
                            }
                        }
                        if (QustionID == 0)
                        {
                            if (GlobalVedioLink == "امتحان شهرى")
                            {
                                isTimerCancel = 0;
                                using (SqlConnection cone = new SqlConnection(DBConnection.ConnectionString))
                                {
                                    if (cone.State == System.Data.ConnectionState.Closed)
                                    {
                                        cone.Open();
                                        SqlDataReader reade = new SqlCommand("Select ServerMonthID From VWServerMonthExam where ServerMonthExamID='" + GlobalVedioID.ToString() + "'", cone).ExecuteReader();
                                        while (reade.Read())
                                        {
                                            VediwoID = int.Parse(reade.GetValue(0).ToString());
                                        }
                                        reade.Close();
                                        cone.Close();
                                    }

                                    await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, "امتحان شهرى",VediwoID));

                                }
                            }
                            else
                            {
                                isTimerCancel = 0;
                                await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, GlobalVedioLink,VediwoID));

                            }
                        }
                        else
                        {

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
                        SqlDataReader reader = new SqlCommand("Select ServerVideoExamQuestionID,ServerVideoExamID,ServerQuestionID,QuestionImage,QuestionText,Answer1,Answer2,Answer3,Answer4,QuestionType,QuestionMark,VideoExamQuestionVisible,QuestionTextType From VWServerVideoExamQuestion where ServerVideoExamID='" + GlobalVedioID.ToString() + "' AND VideoExamQuestionVisible='yes' AND ServerVideoExamQuestionID > " + QustionID + "", conn).ExecuteReader();
                        while (reader.Read())
                        {
                            QustionID = int.Parse(reader.GetValue(0).ToString());
                            image = reader.GetValue(3).ToString();
                            lblTypQuestion.Text = reader.GetValue(1).ToString();
                            lblQuestion.Text = reader.GetValue(4).ToString();
                            var QuestionType = reader.GetValue(9).ToString();
                            if (QuestionType == "اختياري")
                            {
                                stkRadio.IsVisible = true; stkAnswer.IsVisible = false;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.Text = reader.GetValue(7).ToString();
                                Chk4.Text = reader.GetValue(8).ToString();
                            }
                            else if (QuestionType == "سؤال")
                            {
                                stkAnswer.IsVisible = true;
                                stkRadio.IsVisible = false;
                            }
                            else
                            {
                                stkRadio.IsVisible = true;
                                Chk1.Text = reader.GetValue(5).ToString();
                                Chk2.Text = reader.GetValue(6).ToString();
                                Chk3.IsVisible = Chk4.IsVisible = false;
                            }
                        }
                        if (QustionID == 0)
                        {
                            if (GlobalVedioLink == "امتحان شهرى")
                            {
                                isTimerCancel = 0;
                                using (SqlConnection cone = new SqlConnection(DBConnection.ConnectionString))
                                {
                                    if (cone.State == System.Data.ConnectionState.Closed)
                                    {
                                        cone.Open();
                                        SqlDataReader reade = new SqlCommand("Select ServerMonthID From VWServerMonthExam where ServerMonthExamID='" + GlobalVedioID.ToString() + "'", cone).ExecuteReader();
                                        while (reade.Read())
                                        {
                                            VediwoID = int.Parse(reade.GetValue(0).ToString());
                                        }
                                        reade.Close();
                                        cone.Close();
                                    }

                                }
                            }
                            else
                            {
                                isTimerCancel = 0;
                                await Navigation.PushAsync(new SeeExamAnswers(Globalvedionam, GlobalVedioID, GlobalID, GlobalVedioLink,VediwoID));

                            }
                        }
                        else
                        {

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

                        
                        reader.Close();
                        conn.Close();

                       
                    }
                }
            }

        }
    }
}
