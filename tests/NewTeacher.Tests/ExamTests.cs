/*
 * Drives the NewTeacher exam pages end to end through the Phone and Student helpers. Each test
 * logs a student in, moves through tabs and lists by control name, taps buttons, checks radios,
 * types answers and lets simulated seconds pass. It then asserts on the text of Phone.Screen and
 * on database rows read back with Student.Sql, which also edits rows beforehand to set up a case.
 * During an exam, Phone.Answer(true) follows each successful tap of BtnNext, BtnLast or BtnEnd.
 */
using System.Reflection;
using PhoneStandIn;
using Xamarin.Forms;
using Xunit;
using KitRadio = Plugin.InputKit.Shared.Controls.RadioButton;

namespace NewTeacher.Tests
{
    public class ExamTests
    {
        // Logs in and opens the rules page of the first lecture of الباب الأول (video 1, lesson exam 1).
        static void OpenLessonExamRules()
        {
            Student.LogIn();
            Phone.Tab(1);
            Phone.Select("lstStudentPartVedios", 1);
            Phone.Select("lstStudentPartVedios", 0);
            Phone.Tap("BtnExam");
        }

        static void Counts(string total, string right, string wrong, string skipped)
        {
            // Each expected number must be followed by a newline, so an expected 3 cannot also
            // pass against 30 or 31.
            Assert.Contains("== FrmStudentResult", Phone.Screen);
            Assert.Contains("label lblCountTotal: " + total + "\n", Phone.Screen);
            Assert.Contains("label lblCountTrue: " + right + "\n", Phone.Screen);
            Assert.Contains("label lblCountFals: " + wrong + "\n", Phone.Screen);
            Assert.Contains("label lblCountSkip: " + skipped + "\n", Phone.Screen);
        }

        /// <summary>
        /// Reads the page's non-public field of that name by reflection to reach the control's
        /// TextColor. If no such field exists, GetField returns null and the call throws
        /// NullReferenceException.
        /// </summary>
        static KitRadio Radio(string name) =>
            (KitRadio)Phone.Page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Phone.Page);

        [Fact]
        public void LessonExam_NextPreviousSkipEnd_GivesResult()
        {
            OpenLessonExamRules();
            Assert.Contains("button BtnStart", Phone.Screen);
            Phone.Tap("BtnStart");
            Phone.Wait(3);
            Assert.Contains("label lblStopwatch: 00:09:56", Phone.Screen);
            Assert.Contains("radio Chk4: ( ) الجهاز", Phone.Screen);
            Phone.Check("Chk1");
            Phone.Tap("BtnNext");
            Phone.Answer(true);
            Assert.Contains("radio Chk2: ( ) خطأ", Phone.Screen);
            Assert.DoesNotContain("Chk3", Phone.Screen);
            Phone.Check("Chk2");
            Phone.Tap("BtnNext");
            Phone.Answer(true);
            Assert.DoesNotContain("radio", Phone.Screen);
            Phone.Type("TxtAnswer", "النواة");
            Phone.Tap("BtnLast");
            Phone.Answer(true);
            Assert.Contains("radio Chk2: (x) خطأ", Phone.Screen);
            Phone.Tap("BtnSkip");
            Assert.Contains("entry TxtAnswer: \"النواة\"", Phone.Screen);
            Phone.Tap("BtnEnd");
            Phone.Answer(true);
            // Trace: questions 1 and 2 got Chk1 and Chk2, and question 3 got a typed answer.
            // BtnLast went back to question 2 with its choice kept, and BtnSkip went on to
            // question 3 with its text kept. The result is 3 questions, 1 right, 1 wrong and 1
            // skipped.
            Counts("3", "1", "1", "1");
            Assert.Equal("codeprint", Student.Sql("SELECT StudentAnswer FROM TblServerVideoExamAnswer WHERE ServerStudentID=@S AND ServerVideoExamQuestionID=@Q", ("@S", 1), ("@Q", 2)));
            // Every question of exam 1 gets a finished row, the skipped one included.
            Assert.Equal("3", Student.Sql("SELECT Count(*) FROM TblServerVideoExamAnswer WHERE ServerStudentID=@S AND ServerVideoExamID=@E AND VideoExamFinish=@F", ("@S", 1), ("@E", 1), ("@F", "yes")));
            Phone.Tap("BtnReturn");
            Assert.Contains("radio Chk1: (x) الخلية", Phone.Screen);
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);
        }

        [Fact]
        public void LectureWithoutExam_SaysNoExam()
        {
            Student.LogIn();
            Phone.Tab(1);
            Phone.Select("lstStudentPartVedios", 0);
            // Picking index 0 at both levels, unlike the 1 then 0 of OpenLessonExamRules, reaches
            // a lecture without an exam. The rules page then shows the label saying there is no
            // exam now, and no BtnStart.
            Phone.Select("lstStudentPartVedios", 0);
            Phone.Tap("BtnExam");
            Assert.Contains("label: لا يوجد امتحان حاليا", Phone.Screen);
            Assert.DoesNotContain("BtnStart", Phone.Screen);
        }

        [Fact]
        public void NextWithoutAnswer_AsksForAnswer()
        {
            OpenLessonExamRules();
            Phone.Tap("BtnStart");
            Phone.Tap("BtnNext");
            // The error alert asks the student to make sure the question is answered. The counter
            // stays at question 1, and with no answer row written, Student.Sql gives null.
            Assert.Contains("alert: خطأ: من فضلك تأكد من اجابة السؤال", Phone.Screen);
            Assert.Contains("label lblCount: 1", Phone.Screen);
            Assert.Null(Student.Sql("SELECT StudentAnswer FROM TblServerVideoExamAnswer WHERE ServerStudentID=@S", ("@S", 1)));
        }

        [Fact]
        public void TakenExam_StartSaysTakenAndExamButtonGivesResult()
        {
            OpenLessonExamRules();
            // The student's other phone takes the exam meanwhile.
            Student.Sql("INSERT INTO TblServerVideoExamAnswer(ServerStudentID,ServerVideoExamID,ServerVideoExamQuestionID,StudentAnswer,VideoExamFinish) VALUES(@S,@E,@Q,@A,@F)",
                ("@S", 1), ("@E", 1), ("@Q", 1), ("@A", "الخلية"), ("@F", "yes"));
            Phone.Tap("BtnStart");
            // The alert says the exam was recorded before, and the rules page stays. The result
            // then counts 3 total, 1 right, 0 wrong and 2 skipped, since only question 1 has a
            // row, holding الخلية, the choice the first test shows green.
            Assert.Contains("alert: خطأ: لقد قمت بتسجيل الامتحان سابقا", Phone.Screen);
            Assert.IsType<FStudent.FrmStartExamVedio>(Phone.Page);
            Phone.Back();
            Phone.Tap("BtnExam");
            Counts("3", "1", "0", "2");
        }

        [Fact]
        public void CountdownOfOneMinuteEndsLessonAndMonthlyExam()
        {
            OpenLessonExamRules();
            Student.Sql("UPDATE TblServerVideoExam SET ExamTime=@T", ("@T", 1));
            Student.Sql("UPDATE TblServerMonthExam SET ServerExamTime=@T", ("@T", 1));
            Phone.Tap("BtnStart");
            Phone.Check("Chk1");
            Phone.Tap("BtnNext");
            Phone.Answer(true);
            // After 59 seconds of a one-minute exam the display already reads 00:00:00, and the
            // time-up alert only comes with the 60th second. The result then counts just the
            // answered question 1, and its saved timer is 00:00:00.
            Phone.Wait(59);
            Assert.Contains("label lblStopwatch: 00:00:00", Phone.Screen);
            Phone.Wait(1);
            Assert.Contains("alert: معلومة: انتهى وقت الامتحان", Phone.Screen);
            Counts("3", "1", "0", "2");
            Assert.Equal("00:00:00", Student.Sql("SELECT VideoExamTimer FROM TblServerVideoExamAnswer WHERE ServerStudentID=@S AND VideoExamFinish=@F", ("@S", 1), ("@F", "yes")));

            Phone.Back();
            Phone.Back();
            Phone.Back();
            Phone.Tab(2);
            Phone.Tap("BtnNew");
            Phone.Select("lstLatExamMonth", 0);
            Phone.Tap("BtnStart");
            Phone.Check("Chk2");
            Phone.Tap("BtnNext");
            Phone.Answer(true);
            Phone.Wait(60);
            // Chk2 on question 1 of the monthly exam counts wrong, so the timed-out result is 3
            // total, 0 right, 1 wrong and 2 skipped, and the answers for exam 2 are marked
            // finished.
            Counts("3", "0", "1", "2");
            Assert.Equal("yes", Student.Sql("SELECT MonthExamFinish FROM TblServerMonthExamAnswer WHERE ServerStudentID=@S AND ServerMonthExamID=@E", ("@S", 1), ("@E", 2)));
        }

        [Fact]
        public void MonthlyExams_NewListTakenThenInPastListWithResult()
        {
            Student.LogIn();
            Phone.Tab(2);
            Phone.Tap("BtnNew");
            // The new list holds only the online October exam. Once taken, it leaves that list and
            // appears in the past list at index 1, where selecting it opens the same result.
            Assert.Contains("  0: امتحان شهر أكتوبر - أونلاين\n", Phone.Screen);
            Assert.DoesNotContain("  1:", Phone.Screen);
            Phone.Select("lstLatExamMonth", 0);
            Phone.Tap("BtnStart");
            Assert.Contains("label lblQuestion: يحمل الكروموسوم المعلومات", Phone.Screen);
            Phone.Check("Chk1");
            Phone.Tap("BtnEnd");
            Phone.Answer(true);
            Counts("3", "1", "0", "2");
            Phone.Back();
            Phone.Tap("BtnNew");
            Assert.DoesNotContain("  0:", Phone.Screen);
            Phone.Back();
            Phone.Tap("BtnLast");
            Assert.Contains("  1: امتحان شهر أكتوبر - أونلاين", Phone.Screen);
            Phone.Select("lstLatExamMonth", 1);
            Counts("3", "1", "0", "2");
        }

        [Fact]
        public void CountdownEndingWithoutServer_GivesConnectionAlert()
        {
            OpenLessonExamRules();
            Student.Sql("UPDATE TblServerVideoExam SET ExamTime=@T", ("@T", 1));
            Phone.Tap("BtnStart");
            Student.ServerDown();
            // The server goes down after the start, so when the one-minute countdown ends the
            // connection alert shows and the page stays on the exam instead of moving to a result.
            Phone.Wait(60);
            Assert.Contains("alert: خطأ: من فضلك تأكد من الاتصال", Phone.Screen);
            Assert.IsType<FStudent.FrmExamVedio>(Phone.Page);
        }

        [Fact]
        public void PastExam_WrongWrittenAnswerCountsWrongWhenAnAcceptedAnswerIsEmpty()
        {
            Student.LogIn();
            // This is the same past exam as in ReviewOfMonthlyExam, which counts 3 total, 2 right
            // and 1 wrong. Clearing Answer4 of question 6 and giving answer row 3 another text
            // turns one right answer wrong, for 3 total, 1 right and 2 wrong.
            Student.Sql("UPDATE TblQuestion SET Answer4=NULL WHERE ServerQuestionID=@Q", ("@Q", 6));
            Student.Sql("UPDATE TblServerMonthExamAnswer SET StudentAnswer=@A WHERE ServerMonthExamAnswerID=@ID", ("@A", "الميتوكوندريا"), ("@ID", 3));
            Phone.Tab(2);
            Phone.Tap("BtnLast");
            Phone.Select("lstLatExamMonth", 0);
            Counts("3", "1", "2", "0");
        }

        [Fact]
        public void LocalStudent_GetsLocalExams()
        {
            Student.Start();
            // Student 1 is marked local rather than online before logging in by hand, so the new
            // list offers the center exam in place of the online one.
            Student.Sql("UPDATE TblServerStudent SET StudentOnline=@N, StudentLocal=@Y WHERE ServerStudentID=@S", ("@N", "no"), ("@Y", "yes"), ("@S", 1));
            Phone.Type("TxtUser", "01012345678");
            Phone.Type("TxtPassword", "123456");
            Phone.Tap("BtnLogin");
            Phone.Tab(2);
            Phone.Tap("BtnNew");
            Assert.Contains("  0: امتحان شهر أكتوبر - السنتر\n", Phone.Screen);
            Assert.DoesNotContain("  1:", Phone.Screen);
        }

        [Fact]
        public void ReviewOfMonthlyExam_MarksAnswerAndRightOne()
        {
            Student.LogIn();
            Phone.Tab(2);
            Phone.Tap("BtnLast");
            Phone.Select("lstLatExamMonth", 0);
            Counts("3", "2", "1", "0");
            // In review, a right choice shows green, a wrong chosen one red with the right one
            // green, and an unchosen wrong one black. Question 3 keeps its written answer, and two
            // BtnLast taps lead back to question 1.
            Phone.Tap("BtnReturn");
            Assert.Contains("radio Chk1: (x) الوراثية", Phone.Screen);
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);
            Phone.Tap("BtnNext");
            Assert.Contains("radio Chk1: (x) صح", Phone.Screen);
            Assert.Equal(Color.Red, Radio("Chk1").TextColor);
            Assert.Equal(Color.Green, Radio("Chk2").TextColor);
            Phone.Tap("BtnNext");
            Assert.Contains("entry TxtAnswer: \"النواة\"", Phone.Screen);
            Phone.Tap("BtnLast");
            Phone.Tap("BtnLast");
            Assert.Contains("label lblCount: 1", Phone.Screen);
            Assert.Contains("radio Chk1: (x) الوراثية", Phone.Screen);
            Assert.Equal(Color.Black, Radio("Chk2").TextColor);
        }
    }
}
