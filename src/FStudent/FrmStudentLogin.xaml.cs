/*
 * Logs a student in against a remote SQL Server table and, on success, copies the account into the
 * local SQLite database and replaces this page with the student main page. The login handler
 * checks connectivity first. It then reads every visible row whose user name, email or phone
 * equals the typed text, and rejects the login on a wrong password or an already-connected
 * account. The sign-up handler replaces this page with the registration page behind a short
 * loading overlay.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using NewTeacher.FTeacherDB;
using NewTeacher.FTeacherDB.FTables;
using Plugin.Connectivity;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentLogin : ContentPage
    {
        /// <summary>
        /// Stage ID from column 5 of the matched server row. It is passed to FrmStudMain and is
        /// only set once BtnLogin_Clicked accepts a row.
        /// </summary>
        int GlobalStagID;
        public FrmStudentLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Completed, forget-password and remember-checkbox handlers have empty bodies, so
        /// these events do nothing.
        /// </summary>
        private void TxtUser_Completed(object sender, EventArgs e)
        {
        }

        private void TxtPassword_Completed(object sender, EventArgs e)
        {
            
        }

        private void BtnForget_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Every exit path sets Waiter.IsRunning back to false. Any exception from opening,
        /// querying or updating lands in the catch, which shows the connection alert.
        /// </summary>
        private void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Stays null unless a row is accepted, which is how the code after the loop tells
                // a missing account from a success.
                string UserName = null;
                
            
                Waiter.IsRunning = true;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Waiter.IsRunning = false;
                    lblAlert.Text = "الهاتف غير متصل";

                    return;
                }
                int ServerStudentID = 0;
                string ActivState = "";
                string OnlineState = "", LocalState = "";
                using (var scon = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (scon.State == System.Data.ConnectionState.Closed)
                    {
                        scon.Open();
                        // The single @User value is matched against three columns, so one field
                        // accepts a user name, email or phone. The positional indexes below follow
                        // this column list, from 0 ServerStudentID to 10 StudentLocal.
                        var com = new SqlCommand("Select ServerStudentID,StudentUserName,StudentEmail,StudentPhone,StudentVisible,ServerStageID,StudentPassword,Connected,Active,StudentOnline,StudentLocal From TblServerStudent where (StudentUserName=@User or StudentEmail=@User or StudentPhone=@User) and StudentVisible='yes'", scon);
                        com.Parameters.AddWithValue("@User", TxtUser.Text?.Trim() ?? "");
                        var dr = com.ExecuteReader();
                        // If several rows match, each is checked and inserted locally, and the
                        // variables end up holding the last row's values.
                        while (dr.Read())
                        {
                            // Column 4 is StudentVisible. Any value other than "yes" shows the
                            // account alert and ends the whole login.
                            if (dr.GetValue(4).ToString() == "yes")
                            {
                                ServerStudentID = int.Parse(dr.GetValue(0).ToString());
                                UserName = dr.GetValue(1).ToString();
                                OnlineState = dr.GetValue(9).ToString();
                                LocalState = dr.GetValue(10).ToString();

                                GlobalStagID = int.Parse(dr.GetValue(5).ToString());
                                ActivState = dr.GetValue(8).ToString();


                                // Compares exactly, case and spaces included, with column 6. A
                                // mismatch returns before anything is written locally.
                                if (TxtPassword.Text != dr.GetValue(6).ToString())
                                {
                                    lblAlert.Text = "تأكد من الرقم السرى";
                                    TxtPassword.Focus();
                                    scon.Close();
                                    Waiter.IsRunning = false;
                                    return;

                                }
                                // Column 7 is Connected. If it is "yes", the login is refused with
                                // a contact message.
                                if (dr.GetValue(7).ToString() == "yes")
                                {
                                    lblAlert.Text = "برجاء التواصل معنا لاعادة التفعيل";

                                    scon.Close();
                                    Waiter.IsRunning = false;
                                    return;

                                }

                                SQLiteConnection db = App.DataBase.Connection;
                                // The local copy stores the password as typed and sets the
                                // remember flag. Active gets a fixed text, while column 8 is only
                                // passed on to FrmStudMain.
                                TblUser NewUsers = new TblUser()
                                {
                                    Active = "غير نشط",
                                    ServerUserID =ServerStudentID,
                                    StageID = int.Parse(dr.GetValue(5).ToString()),
                                    UserEmail = dr.GetValue(2).ToString(),
                                    UserName = dr.GetValue(1).ToString(),
                                    UserPassword = TxtPassword.Text,
                                    UserPhone = dr.GetValue(3).ToString(),
                                    UserRemeber ="yes",
                                    UserViseble ="yes",
                                  
                                };
                                db.Insert(NewUsers);
                            }
                            else
                            {
                               
                                    lblAlert.Text = "تأكد من الحساب ";
                                    scon.Close();
                                    Waiter.IsRunning = false;
                                    return;

                               

                            }
                        }
                       
                        Waiter.IsRunning = false;

                        if (UserName == null)
                        {
                            lblAlert.Text = "تأكد من الحساب ";

                            Waiter.IsRunning = false;
                        }
                        else
                        {
                            // The reader is closed before the update because both use the same
                            // connection. By default, SqlConnection allows only one open reader at
                            // a time.
                            dr.Close();
                            var update = new SqlCommand("UPDATE TblServerStudent SET Connected = 'yes' WHERE ServerStudentID = @ServerStudentID",
                                        scon);
                            update.Parameters.AddWithValue("@ServerStudentID", ServerStudentID);
                            // After this, the column 7 check refuses the next login for this
                            // account.
                            update.ExecuteNonQuery();

                            // Pops the login page before pushing FrmStudMain, so going back does
                            // not return here.
                            App.Current.MainPage.Navigation.PopAsync();
                            App.Current.MainPage.Navigation.PushAsync(new FrmStudMain(ServerStudentID, GlobalStagID, UserName, ActivState, LocalState, OnlineState));

                        }
                        scon.Close();
                    }
                }
            }
            catch (Exception)
            {
                Waiter.IsRunning = false;
                lblAlert.Text = "خطأ فى الاتصال";

            }
        }

        private async void BtnSignUP_Clicked(object sender, EventArgs e)
        {
            // Keeps a second tap during the delay below from pushing a second sign-up page.
            BtnSignUP.IsEnabled = false;

            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            await Task.Delay(100);
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            App.Current.MainPage.Navigation.PopAsync();
            App.Current.MainPage.Navigation.PushAsync(new FrmStudentSinUP());
           
            BtnSignUP.IsEnabled = true;
        }

        private void ChkRemeber_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {

        }
    }
}
