/*
 * Loads one student's profile into entry fields and two pickers, lets the user choose a
 * governorate and center, and writes the edited details back to the database. The constructor
 * stores the IDs, fills the governorate picker, then reads the student row, so the saved
 * governorate and center names can match picker items. Changing the governorate reloads the
 * centers for that governorate's ID, and changing the center looks up the ID that the save button
 * writes. Each database step opens its own SqlConnection from DBConnection.ConnectionString and
 * reports failures through DisplayAlert instead of throwing.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmSudProfile : ContentPage
    {
        /// <summary>
        /// Key of the student row; Load filters by it and the UPDATE in BtnLogin_Clicked targets
        /// it.
        /// </summary>
        int GlobalStudID;
        int GlobalStageID;
        /// <summary>
        /// Set by CmbGover_SelectedIndexChanged from the governorate lookup; a value of 0 means no
        /// governorate ID has been found, and centers are then not loaded.
        /// </summary>
        int goverID = 0;
        int CenterID = 0;
        int GroubID = 0;
        int GroubCount = 0;
        public FrmSudProfile(int StudID,int StagID)
        {
            InitializeComponent();
            this.GlobalStudID = StudID;
            this.GlobalStageID = StagID;
            // Governorate names must already be in CmbGover.Items before Load assigns
            // SelectedItem, so this call comes first.
            SelectSGover();
            SelectGroub();
            Load();
        }
        string type = "yes";
        /// <summary>
        /// Fields are read by ordinal, matching the SELECT list: 1 name, 2 phone, 5 email, 6
        /// password, 7 governorate, 8 center, 9 father phone, so reordering the query shifts every
        /// index. If no row matches, the controls keep their current values.
        /// </summary>
        async void Load()
        {
            try
            {
                string cs = DBConnection.ConnectionString;

                using (var conn = new SqlConnection(cs))
                {

                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        string qur;
                        qur = "Select ServerStudentID,StudentName,StudentPhone,StageName,StudentUserName,StudentEmail,StudentPassword,Governorate,Center,FatherPhone1,ServerGroupID From VWServerStudent" +
                            " where " +
                           " ServerStudentID=@StudID";
                        var cmd = new SqlCommand(qur, conn);
                        cmd.Parameters.AddWithValue("@StudID", GlobalStudID);
                        SqlDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            TxtEmail.Text = rdr.GetValue(5).ToString();
                            TxtFatherPhon.Text = rdr.GetValue(9).ToString();
                            TxtPassword.Text = rdr.GetValue(6).ToString();
                            // The stored password also fills the confirm box, so the match check
                            // on save passes unless the user edits one of them.
                            TxtConfirm.Text = rdr.GetValue(6).ToString();
                            TxtPhon.Text = rdr.GetValue(2).ToString();
                            TxtUserName.Text = rdr.GetValue(1).ToString();
                            // Governorate and center are selected by their display names, not by
                            // ID.
                            CmbGover.SelectedItem = rdr.GetValue(7).ToString();
                            CmbCenter.SelectedItem = rdr.GetValue(8).ToString();
                           
                        }
                        rdr.Close();
                        conn.Close();
                    }
                }

            }
            catch (Exception Ex)
            {
                // The alert text includes the full exception, stack trace included.
                await DisplayAlert("Error", "Not Select Stage" + Ex.ToString(), "ok");


            }
        }
        /// <summary>
        /// Only the Governorate names (column 1) go into the picker, in alphabetical order; the ID
        /// column is ignored, so later code looks the ID up again by name.
        /// </summary>
        async void SelectSGover()
        {
            try
            {
                string cs = DBConnection.ConnectionString;

                using (var conn = new SqlConnection(cs))
                {

                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                        string qur;
                        qur = "Select ServerGovernorateID,Governorate From TblServerGovernorate ORDER BY Governorate";
                        SqlDataReader rdr = new SqlCommand(qur, conn).ExecuteReader();
                        while (rdr.Read())
                        {
                            CmbGover.Items.Add(rdr.GetValue(1).ToString());
                        }
                        // Preselects the first governorate so a picker is never left empty-handed
                        // when the table has rows.
                        CmbGover.SelectedIndex = 0;
                        conn.Close();
                    }
                }

            }
            catch (Exception Ex)
            {
                await DisplayAlert("Error", "Not Select Stage" + Ex.ToString(), "ok");


            }
        }
        async void SelectGroub()
        {

        }
        /// <summary>
        /// Rebuilds the center list for the chosen governorate in two queries on one connection:
        /// name to ServerGovernorateID, then that ID to its centers.
        /// </summary>
        async private void CmbGover_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 after the form is reset on save, and nothing is loaded then.
                if (CmbGover.SelectedIndex > -1)
                {
                    // Old centers are cleared first so the list holds only the current
                    // governorate's centers.
                    CmbCenter.Items.Clear();
                    var selectedGover = CmbGover.SelectedItem.ToString();
                    string cs = DBConnection.ConnectionString;

                    using (var conn = new SqlConnection(cs))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            SqlDataReader rdr;
                            var goverCmd = new SqlCommand("Select ServerGovernorateID,Governorate From TblServerGovernorate" +
                               "  where Governorate=@Governorate", conn);
                            goverCmd.Parameters.AddWithValue("@Governorate", selectedGover);
                            rdr = goverCmd.ExecuteReader();
                            while (rdr.Read())
                            {
                              // With several rows of the same name, the last row read decides
                              // goverID; with none, goverID keeps whatever it held before.
                              goverID = int.Parse( rdr.GetValue(0).ToString());
                            }
                                // The first reader must be closed before the second command runs
                                // on the same connection.
                                rdr.Close();
                            
                               if (goverID > 0)
                            {
                                var centerCmd = new SqlCommand("Select ServerCenterID ,Center From TblServerCenter" +
                               " where ServerGovernorateID=@GoverID ORDER BY  Center", conn);
                                centerCmd.Parameters.AddWithValue("@GoverID", goverID);
                                rdr = centerCmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    CmbCenter.Items.Add(rdr.GetValue(1).ToString());
                                }

                                rdr.Close();
                            }
                       
                           
                            conn.Close();
                            // Preselects the first center in the rebuilt list.
                            CmbCenter.SelectedIndex = 0;
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Unlike Load, this alert shows a fixed message without exception details.
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");

            }

        }
        /// <summary>
        /// Turns the chosen center name into its ServerCenterID; the query filters by name only,
        /// across all governorates, so with several rows the last one read sets CenterID.
        /// </summary>
        async private void CmbCenter_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (CmbCenter.SelectedIndex > -1)
                {
                    
                    var selectedCenter = CmbCenter.SelectedItem.ToString();
                    string cs = DBConnection.ConnectionString;

                    using (var conn = new SqlConnection(cs))
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                            SqlDataReader rdr;
                            var cmd = new SqlCommand("Select ServerCenterID ,Center From TblServerCenter" +
                               "  where Center=@Center", conn);
                            cmd.Parameters.AddWithValue("@Center", selectedCenter);
                            rdr = cmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                CenterID = int.Parse(rdr.GetValue(0).ToString());
                            }
                            rdr.Close();
                            conn.Close();
                        }
                    }
                }

            }
            catch (Exception)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");

            }

        }
        async private void CmbStage_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }
        private void CmbGroub_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Any edit to the confirm box clears the mismatch label, so a message left from a previous
        /// check disappears; a null password also empties the confirm box.
        /// </summary>
        private void TxtConfirm_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TxtPassword.Text == null) { TxtConfirm.Text = null; }
            lblAlert.Text = null;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure: every picker and field set (only null
        /// counts as missing, not empty), father phone and phone each at least 11 characters, name
        /// at least 15 characters, trimmed confirm equal to trimmed password; then the user must
        /// confirm before the UPDATE. Example: a 10-character phone such as 0123456789 stops at the
        /// second check.
        /// </summary>
        async private void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {

                if (CmbCenter.SelectedIndex == -1 || CmbGover.SelectedIndex == -1 ||
                    TxtFatherPhon.Text == null ||
                    TxtConfirm.Text == null || TxtEmail.Text == null || TxtPassword.Text == null || TxtPhon.Text == null || TxtUserName.Text == null)
                { await DisplayAlert("خطأ", " برجاء تسجيل البيانات اولا", "ok"); }
                else
                {
                    if (TxtFatherPhon.Text.Length < 11)
                    {
                        await DisplayAlert("خطأ", " رقم هاتف ولى الامر غير صحيح", "ok");
                    }
                    else if (TxtPhon.Text.Length < 11)
                    {
                        await DisplayAlert("خطأ", " رقم هاتف ولى الامر غير صحيح", "ok");
                    }
                    else if (TxtUserName.Text.Length < 15)
                    {
                        await DisplayAlert("خطأ", " من فضلك تأكد من تسجيل اسمك رباعى", "ok");
                    }
                    else if (TxtConfirm.Text.Trim() != TxtPassword.Text.Trim())
                    {
                        await DisplayAlert("خطأ", "الرقم السرى غير متطابق", "ok");
                    }
                    else
                    {
                        bool answer = await DisplayAlert("سؤال", "هل تريد حفظ التعديل", "نعم", "لا");

                        if (answer)
                        {
                            string cs = DBConnection.ConnectionString;

                            using (var conn = new SqlConnection(cs))
                            {
                                if (conn.State == System.Data.ConnectionState.Closed)
                                {
                                    conn.Open();
                                    // Only name, phone, center, user name, email, password and
                                    // father phone are written; the governorate is not stored
                                    // directly but follows from the center ID.
                                    var cmd = new SqlCommand("UPDATE TblServerStudent SET " +
                                        "StudentName = @StudentName," +
                                        "StudentPhone = @StudentPhone," +
                                        "ServerCenterID = @CenterID," +
                                        "StudentUserName= @StudentUserName," +
                                        "StudentEmail= @StudentEmail," +
                                        "StudentPassword=@StudentPassword," +
                                        "FatherPhone1=@FatherPhone1" +
                                        " WHERE ServerStudentID = @StudID", conn);
                                    // The same trimmed name text fills both StudentName and
                                    // StudentUserName.
                                    cmd.Parameters.AddWithValue("@StudentName", TxtUserName.Text.Trim());
                                    cmd.Parameters.AddWithValue("@StudentPhone", TxtPhon.Text.Trim());
                                    // CenterID comes from the most recent CmbCenter selection, not
                                    // from the row Load read.
                                    cmd.Parameters.AddWithValue("@CenterID", CenterID);
                                    cmd.Parameters.AddWithValue("@StudentUserName", TxtUserName.Text.Trim());
                                    cmd.Parameters.AddWithValue("@StudentEmail", TxtEmail.Text.Trim());
                                    cmd.Parameters.AddWithValue("@StudentPassword", TxtPassword.Text.Trim());
                                    cmd.Parameters.AddWithValue("@FatherPhone1", TxtFatherPhon.Text.Trim());
                                    cmd.Parameters.AddWithValue("@StudID", GlobalStudID);
                                    cmd.ExecuteNonQuery();
                                    conn.Close();
                                }
                            }
                            // The success alert and the reset follow only after ExecuteNonQuery
                            // returned without throwing.
                            await DisplayAlert("معلومة", "تم التعديل  بنجاح", "ok");
                            // Resetting the pickers to -1 hits the -1 guards in both
                            // SelectedIndexChanged handlers; after this, pressing save again stops
                            // at the first check because no picker is selected.
                            CmbGover.SelectedIndex = -1;
                            CmbCenter.SelectedIndex = -1;
                            TxtFatherPhon.Text = "";
                            TxtConfirm.Text = "";
                            TxtEmail.Text = "";
                            TxtPassword.Text = "";
                            TxtPhon.Text = "";
                           
                            TxtUserName.Text = "";
                        }
                    }
                }
               
            }
            catch (Exception )
            {
                await DisplayAlert("Error", "خطأ فى الاتصال", "ok");
            }

        }

        /// <summary>
        /// Compares trimmed texts when the confirm entry is completed. Example: password "abc " and
        /// confirm "abc" match after trimming, so no alert is shown.
        /// </summary>
        private void TxtConfirm_Completed(object sender, EventArgs e)
        {
            try
            {
                if (TxtPassword.Text?.Trim() == null) { TxtConfirm.Text = null; }
                else { if (TxtConfirm.Text?.Trim() != TxtPassword.Text.Trim()) { lblAlert.Text = "الرقم السرى غير متطابق"; } }
                // Runs after the comparison, so an empty or blank confirm box never leaves a
                // mismatch message showing.
                if (string.IsNullOrEmpty(TxtConfirm.Text?.Trim())) { lblAlert.Text = null; }
            }
            catch (Exception)
            {
                // On any exception the only recovery is clearing the confirm box when the password
                // is null.
                if (TxtPassword.Text?.Trim() == null) { TxtConfirm.Text = null; }
            }
        }
    }
}
