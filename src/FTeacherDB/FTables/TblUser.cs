/*
 * An SQLite table row for an account stored on the phone. SQLite assigns UserID on insert, while
 * ServerUserID holds the server's student ID.
 */
using SQLite;

namespace NewTeacher.FTeacherDB.FTables
{
    public class TblUser
    {
        [PrimaryKey, AutoIncrement]
        public int UserID { get; set; }
        public string Active { get; set; }
        public int ServerUserID { get; set; }
        public int StageID { get; set; }
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string UserPhone { get; set; }
        public string UserRemeber { get; set; }
        public string UserViseble { get; set; }
    }
}
