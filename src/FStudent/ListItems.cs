/*
 * Plain data classes, each holding one row's values in settable properties: IDs as ints, names and
 * text as strings. They have no logic, so the property names are the only contract between the
 * code that fills them and the code that reads them.
 */
namespace NewTeacher.FStudent
{
    // The rows of the student's list pages.
    public class PartVedio
    {
        public int ServerPartVideoID { get; set; }
        public int ServerStageID { get; set; }
        public string PartVideoName { get; set; }
    }

    /// <summary>
    /// Adds nothing to PartVedio; it is the same three properties under another type.
    /// </summary>
    public class ViewPartVedioLocal : PartVedio
    {
    }

    public class CommentVedio
    {
        public int ServerVideoCommentID { get; set; }
        public int ServerStudentID { get; set; }
        public string StudentName { get; set; }
        public string AdminName { get; set; }
        public string VideoComment { get; set; }
        /// <summary>
        /// Comment and notification dates are held as text, not DateTime, so their format is
        /// whatever the code filling them supplies.
        /// </summary>
        public string VideoCommentDate { get; set; }
    }

    public class DocumentVedio
    {
        public int ServerVideoFileID { get; set; }
        public int ServerVideoID { get; set; }
        public string VideoFileName { get; set; }
        public string VideoFilePath { get; set; }
    }

    public class ViewLastExamMonth
    {
        public int ServerMonthExamID { get; set; }
        public string ServerExamName { get; set; }
    }

    public class ViewStudentNotifi
    {
        public int ServerStudNotificationID { get; set; }
        public string StudNotificationData { get; set; }
        public string StudNotificationDate { get; set; }
    }

    public class ViewLevelQustion
    {
        public int ServerLevelID { get; set; }
        public string LevelName { get; set; }
    }

    public class ViewLessonQustion
    {
        public int ServerLessonID { get; set; }
        public int ServerPartVideoID { get; set; }
        public string LessonName { get; set; }
    }
}
