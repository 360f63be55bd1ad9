/*
 * Tests for the student's main page and the pages it opens: notices, payment, profile and the exam
 * report. Each test logs in, or starts at the login page, through `Student`. It then drives
 * `Phone` and checks both the rendered `Phone.Screen` text and the rows read back with
 * `Student.Sql`. One test waits out the main page's refresh timer before redrawing the screen.
 */
using System.Threading;
using PhoneStandIn;
using Xunit;

namespace NewTeacher.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void MainPageGreetsShowsAlertsCountAndSwitchesTabs()
        {
            Student.LogIn();
            // The count 2 matches the two notices that the notices test lists and finds unseen.
            Assert.Contains("label lblCount: 2", Phone.Screen);
            Assert.Contains("label lblUser: مرحبا بك / احمد محمد علي حسن", Phone.Screen);
            Assert.Contains("list carouselAlert:\n  0: امتحان شهر أكتوبر يوم الجمعة القادم\n", Phone.Screen);
            // An active student gets no pay button; the inactive account in the payment test does.
            Assert.DoesNotContain("BtnPay", Phone.Screen);
            Phone.Tap("BtnStudentVidew");
            // A trailing "*" marks the selected tab.
            Assert.Contains("1 المحاضرات *", Phone.Screen);
            // Parts are listed with the second part at row 0 and the first at row 1.
            Assert.Contains("list lstStudentPartVedios:\n  0: الباب الثانى: الوراثة\n  1: الباب الأول: الخلية\n", Phone.Screen);
            // Going back to tab 0 is needed because the next button lives on the main tab.
            Phone.Tab(0);
            Phone.Tap("BtnBook");
            Assert.Contains("2 الامتحانات *", Phone.Screen);
            Assert.Contains("button BtnNew", Phone.Screen);
            Phone.Tab(0);
            // The button named "exam" opens tab 3, the questions tab.
            Phone.Tap("exam");
            Assert.Contains("3 الاسئلة *", Phone.Screen);
            Assert.Contains("list lstQuestionPart:\n  0: الباب الثانى: الوراثة\n  1: الباب الأول: الخلية\n", Phone.Screen);
        }

        [Fact]
        public void NoticesNewestFirstAreMarkedSeenAndTheCountDrops()
        {
            Student.LogIn();
            Phone.Tap("btn2_Clicked");
            // Notices are ordered newest first by their date.
            Assert.Contains("list lstStudentnotifi:\n  0: تم رفع المحاضرة الثانية | 03/10/2024\n  1: تم تفعيل حسابك، مرحبا بك | 02/09/2024\n", Phone.Screen);
            // Opening the notices marks every notice of student 1 as seen, leaving 0 with the flag
            // "no".
            Assert.Equal("0", Student.Sql("SELECT Count(*) FROM ServerStudNotification WHERE ServerStudentID=@ID AND StudNotificationSeen=@No", ("@ID", 1), ("@No", "no")));
            Phone.Back();
            Thread.Sleep(4000); // the main page's count is refreshed by a timer every 3.5 s
            // Redrawing after the wait picks up the count that the timer refreshed.
            Phone.Show();
            Assert.Contains("label lblCount: 0", Phone.Screen);
        }

        [Fact]
        public void EachWayToPayLeavesItsNotice()
        {
            // `Student.Start` stops at the login page, so the account can be made inactive before
            // logging in with typed credentials.
            Student.Start();
            Student.Sql("UPDATE TblServerStudent SET Active=@Active WHERE ServerStudentID=@ID", ("@Active", "غير نشط"), ("@ID", 1));
            Phone.Type("TxtUser", "01012345678");
            Phone.Type("TxtPassword", "123456");
            Phone.Tap("BtnLogin");
            Phone.Tap("BtnPay");
            Phone.Type("TxtVodafon", "01055555555");
            // No box is checked here, so the first notice goes out as type "cash" with the typed
            // number.
            Phone.Tap("BtnLogin");
            Assert.Contains("alert: معلومة: تم ارسال الكود بنجاح", Phone.Screen);
            Phone.Check("ChkFawry");
            Phone.Type("TxtFawry", "987654");
            Phone.Tap("BtnLogin");
            Phone.Check("ChkLibrary");
            Phone.Type("TxtLibrary", "احمد محمد علي حسن المعادى");
            Phone.Tap("BtnLogin");
            // Notices are concatenated in id order, giving one row per method in the order they
            // were sent.
            Assert.Equal("cash 01055555555, fawry 987654, center احمد محمد علي حسن المعادى",
                Student.Sql("SELECT group_concat(PayType || ' ' || PayData, ', ') FROM (SELECT * FROM TblServerPayNotification WHERE ServerStudentID=@ID ORDER BY ServerPayNotificationID)", ("@ID", 1)));
            // Sending the centre notice also stores its typed text as the student's name.
            Assert.Equal("احمد محمد علي حسن المعادى", Student.Sql("SELECT StudentName FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 1)));
        }

        [Fact]
        public void NothingTypedIsRefused()
        {
            Student.LogIn();
            // The pay page opens from `BtnFrmPay` even for an active student.
            Phone.Tap("BtnFrmPay");
            Phone.Tap("BtnLogin");
            // The alert text has two spaces after the colon, and the check needs them to match
            // exactly.
            Assert.Contains("alert: خطأ:  برجاء تسجيل البيانات اولا", Phone.Screen);
            Assert.Equal("0", Student.Sql("SELECT Count(*) FROM TblServerPayNotification"));
            // After a notice is sent the fields are empty again.
            Phone.Type("TxtVodafon", "01055555555");
            Phone.Tap("BtnLogin");
            // The first tap sends a notice and empties the field, so the second tap is refused and
            // the count stays at 1.
            Phone.Tap("BtnLogin");
            Assert.Contains("alert: خطأ:  برجاء تسجيل البيانات اولا", Phone.Screen);
            Assert.Equal("1", Student.Sql("SELECT Count(*) FROM TblServerPayNotification"));
        }

        [Fact]
        public void ProfileShowsAndSavesTheStudentsData()
        {
            Student.LogIn();
            Phone.Tap("BtnStudent");
            // The profile opens with the stored governorate and centre chosen, both at row 1, and
            // each entry carries the colour shown in braces.
            Assert.Contains("picker CmbGover: 0 الجيزة | 1 القاهرة (chosen: 1 القاهرة)\npicker CmbCenter: 0 المعادى | 1 مدينة نصر (chosen: 1 مدينة نصر)\n"
                + "entry TxtUserName: \"احمد محمد علي حسن\" {#FF1E0A37}\nentry TxtEmail: \"ahmed@example.com\" {#FF1E0A37}\nentry TxtPhon: \"01012345678\" {#FF1E0A37}\nentry TxtFatherPhon: \"01112345678\" {#FF1E0A37}\n", Phone.Screen);
            // Changing the governorate reloads `CmbCenter` with that governorate's centres and
            // chooses row 0.
            Phone.Pick("CmbGover", 0);
            Assert.Contains("picker CmbCenter: 0 الدقى | 1 الهرم (chosen: 0 الدقى)", Phone.Screen);
            Phone.Pick("CmbCenter", 1);
            Phone.Type("TxtPhon", "01022222222");
            Phone.Tap("BtnLogin");
            Phone.Answer(true);
            Assert.Contains("alert: معلومة: تم التعديل  بنجاح", Phone.Screen);
            // Picking row 1 of the reloaded list stores ServerCenterID 4 along with the new phone.
            Assert.Equal("01022222222", Student.Sql("SELECT StudentPhone FROM TblServerStudent WHERE ServerStudentID=@ID AND ServerCenterID=@Center", ("@ID", 1), ("@Center", 4)));
        }

        [Fact]
        public void ShortNameOrUnmatchedPasswordIsRefused()
        {
            Student.LogIn();
            Phone.Tap("BtnStudent");
            Phone.Type("TxtUserName", "احمد محمد");
            Phone.Tap("BtnLogin");
            Assert.Contains("alert: خطأ:  من فضلك تأكد من تسجيل اسمك رباعى", Phone.Screen);
            // A two-word name is refused and the stored name is left as it was.
            Assert.Equal("احمد محمد علي حسن", Student.Sql("SELECT StudentName FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 1)));
            Phone.Type("TxtUserName", "احمد محمد علي حسن");
            Phone.Type("TxtPassword", "999999");
            Phone.Type("TxtConfirm", "888888");
            Phone.Tap("BtnLogin");
            Assert.Contains("alert: خطأ: الرقم السرى غير متطابق", Phone.Screen);
            // Mismatched password and confirmation are refused, and the stored password stays
            // 123456.
            Assert.Equal("123456", Student.Sql("SELECT StudentPassword FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 1)));
        }

        [Fact]
        public void ReportListsAnsweredExamsWithTheirCounts()
        {
            Student.LogIn();
            // One finished answer to video exam 1 gives the report a line for the lesson exam.
            Student.Sql("INSERT INTO TblServerVideoExamAnswer (ServerStudentID, ServerVideoExamID, ServerVideoExamQuestionID, StudentAnswer, VideoExamFinish) VALUES (@ID, @Exam, @Question, @Answer, @Yes)",
                ("@ID", 1), ("@Exam", 1), ("@Question", 1), ("@Answer", "الخلية"), ("@Yes", "yes"));
            Phone.Tap("profil");
            Assert.IsType<FStudent.FrmStudentReport>(Phone.Page);
            // Each line shows an exam title followed by two counts separated by a slash, and
            // `EndsWith` makes these the last rows shown.
            Assert.EndsWith("list lstStudentReport:\n  0: المحاضرة الأولى: الخلية : 1 / 1\n  1: امتحان شهر سبتمبر - أونلاين : 2 / 3\n", Phone.Screen);
        }

        [Fact]
        public void StudentWithNoAnswersSeesAnEmptyReport()
        {
            Student.LogIn();
            // With the month exam answers removed and no video exam answers, the report has no
            // rows at all.
            Student.Sql("DELETE FROM TblServerMonthExamAnswer WHERE ServerStudentID=@ID", ("@ID", 1));
            Phone.Tap("profil");
            Assert.EndsWith("== FrmStudentReport ==\nlist lstStudentReport:\n", Phone.Screen);
        }
    }
}
