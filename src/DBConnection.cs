namespace NewTeacher
{
    public static class DBConnection
    {
        // The server's connection; here the stand-in SQL Server's database file in the working folder.
        public static string ConnectionString { get; set; } = "Data Source=NewTeacherServer.db3";
        // The site that serves the uploaded files.
        public static string DomainString { get; set; } = "http://localhost/";
    }
}
