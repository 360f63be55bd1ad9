/*
 * Tests for the question bank reached from the main page's questions tab. The test answers, skips
 * and walks back through lesson questions, then checks the counts and the review page. Answers are
 * read back from TblServerAnswerStudentBank with `Student.Sql`, and answer marks are read as radio
 * text colours from the current page. Callers log in before `OpenLesson`.
 */
using PhoneStandIn;
using Xamarin.Forms;
using Xunit;
using KitRadio = Plugin.InputKit.Shared.Controls.RadioButton;

namespace NewTeacher.Tests
{
    public class QuestionBankTests
    {
        // Opens the first part's lesson (درس الخلية) on the questions tab of the main page.
        static void OpenLesson()
        {
            // No login happens here, so callers must call `Student.LogIn` first.
            Phone.Tab(3);
            // Row 1 is the first part, given the part order on the questions tab.
            Phone.Select("lstQuestionPart", 1);
            Phone.Select("lstLessonQustion", 0);
        }

        /// <summary>
        /// Text colours are not part of `Phone.Screen`, so the marks are read from the control on
        /// the current page.
        /// </summary>
        static KitRadio Radio(string name) => Phone.Page.FindByName<KitRadio>(name);

        /// <summary>
        /// Returns null when the student has no stored answer for that question, as the no-answer
        /// test expects.
        /// </summary>
        static string Answer(int question) =>
            Student.Sql("SELECT StudentAnswer FROM TblServerAnswerStudentBank WHERE ServerStudentID=@S AND ServerQuestionID=@Q", ("@S", 1), ("@Q", question));

        [Fact]
        public void LevelQuestionSaveMarksNextSkipAndEndGivesTheLessonsCounts()
        {
            Student.LogIn();
            OpenLesson();
            Phone.Tap("BtnNew");
            Phone.Select("lstLevelQustion", 0);
            Assert.IsType<FStudent.FrmStudentQustion>(Phone.Page);
            Assert.Contains("label lblQuestion: العضية المسؤولة عن تصنيع البروتين هى", Phone.Screen);

            Phone.Check("Chk2");
            Phone.Tap("BtnNext");
            Phone.Answer(true);
            // Question 8 is the first question shown, and the wrong choice Chk2 is stored as its
            // answer.
            Assert.Equal("الفجوة", Answer(8));
            Assert.Equal(Color.Red, Radio("Chk2").TextColor);
            // After saving, the chosen wrong answer turns red and the right one, Chk1, turns
            // green.
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);

            Phone.Tap("BtnNext");
            Assert.Contains("label lblQuestion: تحتوى الخلية النباتية على", Phone.Screen);
            Phone.Tap("BtnSkip");
            Phone.Answer(true);
            // A skipped question stores "codeprint" as its answer.
            Assert.Equal("codeprint", Answer(9));

            // Previous walks back through this student's answers only.
            Student.Sql("INSERT INTO TblServerAnswerStudentBank(ServerStudentID,ServerQuestionID,StudentAnswer,Fenish) VALUES(@S,@Q,@A,@F)", ("@S", 2), ("@Q", 7), ("@A", "خلوى"), ("@F", "no"));
            // Previous goes from question 9 back to question 8, showing its stored choice checked
            // and turned off, with the green mark kept.
            Phone.Tap("BtnLast");
            Phone.Answer(true);
            Assert.Contains("radio Chk2: (x) الفجوة [off]", Phone.Screen);
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);
            Phone.Tap("BtnLast");
            Phone.Answer(true);
            // Question 7 belongs to student 2, so a second Previous stays on question 8.
            Assert.Contains("label lblQuestion: العضية المسؤولة عن تصنيع البروتين هى", Phone.Screen);

            // The counts are those of this time's answers.
            Phone.Tap("BtnEnd");
            Phone.Answer(true);
            Assert.IsType<FStudent.FrmStudentResult>(Phone.Page);
            Assert.Contains("label lblCountTotal: 2", Phone.Screen);
            Assert.Contains("label lblCountTrue: 0", Phone.Screen);
            Assert.Contains("label lblCountFals: 1", Phone.Screen);
            // Question 8 is counted as wrong and question 9 as skipped, making a total of 2 with
            // none right.
            Assert.Contains("label lblCountSkip: 1", Phone.Screen);
        }

        [Fact]
        public void SaveWithNoAnswerAsksForOne()
        {
            Student.LogIn();
            OpenLesson();
            Phone.Tap("BtnNew");
            Phone.Select("lstLevelQustion", 0);
            Phone.Tap("BtnNext");
            Assert.Contains("alert: خطأ: من فضلك تأكد من اجابة السؤال", Phone.Screen);
            Assert.Null(Answer(8));
        }

        [Fact]
        public void PreviousAnswersGiveCountsAndReviewWalksThemWithMarks()
        {
            Student.LogIn();
            // A finished right answer is not inserted; the counts below also include the student's
            // other stored answer.
            Student.Sql("INSERT INTO TblServerAnswerStudentBank(ServerStudentID,ServerQuestionID,StudentAnswer,Fenish) VALUES(@S,@Q,@A,@F)", ("@S", 1), ("@Q", 8), ("@A", "الفجوة"), ("@F", "yes"));
            OpenLesson();
            Phone.Tap("BtnLast");
            Assert.Contains("label lblCountTotal: 2", Phone.Screen);
            Assert.Contains("label lblCountTrue: 1", Phone.Screen);
            // The totals read 2 answers, 1 right and 1 wrong, before any review.
            Assert.Contains("label lblCountFals: 1", Phone.Screen);

            Phone.Tap("BtnReturn");
            Assert.IsType<FStudent.FrmRevesionQustion>(Phone.Page);
            // The review starts at the answer chosen as Chk1, then moves on to question 8's wrong
            // answer.
            Assert.Contains("radio Chk1: (x) بلازمى", Phone.Screen);
            Phone.Tap("BtnNext");
            Assert.Contains("radio Chk2: (x) الفجوة", Phone.Screen);
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);

            // At the last answer Next finds nothing and leaves the marks of the answer shown.
            Phone.Tap("BtnNext");
            Assert.Contains("radio Chk2: (x) الفجوة", Phone.Screen);
            Assert.Equal(Color.Red, Radio("Chk2").TextColor);
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);

            Phone.Tap("BtnLast");
            Assert.Contains("radio Chk1: (x) بلازمى", Phone.Screen);
            // Previous from the last answer returns to the first one and keeps its green mark.
            Assert.Equal(Color.Green, Radio("Chk1").TextColor);
        }
    }
}
