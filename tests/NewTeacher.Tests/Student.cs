using System;
using System.Data.SqlClient;
using System.IO;
using NewTeacher;
using NewTeacher.FTeacherDB.FTables;
using PhoneStandIn;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewTeacher.Tests
{
    // Starts the app on a fresh stand-in server and an empty local database, as a new phone would.
    static class Student
    {
        static Student() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("newteacher").FullName);

        public static void Start(string version = null)
        {
            DBConnection.ConnectionString = "Data Source=" + Path.Combine(Directory.CreateTempSubdirectory("server").FullName, "server.db3");
            VersionTracking.Track();
            Sql("UPDATE TblServerDate SET Version=@Version", ("@Version", version ?? VersionTracking.CurrentVersion));
            App.DataBase.Connection.DeleteAll<TblUser>();
            Phone.Start();
        }

        // Signs in the content's active online student and opens the main page.
        public static void LogIn()
        {
            Start();
            Phone.Type("TxtUser", "01012345678");
            Phone.Type("TxtPassword", "123456");
            Phone.Tap("BtnLogin");
        }

        // The server can no longer be reached.
        public static void ServerDown() => DBConnection.ConnectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "no-such-folder", "server.db3");

        // The first column of the first row, or null.
        public static string Sql(string sql, params (string Name, object Value)[] parameters)
        {
            using (var connection = new SqlConnection(DBConnection.ConnectionString))
            {
                connection.Open();
                var command = new SqlCommand(sql, connection);
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value);
                var reader = command.ExecuteReader();
                string first = reader.Read() ? reader.GetValue(0).ToString() : null;
                reader.Close();
                return first;
            }
        }
    }
}
