/*
 * Handles the student sign-up page. The sign-up button checks the form and then works directly
 * against the server's SQL Server database. If the user name, email or phone already matches a
 * visible server row, it is treated as an existing account: the password must match and the row
 * must not be marked Connected yet, and then it gets marked. Otherwise a new server row is
 * inserted with a received date that fills one date with students before moving to the next, and
 * its ID is read back. Either way the account is saved to the phone's SQLite table and this page
 * is replaced by the student main page. Choosing a governorate refills the center picker from the
 * server.
 */
namespace NewTeacher.FStudent
{
    using NewTeacher.FTeacherDB.FTables;
    using Plugin.Connectivity;
    using SQLite;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class FrmStudentSinUP : ContentPage
    {
        /// <summary>
        /// Runs on the UI thread as an async void handler. Every failure after the connectivity
        /// check is caught below and reported by one generic alert, so no exception leaves the
        /// handler.
        /// </summary>
        private async void BtnSignUp_Clicked(object sender, EventArgs e)
        {
            // An Entry holds null until something is typed, so this catches fields never touched.
            // A field typed into and then emptied holds an empty string and passes this check.
            if (CmbStage.SelectedIndex == -1 || CmbGroub.SelectedIndex == -1 || CmbCenter.SelectedIndex == -1 || CmbGover.SelectedIndex == -1
                || TxtFatherPhon.Text == null || TxtConfirm.Text == null || TxtEmail.Text == null || TxtPassword.Text == null
                || TxtPhon.Text == null || TxtUserName.Text == null)
            {
                await DisplayAlert("خطأ", " برجاء تسجيل البيانات اولا", "ok");
                return;
            }
            // Length is counted in characters, not digits: 10 characters are rejected and 11 or
            // more accepted, with no further format check.
            if (TxtFatherPhon.Text.Length < 11)
            {
                await DisplayAlert("خطأ", " رقم هاتف ولى الامر غير صحيح", "ok");
                return;
            }
            if (TxtPhon.Text.Length < 11)
            {
                await DisplayAlert("خطأ", " رقم هاتف ولى الامر غير صحيح", "ok");
                return;
            }
            // The name must be at least 15 characters long, spaces included.
            if (TxtUserName.Text.Length < 15)
            {
                await DisplayAlert("خطأ", " من فضلك تأكد من تسجيل اسمك رباعى", "ok");
                return;
            }
            // Both values are trimmed, the same way as the password that is stored later.
            if (TxtConfirm.Text.Trim() != TxtPassword.Text.Trim())
            {
                await DisplayAlert("خطأ", "الرقم السرى غير متطابق", "ok");
                return;
            }
            // This only reports whether the phone has a network. An unreachable server still shows
            // up as an exception caught below.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطأ", "الهاتف غير متصل", "ok");
                return;
            }

            // Set in the catch; the alert for it is awaited after the try/catch has ended.
            bool failed = false;
            try
            {
                // These locals carry the matched server row's values from the lookup to the
                // existing-account branch. The DateTime locals all start at today, so any that no
                // query overwrites stays today.
                int serverStudentId = 0;
                string connected = "";
                string active = "";
                string studentLocal = "";
                string studentOnline = "";
                string password = "";
                DateTime today = DateTime.Now.Date;
                DateTime dateStart = DateTime.Now.Date;
                DateTime dateEnd = DateTime.Now.Date;
                DateTime lastReceived = DateTime.Now.Date;
                DateTime dateReceived = DateTime.Now.Date;
                int receivedCount = 0;
                // The phone's SQLite connection; the TblUser row is inserted through it in either
                // branch.
                SQLiteConnection localDb = App.DataBase.Connection;
                TblUser user;

                // A new SqlConnection is always Closed, so the body of the State check always
                // runs. The using closes the connection on every exit, including the return
                // inside.
                using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                        // Matches any row sharing the user name, the email or the phone number. A
                        // student who repeats only one of these values is still found.
                        SqlCommand findCommand = new SqlCommand("Select ServerStudentID,StudentUserName ,StudentEmail,StudentPhone,StudentVisible,Connected,Active,StudentOnline,StudentLocal,StudentPassword From TblServerStudent where StudentUserName=@UserName or StudentEmail=@Email or StudentPhone=@Phone", con);
                        findCommand.Parameters.AddWithValue("@UserName", TxtUserName.Text.Trim());
                        findCommand.Parameters.AddWithValue("@Email", TxtEmail.Text.Trim());
                        findCommand.Parameters.AddWithValue("@Phone", TxtPhon.Text.Trim());
                        SqlDataReader findReader = findCommand.ExecuteReader();
                        // Only rows with StudentVisible 'yes' are taken, and when several match,
                        // the last one read wins. A match on hidden rows only leaves
                        // serverStudentId at 0, which leads to the new-account branch.
                        while (findReader.Read())
                        {
                            // Waiter is stopped once for each row read, so it is left untouched
                            // when no row matches.
                            Waiter.IsRunning = false;
                            if (findReader.GetValue(4).ToString() == "yes")
                            {
                                // Columns are read by position in the select list: 0 is the ID, 5
                                // Connected, 6 Active, 7 StudentOnline, 8 StudentLocal and 9
                                // StudentPassword.
                                serverStudentId = int.Parse(findReader.GetValue(0).ToString());
                                connected = findReader.GetValue(5).ToString();
                                active = findReader.GetValue(6).ToString();
                                studentLocal = findReader.GetValue(8).ToString();
                                studentOnline = findReader.GetValue(7).ToString();
                                password = findReader.GetValue(9).ToString();
                            }
                        }

                        if (serverStudentId == 0)
                        {
                            // SQL Server allows only one open data reader per connection unless
                            // multiple active result sets are enabled, so this reader must be
                            // closed before the next command runs.
                            findReader.Close();

                            // Reads DateStart and DateEnd from the one row with ServerDateID 1. If
                            // that row is missing, both stay today.
                            SqlDataReader dateReader = new SqlCommand("Select DateStart,DateEnd From TblServerDate where ServerDateID=1", con).ExecuteReader();
                            while (dateReader.Read())
                            {
                                dateStart = DateTime.Parse(dateReader.GetValue(0).ToString());
                                dateEnd = DateTime.Parse(dateReader.GetValue(1).ToString());
                            }
                            dateReader.Close();

                            // The received date is worked out only while today is before DateEnd.
                            // On DateEnd or later, dateReceived stays today and the insert below
                            // still goes ahead.
                            if (today.Date < dateEnd.Date)
                            {
                                int lastId = 0;
                                // Takes the DateRecieved of the row with the highest ID. Hidden
                                // rows count here, unlike in the count below.
                                SqlDataReader lastReader = new SqlCommand("Select Top 1 DateRecieved,ServerStudentID From TblServerStudent order by ServerStudentID desc", con).ExecuteReader();
                                while (lastReader.Read())
                                {
                                    lastReceived = DateTime.Parse(lastReader.GetValue(0).ToString());
                                    lastId = int.Parse(lastReader.GetValue(1).ToString());
                                }
                                lastReader.Close();

                                // An empty table gives lastId 0, so the count stays 0 and the
                                // first student gets DateStart.
                                if (lastId == 0)
                                {
                                    lastReceived = dateStart;
                                }
                                else
                                {
                                    // Counts only the visible students that already hold that same
                                    // date.
                                    SqlCommand countCommand = new SqlCommand("Select Count(ServerStudentID) From TblServerStudent where StudentVisible='yes' AND DateRecieved = @DateRecieved", con);
                                    countCommand.Parameters.Add("@DateRecieved", SqlDbType.DateTime).Value = lastReceived.Date;
                                    SqlDataReader countReader = countCommand.ExecuteReader();
                                    while (countReader.Read())
                                    {
                                        receivedCount = int.Parse(countReader.GetValue(0).ToString());
                                    }
                                    countReader.Close();
                                }

                                // A date keeps taking students while its count is at most 200, so
                                // it can end up with 201. With 200 already on it, the next student
                                // still gets that date; the one after moves on.
                                if (receivedCount <= 200)
                                {
                                    dateReceived = lastReceived.Date;
                                }
                                else
                                {
                                    // A full date sends the next student one day later, or two
                                    // days later from a Thursday, so the Friday is skipped. For
                                    // example, 201 students on a Thursday make the next student's
                                    // date the following Saturday.
                                    int days = 1;
                                    // The day name follows the current culture, so Thursday is
                                    // checked under both its English and its Arabic name. In any
                                    // other culture neither name matches and the step is always
                                    // one day.
                                    string dayName = lastReceived.ToString("dddd");
                                    if (dayName == "Thursday" || dayName == "الخميس")
                                    {
                                        days = 2;
                                    }
                                    dateReceived = lastReceived.AddDays(days);
                                }
                            }

                            // Besides the form values, the new row gets fixed values: StudentID 1,
                            // Barcode '0', visible, Connected 'yes', StudentOnline 'yes',
                            // StudentLocal 'no', and the same Active text that the local user
                            // receives. ServerStudentID is not supplied, so the database fills it.
                            SqlCommand insertCommand = new SqlCommand("insert Into TblServerStudent(StudentID,StudentName,StudentPhone,ServerStageID,Barcode,StudentUserName,StudentEmail,StudentPassword,StudentVisible,Connected,Active,ServerCenterID,FatherPhone1,StudentDateAdd,DateRecieved,ServerGroupID,StudentOnline,StudentLocal)values(1,@StudentName,@StudentPhone,@StageID,'0',@UserName,@Email,@Password,'yes','yes',N'غير نشط',@CenterID,@FatherPhone,@DateTime,@daterecieved,@GroupID,'yes','no')", con);
                            insertCommand.Parameters.AddWithValue("@StudentName", TxtUserName.Text.Trim());
                            insertCommand.Parameters.AddWithValue("@StudentPhone", TxtPhon.Text.Trim());
                            // StageID, CenterID and GroubID are page fields, passed here in their
                            // string form.
                            insertCommand.Parameters.AddWithValue("@StageID", StageID.ToString());
                            insertCommand.Parameters.AddWithValue("@UserName", TxtUserName.Text.Trim());
                            insertCommand.Parameters.AddWithValue("@Email", TxtEmail.Text.Trim());
                            insertCommand.Parameters.AddWithValue("@Password", TxtPassword.Text.Trim());
                            insertCommand.Parameters.AddWithValue("@CenterID", CenterID.ToString());
                            insertCommand.Parameters.AddWithValue("@FatherPhone", TxtFatherPhon.Text.Trim());
                            insertCommand.Parameters.AddWithValue("@GroupID", GroubID.ToString());
                            // Both dates are given an explicit DateTime type: StudentDateAdd gets
                            // today and DateRecieved gets the date worked out above.
                            insertCommand.Parameters.Add("@DateTime", SqlDbType.DateTime);
                            insertCommand.Parameters["@DateTime"].Value = today;
                            insertCommand.Parameters.Add("@daterecieved", SqlDbType.DateTime);
                            insertCommand.Parameters["@daterecieved"].Value = dateReceived;
                            insertCommand.ExecuteNonQuery();

                            // Reads back the new row's ID by requiring all three values to match a
                            // visible row; the last row read wins. If nothing is read, the ID
                            // stays 0 and the local user is saved with 0.
                            SqlCommand newIdCommand = new SqlCommand("Select ServerStudentID,StudentUserName ,StudentEmail,StudentPhone,StudentVisible From TblServerStudent where StudentUserName=@UserName and StudentEmail=@Email and StudentPhone=@Phone and StudentVisible='yes'", con);
                            newIdCommand.Parameters.AddWithValue("@UserName", TxtUserName.Text.Trim());
                            newIdCommand.Parameters.AddWithValue("@Email", TxtEmail.Text.Trim());
                            newIdCommand.Parameters.AddWithValue("@Phone", TxtPhon.Text.Trim());
                            SqlDataReader newIdReader = newIdCommand.ExecuteReader();
                            while (newIdReader.Read())
                            {
                                serverStudentId = int.Parse(newIdReader.GetValue(0).ToString());
                            }
                            newIdReader.Close();

                            // The local row stores the trimmed password and the server ID. UserID
                            // is left for SQLite to assign on insert.
                            user = new TblUser();
                            user.Active = "غير نشط";
                            user.ServerUserID = serverStudentId;
                            user.StageID = StageID;
                            user.UserEmail = TxtEmail.Text.Trim();
                            user.UserName = TxtUserName.Text.Trim();
                            user.UserPassword = TxtPassword.Text.Trim();
                            user.UserPhone = TxtPhon.Text.Trim();
                            user.UserRemeber = "yes";
                            user.UserViseble = "yes";
                            localDb.Insert(user);

                            // The loading page's show and hide calls do not wait for their
                            // navigation, so the two-second delay is what keeps the page on
                            // screen.
                            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                            await Task.Delay(2000);
                            DependencyService.Get<ILodingPageService>().HideLoadingPage();
                            // Popping first removes this sign-up page, so the main page takes its
                            // place instead of sitting above it. The last two arguments match the
                            // StudentLocal 'no' and StudentOnline 'yes' just inserted.
                            await Application.Current.MainPage.Navigation.PopAsync();
                            await Application.Current.MainPage.Navigation.PushAsync(new FrmStudMain(user.ServerUserID, user.StageID, user.UserName, "غير نشط", "no", "yes"));
                            TxtConfirm.Text = TxtEmail.Text = TxtPassword.Text = TxtPhon.Text = TxtUserName.Text = string.Empty;
                            // Returning here closes the connection and skips the existing-account
                            // branch.
                            return;
                        }
                    }
                }

                // Reached with a visible server row that matched the name, email or phone. The
                // typed password is compared with that row's stored password.
                if (serverStudentId > 0)
                {
                    if (password != TxtPassword.Text.Trim())
                    {
                        await DisplayAlert("خطأ", "تأكد من الرقم السرى", "ok");
                        return;
                    }
                    // A row already marked Connected is refused. The update below sets that mark,
                    // so a second sign-up for the same row stops here.
                    if (connected == "yes")
                    {
                        await DisplayAlert("خطأ", "برجاء التواصل معنا لاعادة التفعيل", "ok");
                        return;
                    }

                    // A second connection is needed because the lookup's connection was disposed
                    // when its using block ended.
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                            SqlCommand updateCommand = new SqlCommand("UPDATE TblServerStudent SET Connected = 'yes' WHERE ServerStudentID = @ServerStudentID", con);
                            updateCommand.Parameters.AddWithValue("@ServerStudentID", serverStudentId.ToString());
                            updateCommand.ExecuteNonQuery();
                        }
                    }

                    // The local user takes Active from the server row but StageID from the page.
                    // Name, email and phone come from the form and may differ from the matched
                    // row's own values.
                    user = new TblUser();
                    user.Active = active;
                    user.ServerUserID = serverStudentId;
                    user.StageID = StageID;
                    user.UserEmail = TxtEmail.Text.Trim();
                    user.UserName = TxtUserName.Text.Trim();
                    user.UserPassword = TxtPassword.Text.Trim();
                    user.UserPhone = TxtPhon.Text.Trim();
                    user.UserRemeber = "yes";
                    user.UserViseble = "yes";
                    localDb.Insert(user);

                    await DisplayAlert("معلومة", "تم تعديل الحساب بنجاح", "ok");
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    await Task.Delay(2000);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await Application.Current.MainPage.Navigation.PopAsync();
                    // Passes the server row's Active, StudentLocal and StudentOnline values,
                    // unlike the new-account branch, which passes fixed ones.
                    await Application.Current.MainPage.Navigation.PushAsync(new FrmStudMain(user.ServerUserID, user.StageID, user.UserName, active, studentLocal, studentOnline));
                    TxtConfirm.Text = TxtEmail.Text = TxtPassword.Text = TxtPhon.Text = TxtUserName.Text = string.Empty;
                }
            }
            catch (Exception)
            {
                // Any failure in either branch ends here, whether from SQL, parsing a column or
                // navigation. Work done before the failure is not undone, so a server insert or
                // update may already be saved when the alert shows.
                failed = true;
            }
            if (failed)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }
        }

        /// <summary>
        /// Runs whenever the governorate picker changes and sets the page field goverID.
        /// </summary>
        private async void CmbGover_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool failed = false;
            try
            {
                // SelectedIndex -1 means the selection was cleared; the center list is then left
                // as it is.
                if (CmbGover.SelectedIndex > -1)
                {
                    CmbCenter.Items.Clear();
                    string governorate = CmbGover.SelectedItem.ToString();
                    using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (con.State == ConnectionState.Closed)
                        {
                            con.Open();
                            // Finds the governorate's ID by its displayed name. If several rows
                            // share the name, the last one read wins.
                            SqlCommand goverCommand = new SqlCommand("Select ServerGovernorateID,Governorate From TblServerGovernorate where Governorate=@Governorate", con);
                            goverCommand.Parameters.AddWithValue("@Governorate", governorate);
                            SqlDataReader goverReader = goverCommand.ExecuteReader();
                            while (goverReader.Read())
                            {
                                goverID = int.Parse(goverReader.GetValue(0).ToString());
                            }
                            goverReader.Close();

                            if (goverID > 0)
                            {
                                // Only center names are added, sorted by name. A choice is tied
                                // back to a row of this query only by its position in the picker.
                                SqlCommand centerCommand = new SqlCommand("Select ServerCenterID ,Center From TblServerCenter where ServerGovernorateID=@ServerGovernorateID ORDER BY  Center", con);
                                centerCommand.Parameters.AddWithValue("@ServerGovernorateID", goverID.ToString());
                                SqlDataReader centerReader = centerCommand.ExecuteReader();
                                while (centerReader.Read())
                                {
                                    CmbCenter.Items.Add(centerReader.GetValue(1).ToString());
                                }
                                centerReader.Close();
                            }
                            con.Close();
                            // Preselects the first center in name order.
                            CmbCenter.SelectedIndex = 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
                failed = true;
            }
            if (failed)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
            }
        }
    }
}
