/*
 * Fades in the splash logo, then, when the phone is online, looks up the locally stored user whose
 * UserViseble is "yes" and reads that student's record from the remote SQL Server, writing the
 * app's current version back to it. A server ID above zero opens the student main page with the
 * fetched values, and any other outcome opens the student login page. Each of these routes pops
 * the splash page before pushing the next one, so the splash page does not stay on the back stack.
 * When the phone is offline or the server work throws, an alert is shown and no navigation
 * happens.
 */
using FFImageLoading.Forms;
using Plugin.Connectivity;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NewTeacher.FTeacherDB.FTables;

namespace NewTeacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmSplachScreen : ContentPage
    {
        public FrmSplachScreen()
        {
            InitializeComponent();
            // The returned task is not awaited, so the constructor returns while the fade and
            // startup checks keep running.
            animat();
        }
        public async Task animat()
        {
            ImagLogo.Opacity = 0; // start with it invisble
            // The fade takes 4000 ms, and the version tracking and network work below wait until
            // it ends.
            await ImagLogo.FadeTo(1, 4000);
            VersionTracking.Track();
            if (CrossConnectivity.Current.IsConnected)
            {
                // Only the first matching local row is used. With no match the user is treated as
                // first-time and sent to login.
                var user = App.DataBase.Connection.Table<TblUser>().FirstOrDefault(obj => obj.UserViseble == "yes");
                if (user != null)
                {
                    // These defaults stay in place when the query returns no row, so intsessionId
                    // remains 0 and the login branch is taken.
                    int intsessionId = 0;
                    string strsessionStutas = "";
                    string strsessionUserName = "";
                    int intStaging =0;
                    string strPassword = "";
                    string strOnline = "";

                    try
                    {
                    using (SqlConnection connection = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed)
                        {
                            connection.Open();
                            var CurrentVersion = VersionTracking.CurrentVersion;

                            SqlCommand selectCommand = new SqlCommand("Select ServerStudentID,StudentUserName ,StudentEmail,StudentPhone,StudentVisible,Connected,Active,ServerStageID,StudentPassword,StudentOnline,StudentLocal From TblServerStudent where ServerStudentID=@ServerStudentID", connection);
                            selectCommand.Parameters.AddWithValue("@ServerStudentID", user.ServerUserID.ToString());
                            SqlDataReader Reader = selectCommand.ExecuteReader();
                            // Each row overwrites the locals, so when several rows match, the last
                            // one read wins. The fields are read by index: 0 is the ID, 1 the user
                            // name, 6 the status, 7 the stage, 9 online and 10 strPassword.
                            while (Reader.Read())
                            {
                                // int.Parse throws on a null or non-numeric value, and that ends
                                // in the catch below just as a connection failure does.
                                intsessionId = int.Parse(Reader.GetValue(0).ToString());
                                var strconnected = Reader.GetValue(5).ToString();
                                 strsessionStutas = Reader.GetValue(6).ToString();
                                 strsessionUserName = Reader.GetValue(1).ToString();
                                 intStaging = int.Parse(Reader.GetValue(7).ToString());
                                 strOnline = Reader.GetValue(9).ToString();
                                strPassword = Reader.GetValue(10).ToString();
                            }
                            // The reader must be closed before another command runs on the same
                            // connection.
                            Reader.Close();
                            SqlCommand updateCommand = new SqlCommand("UPDATE TblServerStudent SET Vergion= @Vergion WHERE ServerStudentID = @ServerStudentID", connection);
                            // A null CurrentVersion is stored as an empty string.
                            updateCommand.Parameters.AddWithValue("@Vergion", CurrentVersion ?? "");
                            updateCommand.Parameters.AddWithValue("@ServerStudentID", intsessionId.ToString());
                            updateCommand.ExecuteNonQuery();
                            connection.Close();
                        }

                    }
                    }
                    catch (Exception)
                    {
                        // Any failure in the block above shows this alert and leaves the splash
                        // page without navigating.
                        await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
                        return;
                    }

                    if (intsessionId > 0)
                    {
                        // The loading page is shown for about 100 ms before the navigation.
                        DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        await Task.Delay(100);
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await App.Current.MainPage.Navigation.PopAsync();
                        await App.Current.MainPage.Navigation.PushAsync(new FStudent.FrmStudMain(intsessionId, intStaging, strsessionUserName, strsessionStutas, strPassword, strOnline));
                    }
                    else
                    {
                        DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                        DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                        await Task.Delay(100);
                        DependencyService.Get<ILodingPageService>().HideLoadingPage();
                        await App.Current.MainPage.Navigation.PopAsync();
                        await App.Current.MainPage.Navigation.PushAsync(new FStudent.FrmStudentLogin()); //first time use
                    }
                    // The string copies are cleared after they have been handed to the next page.
                    strsessionStutas = null;
                    strsessionUserName = null;
                    strPassword = null;
                    strOnline = null;
                }
                else
                {

                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await Task.Delay(100);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await App.Current.MainPage.Navigation.PopAsync();
                    await App.Current.MainPage.Navigation.PushAsync(new FStudent.FrmStudentLogin()); //first time use
                }
            }
            else
            {
                // When offline, only this alert is shown, and the splash page remains.
                await DisplayAlert("خطأ", "الهاتف غير متصل", "ok");
            }
        }
        async void btnSkip_Clicked(object sender, EventArgs e)
        {
            // Pushes login on top of the splash page without popping it, while animat may still be
            // running.
            await Navigation.PushAsync(new FStudent.FrmStudentLogin());
        }
    }
}
