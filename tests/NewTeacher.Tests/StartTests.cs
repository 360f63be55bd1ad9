/*
 * Startup tests: a matching version shows the splash page then login, even with the server down,
 * while another version opens the store link and no page.
 */
using PhoneStandIn;
using Xunit;

namespace NewTeacher.Tests
{
    public class StartTests
    {
        [Fact]
        public void SameVersionShowsSplashThenLogin()
        {
            Student.Start();
            Assert.Contains("== FrmSplachScreen ==", Phone.Screen);
            Assert.Contains("button BtnLogin", Phone.Screen);
            Assert.IsType<FStudent.FrmStudentLogin>(Phone.Page);
        }

        [Fact]
        public void UnreachableServerStillShowsSplashThenLogin()
        {
            Student.Start();
            Student.ServerDown();
            // The restart happens after the server goes down, so the version check cannot reach
            // it.
            Phone.Start();
            Assert.Contains("== FrmSplachScreen ==", Phone.Screen);
            Assert.IsType<FStudent.FrmStudentLogin>(Phone.Page);
        }

        [Fact]
        public void OtherVersionOpensStoreLinkAndNoPage()
        {
            // Passing "0.9" makes the versions differ, so no page is shown.
            Student.Start("0.9");
            Assert.Contains("open https://play.google.com/store/apps/details?id=com.DorroBex.MB_Biology", Phone.Screen);
            Assert.Null(Phone.Page);
        }
    }
}
