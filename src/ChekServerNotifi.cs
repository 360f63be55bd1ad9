/*
 * Each read of count opens a fresh connection and counts this student's notification rows that are
 * visible, come from a nonzero admin and are still marked unseen.
 */
using System.Data.SqlClient;
using NewTeacher.FStudent;

namespace NewTeacher
{
    public static class ChekServerNotifi
    {
        // The signed-in student's unseen notices, as FrmStudentNptifi lists them.
        public static int count
        {
            get
            {
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    con.Open();
                    SqlCommand command = new SqlCommand("Select Count(ServerStudNotificationID) From ServerStudNotification where ServerStudentID=@ServerStudentID AND StudNotificationVisible='yes' AND ServerAdminID!=0 AND StudNotificationSeen='no'", con);
                    command.Parameters.AddWithValue("@ServerStudentID", FrmStudMain.GlobalID.ToString());
                    SqlDataReader reader = command.ExecuteReader();
                    reader.Read();
                    // COUNT always returns exactly one non-null row, so a single Read is enough
                    // and the parse always gets a number.
                    int unseen = int.Parse(reader.GetValue(0).ToString());
                    reader.Close();
                    return unseen;
                }
            }
        }
    }
}
