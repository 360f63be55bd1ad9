/*
 * Loads a student's notifications from the database into the page list and then marks that
 * student's notifications as seen. Both steps run in the constructor over one connection. The
 * select must finish and close its reader before the update runs on the same connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Collections.Generic;

using Xamarin.Essentials;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrmStudentNptifi : ContentPage
    {

        /// <summary>
        /// Student ID passed to the constructor, used as the parameter for both the select and the
        /// update.
        /// </summary>
        private int GlobalID;
        public FrmStudentNptifi(int ID)
        {
            InitializeComponent();
            GlobalID = ID;

            lstStudentnotifi.ItemsSource = null;

            List<ViewStudentNotifi> Notifiliststudent = new List<ViewStudentNotifi>();

            using (SqlConnection con = new SqlConnection(DBConnection.ConnectionString))
            {
                // A newly created connection starts closed, so this block always runs.
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();

                    // Only rows marked visible and with a nonzero admin ID are listed, newest
                    // first by notification ID.
                    using (SqlCommand selectCommand = new SqlCommand("Select ServerStudNotificationID,ServerStudentID,StudNotificationData,StudNotificationDate,StudNotificationVisible,ServerAdminID From ServerStudNotification where ServerStudentID=@ServerStudentID AND StudNotificationVisible = 'yes' AND ServerAdminID!=0 order by ServerStudNotificationID desc", con))
                    {
                        selectCommand.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());

                        using (SqlDataReader oreader = selectCommand.ExecuteReader())
                        {

                            while (oreader.Read())
                            {
                                // Only columns 0, 2 and 3 are read. The date is parsed from text
                                // and reformatted as day/month/year.
                                Notifiliststudent.Add(new ViewStudentNotifi
                                {
                                    ServerStudNotificationID = int.Parse(oreader.GetValue(0).ToString()),
                                    StudNotificationData = oreader.GetValue(2).ToString(),
                                    StudNotificationDate = DateTime.Parse(oreader.GetValue(3).ToString()).ToString("dd/MM/yyyy"),
                                });


                            }
                            // The list is bound after the loop, so an empty result shows an empty
                            // list.
                            lstStudentnotifi.ItemsSource = Notifiliststudent;
                            oreader.Close();

                        }
                    }

                    // Covers every unseen row for this student, including hidden or admin-zero
                    // rows that the select did not list.
                    using (SqlCommand updateCommand = new SqlCommand("UPDATE ServerStudNotification SET StudNotificationSeen = 'yes' WHERE ServerStudentID = @ServerStudentID AND StudNotificationSeen = 'no'", con))
                    {
                        updateCommand.Parameters.AddWithValue("@ServerStudentID", GlobalID.ToString());
                        updateCommand.ExecuteNonQuery();
                    }



                    con.Close();

                }


            }




        }
    }
}
