/*
 * A payment-request page for one student, where three checkboxes act as mutually exclusive payment
 * options and each enables its own text field. Each checkbox handler unchecks and disables the
 * other options, and unchecking a box clears its own field. On submit, the page checks that some
 * field has text and that the device is online. It then derives a pay type and the entered data
 * from the checked box and inserts one notification row into a SQL Server table. For the library
 * option, it also writes the entered text over the student's name.
 */
using System;
using System.Data.SqlClient;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FrmPay : ContentPage
	{
		int GlobalStuID;

		string GlobalFawry;
		
		public FrmPay(int StuID, string Fawry)
		{
			InitializeComponent();
			// The page opens with this option chosen. GlobalStuID is the student the notification
			// row is recorded against.
			ChkVodafon.IsChecked = true;
			GlobalStuID = StuID;
			GlobalFawry = Fawry;
		}


		void ChkVodafon_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			if (ChkVodafon.IsChecked)
			{
				TxtVodafon.IsEnabled = true;

				ChkFawry.IsChecked = false;
				TxtFawry.IsEnabled = false;

				ChkLibrary.IsChecked = false;
				TxtLibrary.IsEnabled = false;
			}
			else
			{
				TxtVodafon.IsEnabled = false;
				// Clearing the text on uncheck keeps old input out of the any-field-filled check
				// in BtnLogin_Clicked.
				TxtVodafon.Text = "";
			}
		}

		void ChkFawry_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			if (ChkFawry.IsChecked)
			{
				TxtFawry.IsEnabled = true;

				ChkVodafon.IsChecked = false;
				TxtVodafon.IsEnabled = false;

				ChkLibrary.IsChecked = false;
				TxtLibrary.IsEnabled = false;
			}
			else
			{
				TxtFawry.IsEnabled = false;
				TxtFawry.Text = "";
			}
		}
		void ChkLibrary_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
		{
			if (ChkLibrary.IsChecked)
			{
				TxtLibrary.IsEnabled = true;

				ChkVodafon.IsChecked = false;

				ChkVodafon.IsChecked = false;

				ChkFawry.IsChecked = false;
				TxtFawry.IsEnabled = false;
			}
			else
			{
				TxtLibrary.IsEnabled = false;
				TxtLibrary.Text = "";
			}
		}

		async void BtnLogin_Clicked(System.Object sender, System.EventArgs e)
        {
			// This only requires that some field has text. The value actually sent is read from
			// the field of whichever box is checked below.
			if (string.IsNullOrWhiteSpace(TxtFawry.Text) && string.IsNullOrWhiteSpace(TxtLibrary.Text) && string.IsNullOrWhiteSpace(TxtVodafon.Text))
			{
				await DisplayAlert("خطأ", " برجاء تسجيل البيانات اولا", "ok");
			}
			else
			{
				if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				{
					await DisplayAlert("خطأ", "الهاتف غير متصل", "ok");
				}
				else
				{
                    try
					{
						string Pay_type="";
						string Pay_data="";

						// The date comes from the device clock and is stored as text with a
						// four-digit year, month and day separated by slashes.
						string PayDate = DateTime.Now.ToString("yyyy/MM/dd");

						// If no box is checked, Pay_type and Pay_data stay empty and are still
						// inserted.
						if(ChkFawry.IsChecked)
                        {
							Pay_type = "fawry";
							Pay_data = TxtFawry.Text.Trim();
                        }

						if (ChkLibrary.IsChecked)
						{
							Pay_type = "center";
							Pay_data = TxtLibrary.Text.Trim();
						}

						if (ChkVodafon.IsChecked)
						{
							Pay_type = "cash";
							Pay_data = TxtVodafon.Text.Trim();
						}

						using (var conn = new SqlConnection(DBConnection.ConnectionString))
						{
							if (conn.State == System.Data.ConnectionState.Closed)
							{
								conn.Open();
                                
								SqlCommand cmdAdd = new SqlCommand("insert Into TblServerPayNotification(ServerStudentID,PayType,PayData,PayDate,PayVisible,PaySeen)values(@StuID,@PayType,@PayData,@PayDate,'yes','no')", conn);
								cmdAdd.Parameters.AddWithValue("@StuID", GlobalStuID.ToString());
								cmdAdd.Parameters.AddWithValue("@PayType", Pay_type);
								cmdAdd.Parameters.AddWithValue("@PayData", Pay_data);
								cmdAdd.Parameters.AddWithValue("@PayDate", PayDate);
								cmdAdd.ExecuteNonQuery();
                                // For the center option, the same trimmed text is also saved as
                                // the student's name on the same open connection.
                                if (ChkLibrary.IsChecked)
                                {
									SqlCommand cmdChangeNameLibrary = new SqlCommand("UPDATE TblServerStudent SET StudentName = @StudentName WHERE ServerStudentID = @StuID", conn);
									cmdChangeNameLibrary.Parameters.AddWithValue("@StudentName", TxtLibrary.Text.Trim());
									cmdChangeNameLibrary.Parameters.AddWithValue("@StuID", GlobalStuID.ToString());
									cmdChangeNameLibrary.ExecuteNonQuery();

								}
							}
						}
						// The success alert appears only after every command has run. Any
						// exception from opening or executing goes to the catch, which leaves the
						// fields as typed.
						await DisplayAlert("معلومة", "تم ارسال الكود بنجاح يرجى انتظار اشعار التفعيل ", "ok");
						TxtFawry.Text = TxtLibrary.Text = TxtVodafon.Text = String.Empty;

					}
					catch (Exception)
					{
						await DisplayAlert("خطأ", "من فضلك تأكد من البيانات", "ok");
					}
					
				}
			}
		}

	}
}
