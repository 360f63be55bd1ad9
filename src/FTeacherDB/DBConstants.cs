using System;
using System.IO;

namespace NewTeacher.FTeacherDB
{
    public static class DBConstants
    {
        // The local database of the signed-in student, in the user's application data.
        public static string DataBasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NewTeacher.db3");
    }
}
