/*
 * Tests for the lecture screens, driven through the PhoneStandIn helpers. `Student.LogIn` and
 * `Phone.Tab` reach a part's video list, and each test then checks the rendered `Phone.Screen`
 * text and the database rows read back through `Student.Sql`. Every test starts by logging in
 * again, so no state carries over between them.
 */
using PhoneStandIn;
using Xunit;

namespace NewTeacher.Tests
{
    public class LectureTests
    {
        // Logs in and opens the first part's video at the given row (0 the first lecture, 1 the second).
        static void OpenVideo(int row)
        {
            Student.LogIn();
            Phone.Tab(1);
            // Row 1 of the part list is the first part, because the main page lists the second
            // part at row 0. The video page reuses the same list name, so the next select picks a
            // video.
            Phone.Select("lstStudentPartVedios", 1);
            Phone.Select("lstStudentPartVedios", row);
        }

        [Fact]
        public void PartListsItsVideosForTheFlagsAndAVideoOpensItsPage()
        {
            Student.LogIn();
            Phone.Tab(1);
            Phone.Select("lstStudentPartVedios", 1);
            Assert.IsType<FStudent.StudentVedioUnits>(Phone.Page);
            Assert.Contains("0: المحاضرة الأولى: الخلية", Phone.Screen);
            // Rows are numbered from 0, so row 2 means this part lists three videos.
            Assert.Contains("2: مراجعة شهر أكتوبر", Phone.Screen);
            // Another part's title must not appear, so the list holds only the selected part's
            // videos.
            Assert.DoesNotContain("الوراثة", Phone.Screen);
            Phone.Select("lstStudentPartVedios", 1);
            Assert.IsType<FStudent.FrmAfterUnit>(Phone.Page);
            Assert.Contains("button BtnViewVedio", Phone.Screen);
        }

        [Fact]
        public void WatchShowsLinkAndCommentsRecordsOneViewSendsAndDeletesAComment()
        {
            OpenVideo(1);
            Phone.Tap("BtnViewVedio");
            // Watching twice with a Back in between still leaves exactly one view row, checked
            // below for student 1 and video 2, the video at row 1.
            Phone.Back();
            Phone.Tap("BtnViewVedio");
            Assert.Contains("web WbView: https://www.youtube.com/embed/cell0002", Phone.Screen);
            Assert.Contains("0: مستر محمود | نعم، الملخص فى الملفات", Phone.Screen);
            Assert.Contains("1: احمد محمد علي حسن | هل يوجد ملخص للمحاضرة؟", Phone.Screen);
            Assert.Equal("1", Student.Sql("SELECT Count(*) FROM TblServerVideoView WHERE ServerStudentID=@S AND ServerVideoID=@V", ("@S", 1), ("@V", 2)));

            Phone.Type("TxtComment", "شكرا على المحاضرة");
            Phone.Tap("BtnSend");
            Assert.Contains("0: احمد محمد علي حسن | شكرا على المحاضرة", Phone.Screen);
            // Sending a comment also writes a notification of type "comment" for the student, with
            // ServerAdminID 0 and NotificationTypeID set to the video's id.
            Assert.Equal("comment", Student.Sql("SELECT NotificationType FROM ServerStudNotification WHERE ServerStudentID=@S AND ServerAdminID=0 AND NotificationTypeID=@V", ("@S", 1), ("@V", 2)));

            // The comment list also uses the name lstStudentnotifi. The student's new comment sits
            // at row 0, and confirming the dialog hides it.
            Phone.Select("lstStudentnotifi", 0);
            Phone.Answer(true);
            Assert.DoesNotContain("شكرا على المحاضرة", Phone.Screen);
            // The comment row is kept, with VideoCommentVisible set to "no", rather than deleted.
            Assert.Equal("no", Student.Sql("SELECT VideoCommentVisible FROM TblServerComment WHERE VideoComment=@C", ("@C", "شكرا على المحاضرة")));
        }

        [Fact]
        public void WatchingBeforeTheLessonExamGivesItsAlertAndTheExamStart()
        {
            OpenVideo(0);
            Phone.Tap("BtnViewVedio");
            Assert.Contains("alert: خطأ: عفوا لا يمكن مشاهدة الفديو قبل تسجيل امتحان الحصة", Phone.Screen);
            Assert.IsType<FStudent.FrmStartExamVedio>(Phone.Page);
            // The refused view records no row for video 1, the video at row 0.
            Assert.Equal("0", Student.Sql("SELECT Count(*) FROM TblServerVideoView WHERE ServerVideoID=@V", ("@V", 1)));
        }

        [Fact]
        public void FilesListTheVideosFilesAndATapOpensDomainAndPath()
        {
            OpenVideo(1);
            Phone.Tap("BtnVedioFile");
            Assert.Contains("0: تدريبات المحاضرة الثانية", Phone.Screen);
            Assert.Contains("1: ملخص المحاضرة الثانية", Phone.Screen);
            Phone.Select("lstStudentDocumentVedios", 1);
            Assert.Contains("open http://localhost/Files/summary2.pdf", Phone.Screen);
        }

        [Fact]
        public void FilesWithoutServerGiveConnectionAlert()
        {
            OpenVideo(1);
            // The server goes down only after the video page is open, so only the files request
            // fails.
            Student.ServerDown();
            Phone.Tap("BtnVedioFile");
            Assert.Contains("alert: خطأ: خطأ فى الاتصال", Phone.Screen);
            // The trailing newline pins the button's whole line, so its caption is unchanged after
            // the failure.
            Assert.Contains("button BtnVedioFile: صــور وملفــات\n", Phone.Screen);
        }
    }
}
