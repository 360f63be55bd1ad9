/*
 * Shows a video in a web view next to its visible comments, which it reads from SQL Server, and
 * lets the current student post comments or hide their own. The constructor stores its arguments
 * in the Global fields, loads the comment list and records a view row the first time this student
 * opens this video. LoadComments, BtnSend_Clicked and lstStudentnotifi_ItemSelected each run the
 * same comment query again and rebind the list. They all rely on the constructor having set
 * GlobalVedioID and GlobalID first. Every query runs synchronously on the calling thread and opens
 * its own connection.
 */
using NewTeacher.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Xamarin.Forms;

namespace NewTeacher.FStudent
{
    public partial class FrmVedioView : ContentPage
    {
        /// <summary>
        /// Bindable flag for the page's loading state. It starts as true and flows one way to the
        /// view. Only OnWebViewNavigated sets it to false.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(FrmVedioView), true, BindingMode.OneWay);
        System.Timers.Timer tim;

        /// <summary>
        /// Set once in the constructor and only read afterwards. GlobalID is written as
        /// ServerStudentID in every insert and compared with comment owners before a delete, and
        /// GlobalVedioID filters every comment and view query.
        /// </summary>
        string Globalvedionam;
        int GlobalVedioID;
        int GlobalID;
        string GlobalLink;

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }
        /// <summary>
        /// Backing field for IsRefrishing. The setter raises PropertyChanged by hand so a bound
        /// refresh indicator updates when LoadComments resets the value.
        /// </summary>
        private bool _isrefrishing;

        /// <summary>
        /// Each read returns a new Command that runs LoadComments. The bound control does not reset
        /// IsRefrishing itself; LoadComments does that on success and on failure.
        /// </summary>
        public Command RefrishData
        {
            get
            {
                return new Command(() =>
                {
                    LoadComments();
                });
            }
        }

        public bool IsRefrishing
        {
            get { return _isrefrishing; }
            set
            {
                _isrefrishing = value;
                OnPropertyChanged("IsRefrishing");
            }
        }
        /// <summary>
        /// ID is the student whose views and comments are recorded, VedioID selects the comments,
        /// vedioname becomes the page title and Link is loaded into the web view.
        /// </summary>
        public FrmVedioView(int ID, string vedioname, int VedioID, string Link)
        {
            this.InitializeComponent();

            this.Globalvedionam = vedioname;
            this.GlobalVedioID = VedioID;
            this.GlobalID = ID;
            this.GlobalLink = Link;

            this.Title = Globalvedionam;

            WbView.Source = GlobalLink;
            // Points bindings at the page itself, so XAML can reach IsLoading, IsRefrishing and
            // RefrishData.
            BindingContext = this;

            lstStudentnotifi.ItemsSource = null;
            List<CommentVedio> vedios = new List<CommentVedio>();

            using (SqlConnection SqlConnectionStd = new SqlConnection(DBConnection.ConnectionString))
            {
                if (SqlConnectionStd.State == ConnectionState.Closed) { SqlConnectionStd.Open(); }
                // The columns are read below by position, 0 to 7, so their order here must stay as
                // it is. The query returns only this video's comments marked 'yes', sorted by
                // comment id from newest to oldest.
                SqlDataReader SqlDataReaderStd = new SqlCommand("Select ServerVideoCommentID,StudentName,AdminName,VideoComment,VideoCommentVisible,VideoCommentDate,ServerVideoID,ServerStudentID From VWServerComment where ServerVideoID='" + GlobalVedioID.ToString() + "' AND VideoCommentVisible = 'yes' order by ServerVideoCommentID desc", SqlConnectionStd).ExecuteReader();
                while (SqlDataReaderStd.Read())
                {
                    string stdname = "";
                    // A row whose ServerStudentID is 0 takes its display name from AdminName
                    // (column 2). Any other row uses StudentName (column 1). For example, a row
                    // with student id 0 and admin name "A" is shown as "A".
                    if (int.Parse(SqlDataReaderStd.GetValue(7).ToString()) == 0)
                    {
                        stdname = SqlDataReaderStd.GetValue(2).ToString();
                    }
                    else
                    {
                        stdname = SqlDataReaderStd.GetValue(1).ToString();
                    }
                    // int.Parse and DateTime.Parse throw if a column is DBNull, because
                    // DBNull.ToString() gives an empty string. The date is parsed and then turned
                    // back into a string in the device's current culture.
                    vedios.Add(new CommentVedio() { ServerVideoCommentID = int.Parse(SqlDataReaderStd.GetValue(0).ToString()), StudentName = stdname, AdminName = SqlDataReaderStd.GetValue(2).ToString(), VideoComment = SqlDataReaderStd.GetValue(3).ToString(), VideoCommentDate = DateTime.Parse(SqlDataReaderStd.GetValue(5).ToString()).ToString(), ServerStudentID = int.Parse(SqlDataReaderStd.GetValue(7).ToString()) });
                }

                SqlDataReaderStd.Close();
                // The list is replaced as a whole rather than updated item by item, after
                // ItemsSource was set to null above.
                lstStudentnotifi.ItemsSource = vedios;


                string Saved = "no";
                // Checks whether a view row already exists for this student and video. Any row
                // that is read sets Saved to "yes".
                SqlDataReader SqlDataReaderStd2 = new SqlCommand("Select ServerVideoID,ServerStudentID From TblServerVideoView where ServerVideoID='" + GlobalVedioID.ToString() + "' AND ServerStudentID = '" + GlobalID.ToString() + "'", SqlConnectionStd).ExecuteReader();
                while (SqlDataReaderStd2.Read())
                {
                    Saved = "yes";
                }
                SqlDataReaderStd2.Close();

                // A row is inserted only when none was found, so opening the same video again adds
                // nothing, and ViewDate keeps the time of the first recorded open.
                if (Saved == "no")
                {
                    SqlCommand SqlCommandStd = new SqlCommand("insert Into TblServerVideoView(ServerStudentID,ServerVideoID,ViewDate)values('" + GlobalID.ToString() + "','" + GlobalVedioID.ToString() + "',@VideoExamDate)", SqlConnectionStd);
                    SqlCommandStd.Parameters.Add("@VideoExamDate", SqlDbType.DateTime); SqlCommandStd.Parameters["@VideoExamDate"].Value = DateTime.Now;
                    SqlCommandStd.ExecuteNonQuery();
                }

                SqlConnectionStd.Close();
            }
        }

        /// <summary>
        /// Called through RefrishData. Any exception is caught and shown in an alert that includes
        /// the exception text. IsRefrishing is cleared on both paths so the refresh indicator
        /// stops.
        /// </summary>
        async void LoadComments()
        {
            try
            {
                lstStudentnotifi.ItemsSource = null;

                List<CommentVedio> vedios = new List<CommentVedio>();

                using (SqlConnection SqlConnectionStd = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (SqlConnectionStd.State == ConnectionState.Closed) { SqlConnectionStd.Open(); }
                    SqlDataReader SqlDataReaderStd = new SqlCommand("Select ServerVideoCommentID,StudentName,AdminName,VideoComment,VideoCommentVisible,VideoCommentDate,ServerVideoID,ServerStudentID From VWServerComment where ServerVideoID='" + GlobalVedioID.ToString() + "' AND VideoCommentVisible = 'yes' order by ServerVideoCommentID desc", SqlConnectionStd).ExecuteReader();
                    while (SqlDataReaderStd.Read())
                    {
                        string stdname = "";
                        if (int.Parse(SqlDataReaderStd.GetValue(7).ToString()) == 0)
                        {
                            stdname = SqlDataReaderStd.GetValue(2).ToString();
                        }
                        else
                        {
                            stdname = SqlDataReaderStd.GetValue(1).ToString();
                        }
                        vedios.Add(new CommentVedio() { ServerVideoCommentID = int.Parse(SqlDataReaderStd.GetValue(0).ToString()), StudentName = stdname, AdminName = SqlDataReaderStd.GetValue(2).ToString(), VideoComment = SqlDataReaderStd.GetValue(3).ToString(), VideoCommentDate = DateTime.Parse(SqlDataReaderStd.GetValue(5).ToString()).ToString(), ServerStudentID = int.Parse(SqlDataReaderStd.GetValue(7).ToString()) });
                    }

                    lstStudentnotifi.ItemsSource = vedios;

                    SqlDataReaderStd.Close();
                    SqlConnectionStd.Close();
                }

                IsRefrishing = false;
            }
            catch (Exception ex)
            {
                IsRefrishing = false;
                await DisplayAlert("خطأ", "من فضلك تأكد من البيانات" + ex, "ok");
            }
        }
        /// <summary>
        /// Handles the web view's navigation-finished event and hides the loading state. It does
        /// this whatever the outcome of the navigation.
        /// </summary>
        private void OnWebViewNavigated(object sender, EventArgs eventArgs)
        {
            IsLoading = false;
        }
        private void BtnVedio_Clicked(object sender, EventArgs e)
        {
            
        }

        private void WpView_SizeChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Inserts the comment, writes a notification row and reloads the list, all on one
        /// connection. Null or empty text returns at once with nothing written.
        /// </summary>
        private void BtnSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(TxtComment.Text)) { return; }

                // One timestamp is taken so that the comment row and the notification row carry
                // the same date.
                DateTime dtime = DateTime.Now;
                List<CommentVedio> vedios = new List<CommentVedio>();
                using (SqlConnection SqlConnectionStd = new SqlConnection(DBConnection.ConnectionString))
                {
                    if (SqlConnectionStd.State == ConnectionState.Closed) { SqlConnectionStd.Open(); }
                    // Sets ServerAdminID to 0 and VideoCommentVisible to 'yes'. The new comment
                    // therefore passes the visibility filter of the reload below and shows under
                    // this student's name.
                    SqlCommand SqlCommandStd = new SqlCommand("insert Into TblServerComment(ServerVideoID,ServerStudentID,ServerAdminID,VideoComment,VideoCommentDate,VideoCommentVisible)values('" + GlobalVedioID.ToString() + "','" + GlobalID.ToString() + "',0,@VideoComment,@daterecieved,'yes')", SqlConnectionStd);
                    SqlCommandStd.Parameters.Add("@VideoComment", SqlDbType.NVarChar); SqlCommandStd.Parameters["@VideoComment"].Value = TxtComment.Text.Trim();
                    SqlCommandStd.Parameters.Add("@daterecieved", SqlDbType.DateTime); SqlCommandStd.Parameters["@daterecieved"].Value = dtime;
                    SqlCommandStd.ExecuteNonQuery();

                    //send notifiy

                    string stdname = "";
                    // Reads the student's display name for the notification. If no row matches,
                    // stdname stays empty and the message has a blank name.
                    SqlDataReader SqlDataReaderName = new SqlCommand("Select ServerStudentID,StudentName From TblServerStudent where ServerStudentID='" + GlobalID.ToString() + "'", SqlConnectionStd).ExecuteReader();
                    while (SqlDataReaderName.Read())
                    {
                        stdname = SqlDataReaderName.GetValue(1).ToString();
                    }
                    SqlDataReaderName.Close();

                    // Builds the notification text from the student's name and the video name.
                    string notifi = "قام الطالب " + stdname + " بالتعليق على محاضرة " + Globalvedionam;
                    // NotificationTypeID holds the video id and NotificationType is 'comment'. The
                    // notification is marked visible and not yet seen, and it reuses the comment's
                    // timestamp.
                    SqlCommand SqlCommand2 = new SqlCommand("insert Into ServerStudNotification(ServerStudentID,ServerAdminID,NotificationTypeID,NotificationType,StudNotificationData,StudNotificationDate,StudNotificationVisible,StudNotificationSeen)values('" + GlobalID.ToString() + "',0,'" + GlobalVedioID.ToString() + "',N'comment',@StudNotificationData,@daterecieved,'yes','no')", SqlConnectionStd);
                    SqlCommand2.Parameters.Add("@StudNotificationData", SqlDbType.NVarChar); SqlCommand2.Parameters["@StudNotificationData"].Value = notifi;
                    SqlCommand2.Parameters.Add("@daterecieved", SqlDbType.DateTime); SqlCommand2.Parameters["@daterecieved"].Value = dtime;
                    SqlCommand2.ExecuteNonQuery();

                    // Reloads with the same query and name rule as the constructor, so the new
                    // comment appears at the top, since it has the highest id.
                    lstStudentnotifi.ItemsSource = null;
                    SqlDataReader SqlDataReaderStd = new SqlCommand("Select ServerVideoCommentID,StudentName,AdminName,VideoComment,VideoCommentVisible,VideoCommentDate,ServerVideoID,ServerStudentID From VWServerComment where ServerVideoID='" + GlobalVedioID.ToString() + "' AND VideoCommentVisible = 'yes' order by ServerVideoCommentID desc", SqlConnectionStd).ExecuteReader();
                    while (SqlDataReaderStd.Read())
                    {
                        string stdname1 = "";
                        if (int.Parse(SqlDataReaderStd.GetValue(7).ToString()) == 0)
                        {
                            stdname1 = SqlDataReaderStd.GetValue(2).ToString();
                        }
                        else
                        {
                            stdname1 = SqlDataReaderStd.GetValue(1).ToString();
                        }
                        vedios.Add(new CommentVedio() { ServerVideoCommentID = int.Parse(SqlDataReaderStd.GetValue(0).ToString()), StudentName = stdname1, AdminName = SqlDataReaderStd.GetValue(2).ToString(), VideoComment = SqlDataReaderStd.GetValue(3).ToString(), VideoCommentDate = DateTime.Parse(SqlDataReaderStd.GetValue(5).ToString()).ToString(), ServerStudentID = int.Parse(SqlDataReaderStd.GetValue(7).ToString()) });
                    }

                    lstStudentnotifi.ItemsSource = vedios;

                    // The text box is cleared only after the inserts and the reload have all
                    // succeeded. If any step throws, the typed text stays in the box.
                    TxtComment.Text = "";
                    SqlDataReaderStd.Close();
                    SqlConnectionStd.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Only comments whose ServerStudentID equals GlobalID can be hidden; selecting anyone
        /// else's comment does nothing. The null check handles the event raised when the selection
        /// is cleared.
        /// </summary>
        async private void lstStudentnotifi_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) { return; }
            CommentVedio record = (CommentVedio)e.SelectedItem;
            int comid = record.ServerVideoCommentID;

            if(record.ServerStudentID == GlobalID)
            {
                if (await DisplayAlert("سؤال", "هل تريد حذف هذا التعليق", "نعم", "لا"))
                {
                    List<CommentVedio> vedios = new List<CommentVedio>();

                    using (SqlConnection SqlConnectionStd = new SqlConnection(DBConnection.ConnectionString))
                    {
                        if (SqlConnectionStd.State == ConnectionState.Closed) { SqlConnectionStd.Open(); }
                        // Hides the comment rather than deleting it: setting VideoCommentVisible
                        // to 'no' keeps the row but removes it from every query on this page,
                        // because they all filter on 'yes'.
                        SqlCommand SqlCommandStd = new SqlCommand("UPDATE TblServerComment SET VideoCommentVisible='no' WHERE ServerVideoCommentID='" + comid.ToString() + "'", SqlConnectionStd);
                        SqlCommandStd.ExecuteNonQuery();

                        lstStudentnotifi.ItemsSource = null;
                        // Reloads the list with the shared query so that the hidden comment
                        // disappears from the view.
                        SqlDataReader SqlDataReaderStd = new SqlCommand("Select ServerVideoCommentID,StudentName,AdminName,VideoComment,VideoCommentVisible,VideoCommentDate,ServerVideoID,ServerStudentID From VWServerComment where ServerVideoID='" + GlobalVedioID.ToString() + "' AND VideoCommentVisible = 'yes' order by ServerVideoCommentID desc", SqlConnectionStd).ExecuteReader();
                        while (SqlDataReaderStd.Read())
                        {
                            string stdname1 = "";
                            if (int.Parse(SqlDataReaderStd.GetValue(7).ToString()) == 0)
                            {
                                stdname1 = SqlDataReaderStd.GetValue(2).ToString();
                            }
                            else
                            {
                                stdname1 = SqlDataReaderStd.GetValue(1).ToString();
                            }
                            vedios.Add(new CommentVedio() { ServerVideoCommentID = int.Parse(SqlDataReaderStd.GetValue(0).ToString()), StudentName = stdname1, AdminName = SqlDataReaderStd.GetValue(2).ToString(), VideoComment = SqlDataReaderStd.GetValue(3).ToString(), VideoCommentDate = DateTime.Parse(SqlDataReaderStd.GetValue(5).ToString()).ToString(), ServerStudentID = int.Parse(SqlDataReaderStd.GetValue(7).ToString()) });
                        }

                        lstStudentnotifi.ItemsSource = vedios;

                        SqlDataReaderStd.Close();
                        SqlConnectionStd.Close();
                    }
                }
            }
            
        }
  }
}
