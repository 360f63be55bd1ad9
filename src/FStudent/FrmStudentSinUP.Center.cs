/*
 * Resolves the center picked in CmbCenter to its ServerCenterID, stores it in the shared CenterID
 * field, then calls LoadGroub so it runs with that ID. Any exception, including a failed database
 * call or parse, shows an alert instead.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmStudentSinUP : ContentPage
    {
        private async void OnCmbCenter(object sender, EventArgs e)
        {
            try
            {
                // An index of -1 means nothing is selected, so no lookup or reload happens.
                if (CmbCenter.SelectedIndex > -1)
                {
                    string name = CmbCenter.SelectedItem.ToString();
                    using (var cn = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (cn.State == System.Data.ConnectionState.Closed)
                        {
                            cn.Open();
                            var CR = new SqlCommand("Select ServerCenterID ,Center From TblServerCenter where Center=@Center", cn);
                            CR.Parameters.AddWithValue("@Center", name);
                            SqlDataReader DR;
                            DR = CR.ExecuteReader();
                            while (DR.Read())
                            {
                                // If several rows match, the last one read wins; if none match,
                                // CenterID keeps its previous value.
                                CenterID = int.Parse(DR.GetValue(0).ToString());
                            }
                            DR.Close();
                            cn.Close();
                        }
                    }
                    // This runs even when no row matched, so it may use a stale CenterID.
                    LoadGroub();
                }
            }
            catch (Exception) { await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok"); }
        }
    }
}
