/*
 * Tests for starting the app, logging in and signing up. Each test starts at the login page, or
 * restarts with `Phone.Start`, and drives the login or sign-up form. It then checks the page
 * reached, the server student row, and whether the app kept the user locally in `TblUser`.
 * Deleting the local `TblUser` rows before a restart makes the app show the login page again.
 */
using System.Linq;
using NewTeacher.FTeacherDB.FTables;
using PhoneStandIn;
using Xamarin.Essentials;
using Xunit;

namespace NewTeacher.Tests
{
    public class SignInTests
    {
        const string Inactive = "غير نشط";

        // Fills the sign-up page: Cairo, Nasr City, second stage, its first group, then the typed fields.
        static void SignUp(string name = "محمود سامى عبد الله", string phone = "01098765432", string password = "654321")
        {
            Phone.Pick("CmbGover", 1);
            Phone.Pick("CmbCenter", 1);
            Phone.Pick("CmbStage", 1);
            Phone.Pick("CmbGroub", 0);
            Phone.Type("TxtUserName", name);
            Phone.Type("TxtEmail", "mahmoud@example.com");
            Phone.Type("TxtPhon", phone);
            Phone.Type("TxtFatherPhon", "01198765432");
            Phone.Type("TxtPassword", password);
            Phone.Type("TxtConfirm", password);
            Phone.Tap("BtnLogin");
        }

        /// <summary>
        /// True when the local `TblUser` table has a row for that server id with UserViseble "yes",
        /// meaning the app kept the login.
        /// </summary>
        static bool Remembered(int id) => App.DataBase.Connection.Table<TblUser>().ToList().Any(u => u.ServerUserID == id && u.UserViseble == "yes");

        [Fact]
        public void RememberedStudentOpensMainPageAndRecordsVersion()
        {
            Student.LogIn();
            // Clearing Vergion lets the restart show that the running version gets written back.
            Student.Sql("UPDATE TblServerStudent SET Active=@Active, Vergion=NULL WHERE ServerStudentID=@ID", ("@Active", Inactive), ("@ID", 1));
            // The kept login skips the login page and opens the main page directly.
            Phone.Start();
            Assert.IsType<FStudent.FrmStudMain>(Phone.Page);
            Assert.Contains("label lblUser: مرحبا بك / احمد محمد علي حسن", Phone.Screen);
            Assert.Contains("button BtnPay", Phone.Screen);
            Assert.Equal(VersionTracking.CurrentVersion, Student.Sql("SELECT Vergion FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 1)));
        }

        [Fact]
        public void LogInOpensMainPageByTheStudentsFlags()
        {
            Student.Start();
            Student.Sql("UPDATE TblServerStudent SET Active=@Active WHERE ServerStudentID=@ID", ("@Active", Inactive), ("@ID", 1));
            // Logging in by email works here, while the other tests use the phone number.
            Phone.Type("TxtUser", "ahmed@example.com");
            Phone.Type("TxtPassword", "123456");
            Phone.Tap("BtnLogin");
            Assert.IsType<FStudent.FrmStudMain>(Phone.Page);
            Assert.Contains("button BtnPay", Phone.Screen);
            Assert.Contains("imagebutton BtnStudentVidew [off]", Phone.Screen);
            // A successful login sets Connected to "yes" on the server row.
            Assert.Equal("yes", Student.Sql("SELECT Connected FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 1)));
            Assert.True(Remembered(1));
            // With an inactive account the lectures tab is off, and selecting it throws.
            Assert.Equal("tab 1 is off", Assert.Throws<System.InvalidOperationException>(() => Phone.Tab(1)).Message);
        }

        [Fact]
        public void WrongPasswordUnknownOrConnectedIsRefused()
        {
            Student.Start();
            Phone.Type("TxtUser", "01012345678");
            Phone.Type("TxtPassword", "111111");
            Phone.Tap("BtnLogin");
            Assert.Contains("label lblAlert: تأكد من الرقم السرى", Phone.Screen);
            // The password stays wrong here, but the unknown number gets the account alert
            // instead.
            Phone.Type("TxtUser", "01000000000");
            Phone.Tap("BtnLogin");
            Assert.Contains("label lblAlert: تأكد من الحساب", Phone.Screen);
            Student.Sql("UPDATE TblServerStudent SET Connected=@Yes WHERE ServerStudentID=@ID", ("@Yes", "yes"), ("@ID", 1));
            Phone.Type("TxtUser", "01012345678");
            Phone.Type("TxtPassword", "123456");
            Phone.Tap("BtnLogin");
            Assert.Contains("label lblAlert: برجاء التواصل معنا لاعادة التفعيل", Phone.Screen);
            // A connected account is refused, and the user stays on the login page without being
            // kept locally.
            Assert.IsType<FStudent.FrmStudentLogin>(Phone.Page);
            Assert.False(Remembered(1));
        }

        [Fact]
        public void SignUpMakesAnInactiveStudentAndOpensTheLockedMainPage()
        {
            Student.Start();
            // A group of the same name and stage at another centre.
            Student.Sql("INSERT INTO TblServerGroupID VALUES (5, @Name, @Yes, 2, 2, 3, 30)", ("@Name", "مجموعة الأحد 4 م"), ("@Yes", "yes"));
            Phone.Tap("BtnSignUP");
            Phone.Pick("CmbGover", 1);
            Assert.Contains("picker CmbCenter: 0 المعادى | 1 مدينة نصر (chosen: 0 المعادى)", Phone.Screen);
            Phone.Pick("CmbStage", 1);
            // The stage has no group at the first centre, so the group picker is empty with
            // nothing chosen.
            Assert.Contains("picker CmbGroub:  (chosen: none)", Phone.Screen);
            Phone.Pick("CmbCenter", 1);
            // At the second centre only one group is listed, so the copy at the other centre is
            // left out.
            Assert.Contains("picker CmbGroub: 0 مجموعة الأحد 4 م (chosen: none)", Phone.Screen);
            SignUp();
            Assert.IsType<FStudent.FrmStudMain>(Phone.Page);
            Assert.Contains("label lblUser: مرحبا بك / محمود سامى عبد الله", Phone.Screen);
            Assert.Contains("button BtnPay", Phone.Screen);
            Assert.Contains("imagebutton BtnStudentVidew [off]", Phone.Screen);
            // Every tab except the main one is off for the new inactive student.
            Assert.Contains("tabs: 0 الرئيسية * | 1 المحاضرات [off] | 2 الامتحانات [off] | 3 الاسئلة [off]\n", Phone.Screen);
            // The new student gets id 2, and group row 0 at centre 1 is stored as ServerGroupID 3.
            Assert.Equal(Inactive, Student.Sql("SELECT Active FROM TblServerStudent WHERE ServerStudentID=@ID AND StudentPhone=@Phone AND ServerStageID=@Stage AND ServerCenterID=@Center AND ServerGroupID=@Group",
                ("@ID", 2), ("@Phone", "01098765432"), ("@Stage", 2), ("@Center", 1), ("@Group", 3)));
            Assert.True(Remembered(2));
        }

        [Fact]
        public void SigningUpAgainUpdatesUnlessConnected()
        {
            Student.Start();
            Phone.Tap("BtnSignUP");
            SignUp();
            Student.Sql("UPDATE TblServerStudent SET Connected=@No WHERE ServerStudentID=@ID", ("@No", "no"), ("@ID", 2));
            // Removing the local user makes the restart show the login page rather than the main
            // page.
            App.DataBase.Connection.DeleteAll<TblUser>();
            Phone.Start();
            Phone.Tap("BtnSignUP");
            SignUp(password: "111111");
            Assert.Contains("alert: خطأ: تأكد من الرقم السرى", Phone.Screen);
            // Signing up again with the same phone and a different password is refused, and
            // Connected stays "no".
            Assert.Equal("no", Student.Sql("SELECT Connected FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 2)));
            SignUp();
            Assert.Contains("alert: معلومة: تم تعديل الحساب بنجاح", Phone.Screen);
            Assert.IsType<FStudent.FrmStudMain>(Phone.Page);
            Assert.Equal("yes", Student.Sql("SELECT Connected FROM TblServerStudent WHERE ServerStudentID=@ID", ("@ID", 2)));
            // The matching sign-up updates the existing row, so the student count stays at 2.
            Assert.Equal("2", Student.Sql("SELECT Count(*) FROM TblServerStudent"));
            App.DataBase.Connection.DeleteAll<TblUser>();
            Phone.Start();
            Phone.Tap("BtnSignUP");
            SignUp();
            Assert.Contains("alert: خطأ: برجاء التواصل معنا لاعادة التفعيل", Phone.Screen);
            // Once Connected is "yes", signing up again is refused and the user stays on the
            // sign-up page.
            Assert.IsType<FStudent.FrmStudentSinUP>(Phone.Page);
        }

        [Fact]
        public void EmptyFieldShortPhoneOrShortNameIsRefused()
        {
            Student.Start();
            Phone.Tap("BtnSignUP");
            Phone.Tap("BtnLogin");
            Assert.Contains("alert: خطأ:  برجاء تسجيل البيانات اولا", Phone.Screen);
            SignUp(phone: "0109876");
            Assert.Contains("alert: خطأ:  رقم هاتف ولى الامر غير صحيح", Phone.Screen);
            SignUp(name: "محمود سامى");
            Assert.Contains("alert: خطأ:  من فضلك تأكد من تسجيل اسمك رباعى", Phone.Screen);
            // None of the three refused attempts added a student row.
            Assert.Equal("1", Student.Sql("SELECT Count(*) FROM TblServerStudent"));
        }
    }
}
