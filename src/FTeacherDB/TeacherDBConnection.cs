/*
 * Opens the SQLite database at DBConstants.DataBasePath as soon as an instance is built, creating
 * the file if absent, and exposes that open connection.
 */
using NewTeacher.FTeacherDB.FTables;
using SQLite;

namespace NewTeacher.FTeacherDB
{
    public class TeacherDBConnection
    {
        public SQLiteConnection Connection { get; set; }

        public TeacherDBConnection()
        {
            Initialize();
        }

        private void Initialize()
        {
            Connection = new SQLiteConnection(DBConstants.DataBasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
            // Ensures the TblUser table exists, with an auto-incrementing primary key; an existing
            // table is kept.
            Connection.CreateTable<TblUser>(CreateFlags.AutoIncPK);
        }
    }
}
