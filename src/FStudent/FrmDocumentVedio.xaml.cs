/*
 * Lists the files attached to one video and opens a chosen one outside the app. The constructor
 * runs a synchronous SQL query for the matching visible rows, newest first, and binds them to the
 * list. Selecting an item builds a URL from the domain string and the stored path and passes it to
 * the system launcher.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmDocumentVedio : ContentPage
    {
        string Globalvedionam;
        int GlobalVedioID;
        int GlobalID;
        public FrmDocumentVedio(int ID,string vedioname,int VedioID)
        {
            InitializeComponent();
            Globalvedionam = vedioname;
            GlobalVedioID = VedioID;
            GlobalID = ID;
            // vedioname only sets the page title; VedioID is the value that filters the query.
            this.Title = "ملفات على " + vedioname;
            lstStudentDocumentVedios.ItemsSource = null;
            List<DocumentVedio> lst = new List<DocumentVedio>();
            using (SqlConnection connection = new SqlConnection(DBConnection.ConnectionString))
            {
                // A newly created connection starts closed, so this branch always runs.
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    connection.Open();
                    SqlCommand select = new SqlCommand("Select ServerVideoFileID,ServerVideoID ,VideoFileName,VideoFilePath,VideoFileVisible From TblServerVideoFile where VideoFileVisible='yes' AND ServerVideoID=@ServerVideoID ORDER BY ServerVideoFileID DESC", connection);
                    select.Parameters.AddWithValue("@ServerVideoID", GlobalVedioID.ToString());
                    SqlDataReader dr = select.ExecuteReader();
                    while (dr.Read())
                    {
                        lst.Add(new DocumentVedio
                        {
                            ServerVideoFileID = int.Parse(dr.GetValue(0).ToString()),
                            ServerVideoID = int.Parse(dr.GetValue(1).ToString()),
                            VideoFileName = dr.GetValue(2).ToString(),
                            VideoFilePath = dr.GetValue(3).ToString(),

                        });
                    }
                    connection.Close();
                    lstStudentDocumentVedios.ItemsSource = lst;
                }
            }
        }

        private async void lstStudentDocumentVedios_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = (DocumentVedio)e.SelectedItem;
                string path = item.VideoFilePath;

                // Substring(2) drops the first two characters of the stored path, so "xy/f.pdf"
                // becomes "/f.pdf". A path shorter than two characters throws here, and the catch
                // handles it.
                await Launcher.OpenAsync(new Uri($"{DBConnection.DomainString}" + path.Substring(2)));
                lstStudentDocumentVedios.SelectedItem = null;
            }
            catch (Exception)
            {

                // Clearing the selection on failure too lets the same entry be tapped again.
                lstStudentDocumentVedios.SelectedItem = null;
            }
            
        }
    }
}
