/*
 * Fills the student sign-up page's three pickers from SQL Server tables: governorate names, stage
 * names and group names. LoadStage and LoadGroub both filter on the `type` value against each
 * table's visibility column. LoadGroub reads CmbStage's current selection and writes the matching
 * stage id into the shared StageID field. It then limits groups to that stage and to CenterID.
 * Each method opens its own connection, and any failure ends in a connection-error alert, leaving
 * the picker with whatever rows were added before the failure.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmStudentSinUP : ContentPage
    {
        /// <summary>
        /// Adds governorate names in alphabetical order to CmbGover; the ID column is read but
        /// never kept.
        /// </summary>
        private async void LoadGover()
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(DBConnection.ConnectionString))
                {
                    // A newly constructed connection starts Closed, so this branch runs on every
                    // call.
                    if (cn.State == System.Data.ConnectionState.Closed)
                    {
                        cn.Open();

                        SqlDataReader reader = new SqlCommand("Select ServerGovernorateID,Governorate From TblServerGovernorate ORDER BY Governorate", cn).ExecuteReader();
                        while (reader.Read())
                        {
                            CmbGover.Items.Add(reader.GetValue(1).ToString());   //عرض اسم المحافظة
                        }
                        CmbGover.SelectedIndex = 0; //لعرض العنصر الاول في المحافظات
                        cn.Close();
                    }
                }
            }
            catch (System.Exception)
            {
                // Every exception ends here and is not rethrown, so the caller carries on as if
                // the load had worked.
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
                return;
            }

        }

        /// <summary>
        /// Fills CmbStage with the names of stages whose StageVisible equals `type`.
        /// </summary>
        private async void LoadStage()
        {
            try
            {
                using (SqlConnection cn = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (cn.State == System.Data.ConnectionState.Closed)
                    {
                        cn.Open();

                        SqlCommand cmd = new SqlCommand("Select StageName,StagePrice,StageVisible From TblServerStage where StageVisible=@StageVisible", cn);
                        // A null `type` is sent as an empty string so the parameter always carries
                        // a value.
                        cmd.Parameters.AddWithValue("@StageVisible", type ?? string.Empty);
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            CmbStage.Items.Add(reader.GetValue(0).ToString());
                        }
                        cn.Close();
                        CmbStage.SelectedIndex = 0;
                    }
                }
            }
            catch (System.Exception)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
                return;
            }
        }



        /// <summary>
        /// Uses one connection for two queries: it first resolves the selected stage name to its
        /// ServerStageID, then loads that stage's groups.
        /// </summary>
        private async void LoadGroub()
        {
            
            try
            {
                if (CmbStage.SelectedIndex > -1)
                {
                    // Removes the previous stage's groups before anything is queried, so the
                    // picker ends up empty if a later step fails.
                    CmbGroub.Items.Clear();
                    string item = CmbStage.SelectedItem.ToString();
                    using (SqlConnection cn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (cn.State == System.Data.ConnectionState.Closed)
                        {
                            cn.Open();
                            SqlCommand cmd = new SqlCommand("Select ServerStageID ,StageName,StagePrice,StageVisible From TblServerStage where StageName=@StageName", cn);
                            cmd.Parameters.AddWithValue("@StageName", item);
                            SqlDataReader reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                // If several stages share the name, the last row read sets
                                // StageID.
                                StageID = int.Parse(reader.GetValue(0).ToString());
                            }
                            // The first reader must be closed before cmd1 runs, because the
                            // connection allows only one open reader.
                            reader.Close();

                            // StageID is not reset here, so a name with no matching row keeps the
                            // previously stored id.
                            if (StageID > 0)
                            {
                                SqlCommand cmd1 = new SqlCommand("Select ServerStageID ,GroupName,GroupVisible From TblServerGroupID where ServerStageID=@ServerStageID and GroupVisible=@GroupVisible and CenterID=@CenterID", cn);
                                cmd1.Parameters.AddWithValue("@ServerStageID", StageID.ToString());
                                cmd1.Parameters.AddWithValue("@CenterID", CenterID.ToString());
                                cmd1.Parameters.AddWithValue("@GroupVisible", type ?? string.Empty);
                                SqlDataReader reader1 = cmd1.ExecuteReader();
                                while (reader1.Read())
                                {
                                    CmbGroub.Items.Add(reader1.GetValue(1).ToString());
                                }
                                reader1.Close();
                            }
                            cn.Close();
                            // Leaves the group picker with no selection, so the user has to pick a
                            // group.
                            CmbGroub.SelectedIndex = -1;

                        }
                    }

                }


            }
            catch (System.Exception)
            {
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
                return;
            }
        }
    }
}
