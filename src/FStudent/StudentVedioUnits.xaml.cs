/*
 * Lists the videos of one part for a student by querying SQL Server directly, and opens a chosen
 * video on a new page. The constructor stores the student ID, part ID and two flag strings, then
 * calls LoadPartVedio. LoadPartVedio always reads the general videos for the part, then adds
 * online and/or local videos depending on the flags, and binds the combined list to
 * lstStudentPartVedios. Selecting a row briefly shows a loading page, then pushes FrmAfterUnit
 * with that row's ID, name and link.
 */
using NewTeacher.Classes;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace NewTeacher.FStudent
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StudentVedioUnits
	{

		int GlobalID;
		int GlobalStagID;
		/// <summary>
		/// Every query filters on ServerPartVideoID with this value.
		/// </summary>
		int GlobalPartID;
		/// <summary>
		/// Together with Globallocal, this decides which extra queries run after the general one in
		/// LoadPartVedio.
		/// </summary>
		string GlobalOnlin;
		string Globallocal;
		public StudentVedioUnits (int ID, int StagID, int PartID,string onlin,string local)
		{
			
			this.InitializeComponent();
			GlobalID = ID;
			GlobalStagID = StagID;
			GlobalPartID = PartID;
			GlobalOnlin = onlin;
			Globallocal = local;
			// Must follow InitializeComponent, because it writes to lstStudentPartVedios, and must
			// follow the field assignments, because the queries read them.
			LoadPartVedio();

		}

        /// <summary>
        /// Although async void, every database call is synchronous, so the whole load runs on the
        /// constructor's thread; the only await is the error alert. Rows accumulate in one list in
        /// a fixed order: general first, then online, then local.
        /// </summary>
        private async void LoadPartVedio()
        {
            try
            {
				lstStudentPartVedios.ItemsSource = null;

				List<ViewVedios> dbVedios = new List<ViewVedios> { };


				using (SqlConnection cnn = new SqlConnection(DBConnection.ConnectionString))
				{
					// A newly created SqlConnection is always Closed, so this block always runs.
					if (cnn.State == System.Data.ConnectionState.Closed)
					{
						cnn.Open();

						// General videos must be visible and shown, belong to this part and carry
						// the fixed month value; they are not tied to a student.
						SqlCommand cmdGeneral = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,VideoVisible,VideoShow " +
							"From TblServerVideo where VideoVisible='yes' and ServerPartVideoID = @PartID and VideoMonth=N'غير مرتبط بالشهر' and VideoShow='yes'", cnn);
						cmdGeneral.Parameters.AddWithValue("@PartID", GlobalPartID);
						SqlDataReader drGeneral = cmdGeneral.ExecuteReader();
						while (drGeneral.Read())
						{
							// Only columns 0, 1, 2, 3 and 5 are read; the other selected columns
							// are ignored. A DBNull ID becomes an empty string, so int.Parse
							// throws FormatException, and the catch shows the alert while the list
							// stays unbound.
							dbVedios.Add(new ViewVedios
							{
								ServerVideoID = int.Parse(drGeneral.GetValue(0).ToString()),
								ServerPartVideoID = int.Parse(drGeneral.GetValue(1).ToString()),
								VideoName = drGeneral.GetValue(2).ToString(),
								VideoLink = drGeneral.GetValue(3).ToString(),
								VedioDescreption = drGeneral.GetValue(5).ToString()

							});

						}
						// Each reader is closed before the next ExecuteReader on the same
						// connection, because a connection allows only one open reader unless MARS
						// is enabled.
						drGeneral.Close();
						// The online and local flags are compared as the exact strings "yes" and
						// "no"; any other value, including null or different casing, matches no
						// branch and leaves only the general videos, assigned to the list below.
						if(GlobalOnlin== "yes" && Globallocal == "no") 
						{
							// Online videos are per student: they match both the part and
							// GlobalID, and must also be month-visible.
							SqlCommand cmdOnline = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,MonthVisible,ServerStudentID,VideoShow " +
							"From VWServerVideoShowMonthly where MonthVisible='yes' and ServerPartVideoID = @PartID and ServerStudentID=@StudentID and VideoShow='yes' and TypeVideoShow='online' ORDER BY ServerVideoID", cnn);
							cmdOnline.Parameters.AddWithValue("@PartID", GlobalPartID);
							cmdOnline.Parameters.AddWithValue("@StudentID", GlobalID);
							SqlDataReader drOnline = cmdOnline.ExecuteReader();
							while (drOnline.Read())
							{
								dbVedios.Add(new ViewVedios
								{
									ServerVideoID = int.Parse(drOnline.GetValue(0).ToString()),
									ServerPartVideoID = int.Parse(drOnline.GetValue(1).ToString()),
									VideoName = drOnline.GetValue(2).ToString(),
									VideoLink = drOnline.GetValue(3).ToString(),
									VedioDescreption = drOnline.GetValue(5).ToString()

								});

							}
							drOnline.Close();
							lstStudentPartVedios.ItemsSource = dbVedios;
							// Local videos are filtered by part only, not by student, so every
							// student of the part gets the same rows.
							SqlCommand cmdLocal = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,VideoShow " +
							"From VWServerVideoLocal where ServerPartVideoID = @PartID and VideoShow='yes' and TypeVideoShow='local' ORDER BY ServerVideoID", cnn);
							cmdLocal.Parameters.AddWithValue("@PartID", GlobalPartID);
							SqlDataReader drLocal = cmdLocal.ExecuteReader();
							while (drLocal.Read())
							{
								dbVedios.Add(new ViewVedios
								{
									ServerVideoID = int.Parse(drLocal.GetValue(0).ToString()),
									ServerPartVideoID = int.Parse(drLocal.GetValue(1).ToString()),
									VideoName = drLocal.GetValue(2).ToString(),
									VideoLink = drLocal.GetValue(3).ToString(),
									VedioDescreption = drLocal.GetValue(5).ToString()

								});

							}
							drLocal.Close();
							lstStudentPartVedios.ItemsSource = dbVedios;
						}
						else if(Globallocal == "yes" && GlobalOnlin == "no")
                        {
							SqlCommand cmdLocal = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,VideoShow " +
							"From VWServerVideoLocal where ServerPartVideoID = @PartID and VideoShow='yes' and TypeVideoShow='local' ORDER BY ServerVideoID", cnn);
							cmdLocal.Parameters.AddWithValue("@PartID", GlobalPartID);
							SqlDataReader drLocal = cmdLocal.ExecuteReader();
							while (drLocal.Read())
							{
								dbVedios.Add(new ViewVedios
								{
									ServerVideoID = int.Parse(drLocal.GetValue(0).ToString()),
									ServerPartVideoID = int.Parse(drLocal.GetValue(1).ToString()),
									VideoName = drLocal.GetValue(2).ToString(),
									VideoLink = drLocal.GetValue(3).ToString(),
									VedioDescreption = drLocal.GetValue(5).ToString()

								});

							}
							drLocal.Close();
							lstStudentPartVedios.ItemsSource = dbVedios;
						}
						else if(Globallocal== "yes" && GlobalOnlin == "yes")
                        {
							SqlCommand cmdOnline = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,MonthVisible,ServerStudentID,VideoShow " +
							"From VWServerVideoShowMonthly where MonthVisible='yes' and ServerPartVideoID = @PartID and ServerStudentID=@StudentID and VideoShow='yes' and TypeVideoShow='online' ORDER BY ServerVideoID", cnn);
							cmdOnline.Parameters.AddWithValue("@PartID", GlobalPartID);
							cmdOnline.Parameters.AddWithValue("@StudentID", GlobalID);
							SqlDataReader drOnline = cmdOnline.ExecuteReader();
							while (drOnline.Read())
							{
								dbVedios.Add(new ViewVedios
								{
									ServerVideoID = int.Parse(drOnline.GetValue(0).ToString()),
									ServerPartVideoID = int.Parse(drOnline.GetValue(1).ToString()),
									VideoName = drOnline.GetValue(2).ToString(),
									VideoLink = drOnline.GetValue(3).ToString(),
									VedioDescreption = drOnline.GetValue(5).ToString()

								});

							}
							drOnline.Close();
							lstStudentPartVedios.ItemsSource = dbVedios;
							SqlCommand cmdLocal = new SqlCommand("Select ServerVideoID,ServerPartVideoID,VideoName,LinkApp,VideoMonth,VideoDescription,VideoShow " +
							"From VWServerVideoLocal where ServerPartVideoID = @PartID and VideoShow='yes' and TypeVideoShow='local' ORDER BY ServerVideoID", cnn);
							cmdLocal.Parameters.AddWithValue("@PartID", GlobalPartID);
							SqlDataReader drLocal = cmdLocal.ExecuteReader();
							while (drLocal.Read())
							{
								dbVedios.Add(new ViewVedios
								{
									ServerVideoID = int.Parse(drLocal.GetValue(0).ToString()),
									ServerPartVideoID = int.Parse(drLocal.GetValue(1).ToString()),
									VideoName = drLocal.GetValue(2).ToString(),
									VideoLink = drLocal.GetValue(3).ToString(),
									VedioDescreption = drLocal.GetValue(5).ToString()

								});

							}
							drLocal.Close();
                            cnn.Close();
							lstStudentPartVedios.ItemsSource = dbVedios;
						}
						// This final binding covers the case where no flag branch matched. For
						// example, with onlin "no" and local "no", only the general videos are
						// shown.
						lstStudentPartVedios.ItemsSource = dbVedios;

                    }
				}
			}
            catch(Exception ex)
            {
                // The message appends ex.ToString(), so the user sees the full exception text,
                // including the stack trace.
                await DisplayAlert("خطأ", "خطأ فى الاتصال" + ex.ToString(), "ok");
			}
        }

		/// <summary>
		/// Clearing SelectedItem after navigation lets the same row be tapped again. Setting
		/// SelectedItem to null raises this handler again with no selection, and the null check
		/// sends that call to the else branch.
		/// </summary>
		private async void lstStudentPartVedios_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			try
			{


				if (lstStudentPartVedios.SelectedItem != null)
				{

					var selectedItem = (ViewVedios)e.SelectedItem;
					var videoID = selectedItem.ServerVideoID;
					var videoLink = selectedItem.VideoLink;
					var videoName = selectedItem.VideoName;
					// The loading page appears for about 100 ms and is hidden before PushAsync, so
					// it does not cover the navigation itself.
					DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
					DependencyService.Get<ILodingPageService>().ShowLoadingPage();
					await System.Threading.Tasks.Task.Delay(100);
					DependencyService.Get<ILodingPageService>().HideLoadingPage();
					// Arguments are passed in this order: student ID, video name, video ID, video
					// link.
					await Navigation.PushAsync(new FrmAfterUnit(GlobalID, videoName, videoID, videoLink));
					lstStudentPartVedios.SelectedItem = null;
				}
                else
                {
					lstStudentPartVedios.SelectedItem = null;
				}
			}
            catch (Exception)
            {

				// Any failure here, such as a missing ILodingPageService registration or a
				// navigation error, is silently swallowed; only the selection is reset.
				lstStudentPartVedios.SelectedItem = null;
			}
			
		}
	}
}
