/*
 * Decides at startup whether the installed build may run. It reads the installed version through
 * VersionTracking and the server's version from the TblServerDate row with ServerDateID 1. If the
 * two match, it shows the splash screen inside a navigation page; otherwise it opens the app's
 * store listing. A static, lazily created database connection object is also exposed to other
 * code.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data.SqlClient;
using NewTeacher.FTeacherDB;
using System.Security.Cryptography;
using Xamarin.Essentials;
namespace NewTeacher
{
    public partial class App : Application
    {
        /// <summary>
        /// Created on first read and kept in the static field below for every later read.
        /// </summary>
        public static FTeacherDB.TeacherDBConnection DataBase
        {
            get
            {
                if (_dataBase == null)
                {
                    _dataBase = new NewTeacher.FTeacherDB.TeacherDBConnection();
                }
                return _dataBase;
            }
        }
        private static FTeacherDB.TeacherDBConnection _dataBase;
        public App(bool shallNavigate)
        {
            InitializeComponent();

            VersionTracking.Track();
            var currentVersion = VersionTracking.CurrentVersion;
            // Stays empty if the query returns no row, which then differs from the installed
            // version and leads to the store listing.
            string serverCurrentVersion = "";
            try
            {
            using (SqlConnection currentConn = new SqlConnection(DBConnection.ConnectionString))
            {

                if (currentConn.State == System.Data.ConnectionState.Closed)
                {
                    currentConn.Open();
                    SqlDataReader select_Version = new SqlCommand("Select Version From TblServerDate where ServerDateID=1", currentConn).ExecuteReader();
                    // If several rows match, the value from the last row read is kept.
                    while (select_Version.Read())
                    {
                        serverCurrentVersion = select_Version.GetValue(0).ToString();
                    }
                    select_Version.Close();
                    currentConn.Close();

                }
            }
            }
            catch (Exception)
            {
                // An unreachable server is no other version: the splash screen tells of the connection.
                serverCurrentVersion = currentVersion;
            }
            // Plain string comparison, so "1.2" and "1.2.0" count as different versions.
            if (currentVersion == serverCurrentVersion)
            {
                MainPage = new NavigationPage(new FrmSplachScreen()) { BarTextColor = Color.White, BarBackgroundColor = Color.Default };
            }
            else
            {
                Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.DorroBex.MB_Biology"));

            }
        }

        protected override void OnStart()
        {
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
        }
    }
}
