/*
 * Student sign-up page: it fills cascading pickers from SQL Server and inserts a new TblStudent
 * row. Each picker holds display names only, so choosing an item runs a name lookup that stores
 * the matching ID in a shared field. The pickers chain as governorate, then center (goverID), then
 * groups (CenterID and StageID), then a group (GroubID and the seats left in GroubCount).
 * BtnLogin_Clicked reads those fields when it inserts, so it uses whatever the last selections
 * stored. Every query and the insert filter or write on the visibility value held in type.
 */
using MagicGradients;
using System;
using System.Data.SqlClient;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentSinUP : ContentPage
    {
        /// <summary>
        /// IDs resolved from the pickers' selected names, plus the free places left in the chosen
        /// group; all start at 0 until a lookup sets them.
        /// </summary>
        int StageID, goverID, CenterID, GroubID, GroubCount;
       /// <summary>
       /// Matched against every Visible column in the queries and written as StduentVisible on
       /// insert, so only rows flagged with this value ever appear.
       /// </summary>
       string  type = "yes";
        public FrmStudentSinUP()
        {
            // InitializeComponent must run first so the named pickers and entries exist before
            // LoadGover and LoadStage run.
            InitializeComponent();
            LoadGover();
            LoadStage();
        }
        /// <summary>
        /// Opens its own connection and adds every visible governorate name to CmbGover; any
        /// failure is caught and shown as a connection alert.
        /// </summary>
        async void SelectSGover()
        {
            try
            {



                using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (Con.State == System.Data.ConnectionState.Closed)
                        Con.Open();
                    // Only column 1, the name, reaches the picker; the ID is looked up again by
                    // name when an item is chosen.
                    SqlCommand CmdSGover = new SqlCommand("Select S_GoverID ,S_GovernorateName,GovernmentVisible From TblSGovernorate where GovernmentVisible=@type", Con);
                    CmdSGover.Parameters.AddWithValue("@type", type);
                    SqlDataReader DRSGover = CmdSGover.ExecuteReader();
                    while (DRSGover.Read())
                        CmbGover.Items.Add(DRSGover.GetValue(1).ToString());
                    DRSGover.Close();
                    Con.Close();
                }



            }
            catch (Exception ex)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }


        }
        /// <summary>
        /// Clears and refills CmbStage with visible stage names. It has no try/catch, so an open or
        /// query failure is not turned into an alert here.
        /// </summary>
        async void SelectStage()
        {
            CmbStage.Items.Clear();
            using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
            {
                if (Con.State == System.Data.ConnectionState.Closed)
                    Con.Open();
                SqlCommand CmdStage = new SqlCommand("Select StageID ,StageName,StageVisible,LevelOfStudy From TblStages where StageVisible=@type", Con);
                CmdStage.Parameters.AddWithValue("@type", type);
                SqlDataReader DRStage = CmdStage.ExecuteReader();
                while (DRStage.Read())
                    CmbStage.Items.Add(DRStage.GetValue(1).ToString());
                DRStage.Close();
                Con.Close();
            }
        }
        /// <summary>
        /// Resolves StageID from the chosen stage name, then refills CmbGroub with groups for that
        /// stage and the current CenterID.
        /// </summary>
        async void CmbStage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbStage.SelectedIndex > -1)
            {
                try
                {
                    // Cleared before the query so groups from an earlier stage or center never
                    // stay in the list.
                    CmbGroub.Items.Clear();
                    string StageN = CmbStage.SelectedItem.ToString();
                    using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (Con.State == System.Data.ConnectionState.Closed)
                            Con.Open();

                        SqlCommand CmdStage1 = new SqlCommand("Select StageID,StageName From TblStages where StageName=@StageName and StageVisible=@type", Con);
                        CmdStage1.Parameters.AddWithValue("@StageName", StageN);
                        CmdStage1.Parameters.AddWithValue("@type", type);
                        SqlDataReader DRStage1 = CmdStage1.ExecuteReader();
                        // If several rows share the name, the last row's ID wins; if none match,
                        // StageID keeps its previous value.
                        while (DRStage1.Read())
                            StageID = int.Parse(DRStage1.GetValue(0).ToString());
                        DRStage1.Close();

                       

                        // CenterID may still be 0 if no center has been picked yet.
                        // CmbCenter_SelectedIndexChanged rebuilds this same list, so the later of
                        // the two selections decides the groups shown.
                        SqlCommand CmdCmbGroup = new SqlCommand("Select ServerGroupID,GroupName,GroupVisible from TblServerGroupID where  StageID=@StageID and GroupVisible=@type and CenterID=@CenterID", Con);
                        CmdCmbGroup.Parameters.AddWithValue("@StageID", StageID);
                        CmdCmbGroup.Parameters.AddWithValue("@CenterID", CenterID);
                        CmdCmbGroup.Parameters.AddWithValue("@type", type);
                        SqlDataReader DRCmbGroup = CmdCmbGroup.ExecuteReader();
                        while (DRCmbGroup.Read())
                            CmbGroub.Items.Add(DRCmbGroup.GetValue(1).ToString());
                        DRCmbGroup.Close();
                        Con.Close();

                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");

                }
            }
            else
            {
                // Reached when the selection is cleared, so nothing is queried.
                CmbStage.SelectedIndex = -1;
            }

        }

        /// <summary>
        /// Looks up the chosen group's ID and capacity, then subtracts one for each visible student
        /// already in it. The result lets BtnLogin_Clicked refuse a full group.
        /// </summary>
        private void CmbGroub_SelectedIndexChanged(object sender, EventArgs e)
        {


            try
            {
                if (CmbGroub.SelectedIndex > -1)
                {
                    string GRubN = CmbGroub.SelectedItem.ToString();


                    using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (Con.State == System.Data.ConnectionState.Closed)
                            Con.Open();
                        // Column 3 is the capacity and column 0 the ID; the match needs the group
                        // name plus the stored StageID and CenterID.
                        SqlCommand CmdGrubID = new SqlCommand("Select ServerGroupID ,GroupName,GroupVisible,ServerGroupCount From TblServerGroupID where GroupName=@GroupName and GroupVisible=@type and ServerStageID=@StageID and CenterID=@CenterID", Con);
                        CmdGrubID.Parameters.AddWithValue("@GroupName", GRubN);
                        CmdGrubID.Parameters.AddWithValue("@StageID", StageID);
                        CmdGrubID.Parameters.AddWithValue("@CenterID", CenterID);
                        CmdGrubID.Parameters.AddWithValue("@type", type);
                        SqlDataReader DRGrubID = CmdGrubID.ExecuteReader();
                        // With duplicate names the last row sets both values. With no match
                        // GroubCount and GroubID keep whatever an earlier selection left.
                        while (DRGrubID.Read())
                        {
                            GroubCount = int.Parse( DRGrubID.GetValue(3).ToString());
                            GroubID = int.Parse(DRGrubID.GetValue(0).ToString()); 
                            
                        }
                        DRGrubID.Close();
                        // Only row count matters here; each returned row stands for one visible
                        // student already in the group.
                        SqlCommand CmdGrubCount = new SqlCommand("Select ServerGroupID  From TblStudent where ServerGroupID=@ServerGroupID and StduentVisible=@type", Con);
                        CmdGrubCount.Parameters.AddWithValue("@ServerGroupID", GroubID);
                        CmdGrubCount.Parameters.AddWithValue("@type", type);
                        SqlDataReader DRGrubCount = CmdGrubCount.ExecuteReader();
                        // Worked example: capacity 30 and 28 student rows leave GroubCount at 2,
                        // so sign-up is allowed; 30 rows leave 0 and the button shows the
                        // group-full alert.
                        while (DRGrubCount.Read())
                            GroubCount --;
                        DRGrubCount.Close();
                        Con.Close();
                    }

            }
            else
            {

                CmbGroub.SelectedIndex = -1;
            }
        }
            catch (Exception )
            {
                // Any lookup or parse failure silently clears the group selection, which later
                // makes BtnLogin_Clicked's required-field check fail.
                CmbGroub.SelectedIndex = -1;
            }
    }

        /// <summary>
        /// Clears the mismatch message on every keystroke and empties the confirm box while no
        /// password has been entered.
        /// </summary>
        private void TxtConfirm_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TxtPassword.Text == null)
            {
                TxtConfirm.Text = null;
            }
            lblAlert.Text= null;

        }

        /// <summary>
        /// Validates the form, checks the passwords match and the group has room, then inserts the
        /// student using the IDs stored by the picker handlers.
        /// </summary>
        async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Entries are tested for null only, so a box holding just spaces passes this check
                // and is inserted as an empty string after Trim.
                if (TxtUserName.Text != null && TxtEmail.Text != null && TxtPassword.Text != null && TxtConfirm.Text != null && CmbGroub.SelectedIndex>-1 && TxtFatherPhon.Text!=null && TxtPhon.Text!=null)
                {
                    // Both sides are trimmed, and the trimmed password is what gets stored, so
                    // leading or trailing spaces never matter.
                    if (TxtConfirm.Text.Trim() == TxtPassword.Text.Trim())
                    {
                        // GroubCount comes from the last group selection; if no group lookup
                        // succeeded it is still 0 and the insert is refused.
                        if (GroubCount>0)
                        {
                     Waiter.IsRunning = true;

                        using (SqlConnection Con=new SqlConnection(DBConnection.ConnectionString))
                        {
                            if (Con.State==System.Data.ConnectionState.Closed)
                                Con.Open();
                            // Stores goverID, StageID, CenterID and GroubID as they stand, so a
                            // picker later cleared leaves its earlier ID in place.
                            SqlCommand CmdInsert = new SqlCommand("Insert Into TblStudent(StudentName,StudentEmail,StudentPhon,StudentParentPhon,StudentPassword,ServerGroupID,StduentVisible,StageID,S_GoverID,CenterID) values (@StudentName,@StudentEmail,@StudentPhon,@StudentParentPhon,@StudentPassword,@ServerGroupID,@StduentVisible,@StageID,@S_GoverID,@CenterID)", Con);
                            CmdInsert.Parameters.AddWithValue("@StudentName", TxtUserName.Text.Trim());
                            CmdInsert.Parameters.AddWithValue("@StudentEmail", TxtEmail.Text.Trim());
                            CmdInsert.Parameters.AddWithValue("@StudentPhon", TxtPhon.Text.Trim());
                            CmdInsert.Parameters.AddWithValue("@StudentParentPhon", TxtFatherPhon.Text.Trim());
                            CmdInsert.Parameters.AddWithValue("@StudentPassword", TxtPassword.Text.Trim());
                            CmdInsert.Parameters.AddWithValue("@ServerGroupID", GroubID);
                            CmdInsert.Parameters.AddWithValue("@StduentVisible", type);
                            CmdInsert.Parameters.AddWithValue("@StageID", StageID);
                            CmdInsert.Parameters.AddWithValue("@S_GoverID", goverID);
                            CmdInsert.Parameters.AddWithValue("@CenterID", CenterID);
                            CmdInsert.ExecuteNonQuery();


                            Con.Close();
                        }
                            // Runs only after ExecuteNonQuery returns; if the insert throws, the
                            // catch below stops the spinner and shows an error instead.
                            Application.Current.MainPage = new NewTeacher.FStudent.FrmStudentLogin();
                            Waiter.IsRunning = false;

                            await DisplayAlert("ناجح", "تم الاشتراك بنجاح", "نعم");
                        }
                        else
                        {
                            // Shown when GroubCount is 0 or below, asking the user to choose
                            // another group.
                            await DisplayAlert("خطأ", "نأسف لقد تم اكتمال العدد من قبل أختر جروب أخر", "نعم");
                        }

                    }
                    else
                    {
                        // A password mismatch is reported inline in lblAlert instead of as a
                        // popup.
                        lblAlert.Text = "الرقم السرى غير متطابق";
                        
                    }

                }
                else
                {
                    // Shown when any required entry is null or no group is selected.
                    await DisplayAlert("خطأ", "من فضلك أدخل بيانات صحيحة", "نعم");
                    
                }

            }
            catch (Exception )
            {
                // Stops the spinner, since an exception from the insert skips the line that
                // normally resets it.
                Waiter.IsRunning = false;

                await DisplayAlert("خطأ", "من فضلك أدخل بيانات صحيحة", "نعم");
                


            }

        }

        /// <summary>
        /// When the confirm entry is finished, it shows the mismatch message or clears it, and
        /// empties the confirm box when there is no password.
        /// </summary>
        private void TxtConfirm_Completed(object sender, EventArgs e)
        {
            try
            {
                if (TxtPassword.Text == null)
                {
                    TxtConfirm.Text = null;
                    return;
                }
                // A null confirm text gives null here, which differs from the password and sets
                // the message; the check below then clears it again.
                if (TxtConfirm.Text?.Trim() != TxtPassword.Text.Trim())
                {
                    lblAlert.Text = "الرقم السرى غير متطابق";
                   
                }
                // Example: password "abc" with an empty confirm gives no message, while confirm
                // "abd" leaves the mismatch text showing.
                if (string.IsNullOrEmpty(TxtConfirm.Text?.Trim()))
                {
                    lblAlert.Text = null;
                }
            }
            catch (Exception )
            {
                if (TxtPassword.Text == null)
                {
                    TxtConfirm.Text = null;
                }
            }
        }

        /// <summary>
        /// Resolves goverID from the chosen governorate name, then refills CmbCenter with that
        /// governorate's visible centers. Errors are swallowed with no alert.
        /// </summary>
        async void CmbSGover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbGover.SelectedIndex > -1)
            {
                try
                {
                    // Clearing the centers does not reset CenterID or the group list, so both keep
                    // values from an earlier choice until a new center is picked.
                    CmbCenter.Items.Clear();
                    string GOverN = CmbGover.SelectedItem.ToString();


                    using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (Con.State == System.Data.ConnectionState.Closed)
                            Con.Open(); 
                        SqlCommand CmdGover = new SqlCommand("Select S_GoverID From TblSGovernorate where S_GovernorateName=@GovernorateName and GovernmentVisible=@type", Con);
                        CmdGover.Parameters.AddWithValue("@GovernorateName", GOverN);
                        CmdGover.Parameters.AddWithValue("@type", type);
                        SqlDataReader DRGover = CmdGover.ExecuteReader();
                        // The last matching row sets goverID; with no match the previous value
                        // stays and feeds the center query below.
                        while (DRGover.Read())
                            goverID = int.Parse(DRGover.GetValue(0).ToString());
                        DRGover.Close();

                        SqlCommand CmdCenter = new SqlCommand("Select CenterID,CenterName From TblCenters where CenterVisible=@type and S_GoverID=@S_GoverID", Con);
                        CmdCenter.Parameters.AddWithValue("@type", type);
                        CmdCenter.Parameters.AddWithValue("@S_GoverID", goverID);
                        SqlDataReader DRCenter = CmdCenter.ExecuteReader();
                        while (DRCenter.Read())
                            CmbCenter.Items.Add(DRCenter.GetValue(1).ToString());
                        DRCenter.Close();
                        Con.Close();
                    };
                }
                catch (Exception )
                {
                    
                }

             };
        }

        /// <summary>
        /// Resolves CenterID from the chosen center name within the current governorate, then lists
        /// groups for that center and the stored StageID.
        /// </summary>
        async void CmbCenter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CmbCenter.SelectedIndex > -1)
            {
                try
                {
                    CmbGroub.Items.Clear();
                    string CenterN = CmbCenter.SelectedItem.ToString();
                    
                    using (SqlConnection Con = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (Con.State == System.Data.ConnectionState.Closed)
                            Con.Open();

                        // The S_GoverID filter keeps centers with the same name in other
                        // governorates from matching.
                        SqlCommand CmdCmbCenter = new SqlCommand("Select CenterID From TblCenters where CenterName=@CenterName and CenterVisible=@type and  S_GoverID =@S_GoverID", Con);
                        CmdCmbCenter.Parameters.AddWithValue("@CenterName", CenterN);
                        CmdCmbCenter.Parameters.AddWithValue("@type", type);
                        CmdCmbCenter.Parameters.AddWithValue("@S_GoverID", goverID);
                        SqlDataReader DRCmbCenter = CmdCmbCenter.ExecuteReader();
                        while (DRCmbCenter.Read())
                            CenterID = int.Parse(DRCmbCenter.GetValue(0).ToString());
                        DRCmbCenter.Close();

                        // StageID is whatever the stage picker last set, 0 if no stage has been
                        // chosen, so the list may stay empty until a stage is picked.
                        SqlCommand CmdGrub = new SqlCommand("Select ServerGroupID ,GroupName,GroupVisible From TblServerGroupID where CenterID=@CenterID and GroupVisible=@type and StageID=@StageID", Con);
                        CmdGrub.Parameters.AddWithValue("@CenterID", CenterID);
                        CmdGrub.Parameters.AddWithValue("@type", type);
                        CmdGrub.Parameters.AddWithValue("@StageID", StageID);
                        SqlDataReader DRGrub = CmdGrub.ExecuteReader();
                        while (DRGrub.Read())
                            CmbGroub.Items.Add(DRGrub.GetValue(1).ToString());
                        DRGrub.Close();






                        Con.Close();
                    }
                }
                catch (Exception )
                {
                    await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
                }
            }
            else
            {
                // Reached when the center selection is cleared; no lookup runs and CenterID keeps
                // its last value.
                CmbCenter.SelectedIndex = -1;
            }
        }
    }
}
