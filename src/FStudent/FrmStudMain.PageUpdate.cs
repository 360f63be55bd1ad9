/*
 * Loads the student main page's data from SQL Server and builds the item templates its lists and
 * carousels use. The constructor builds the controls and then calls PageUpdate, which opens one
 * connection and, depending on the GlobalLocal and GlobalOnlin flags, reads visible part videos
 * for the current stage into the two part lists. It then reads the stage's visible alerts into the
 * alert carousel. The three static template factories each build one item view: an image, an alert
 * text and a framed part-video name. Any failure in PageUpdate ends in a single error dialog
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewTeacher.FStudent
{
    public partial class FrmStudMain : TabbedPage
    {
        /// <summary>
        /// Runs from the constructor without being awaited, and its only await is inside the catch,
        /// so all queries run synchronously before the constructor returns. Any exception, whether
        /// from the connection, a query or an int.Parse, is caught here and shows a fixed error
        /// dialog with an "ok" button. Lists already assigned before the failure keep their items.
        /// </summary>
        async void PageUpdate()
        {
            try
            {

                lblUser.Text = "مرحبا بك / " + GlobalUserName;
                // Both lists are cleared first, so if no flag combination below matches (for
                // example both flags "no"), they stay empty while alerts are still loaded.
                lstStudentPartVedios.ItemsSource = null;
                lstQuestionPart.ItemsSource = null;

                // StudList holds the rows shown in lstStudentPartVedios. In the local-only branch,
                // placelist holds a second query's rows for lstQuestionPart.
                List<PartVedio> StudList = new List<PartVedio>();
                List<ViewPartVedioLocal> placelist = new List<ViewPartVedioLocal>();




                using (var MySQLConn = new SqlConnection(DBConnection.ConnectionString))
                {
                    // The connection was created on the line above, so it is closed here and the
                    // block runs.
                    if (MySQLConn.State == System.Data.ConnectionState.Closed)
                    {



                        MySQLConn.Open();

                        // Local-only mode reads the student list from the VWServerPartLocal view
                        // and the question list from TblServerPartVideo, so the two lists can
                        // differ.
                        if (GlobalLocal == "yes" && GlobalOnlin == "no")
                        {
                            // The query returns every visible part for all stages, and the stage
                            // filter is applied row by row below. Column 1 is ServerStageID, and
                            // ORDER BY puts the newest IDs first. For example, with GlobalStagID
                            // 3, rows (12, stage 3), (10, stage 5) and (9, stage 3) give a list
                            // holding IDs 12 and 9 in that order.
                            var PartReader = new SqlCommand("Select ServerPartVideoID,ServerStageID ,PartVideoName,PartVideoVisible From VWServerPartLocal where PartVideoVisible='yes' ORDER BY ServerPartVideoID DESC", MySQLConn).ExecuteReader();

                            //While Row Reader
                            while (PartReader.Read())
                            {
                                //Add it if it belongs to the current stage
                                if (int.Parse(PartReader.GetValue(1).ToString()) == GlobalStagID)
                                {
                                    // PartVideoVisible (column 3) is read but not stored, because
                                    // the WHERE clause already limits rows to 'yes'.
                                    StudList.Add(


                                              new PartVedio
                                              {
                                                  ServerPartVideoID = int.Parse(PartReader.GetValue(0).ToString()),
                                                  ServerStageID = int.Parse(PartReader.GetValue(1).ToString()),
                                                  PartVideoName = PartReader.GetValue(2).ToString()
                                              });

                                }


                            }

                            //Close SQLDataReader
                            PartReader.Close();

                            // The list is assigned only after the reader is closed, so the same
                            // connection can run the next command.
                            lstStudentPartVedios.ItemsSource = StudList;



                            // A second query on the same connection, which only works because
                            // PartReader was closed above.
                            var LocalPartReader = new SqlCommand("Select ServerPartVideoID,ServerStageID ,PartVideoName,PartVideoVisible From TblServerPartVideo where PartVideoVisible='yes' ORDER BY ServerPartVideoID DESC", MySQLConn).ExecuteReader();

                            //While Row Reader
                            while (LocalPartReader.Read())
                            {
                                //Add it if it belongs to the current stage
                                if (int.Parse(LocalPartReader.GetValue(1).ToString()) == GlobalStagID)
                                {
                                    placelist.Add(


                                              new ViewPartVedioLocal
                                              {
                                                  ServerPartVideoID = int.Parse(LocalPartReader.GetValue(0).ToString()),
                                                  ServerStageID = int.Parse(LocalPartReader.GetValue(1).ToString()),
                                                  PartVideoName = LocalPartReader.GetValue(2).ToString()
                                              });

                                }


                            }

                            //Close SQLDataReader
                            LocalPartReader.Close();



                            // In this mode the question list gets its own rows, unlike the online
                            // branches, which reuse StudList for both lists.
                            lstQuestionPart.ItemsSource = placelist;
                        }
                        else if (GlobalOnlin == "yes" && GlobalLocal == "no")
                        {
                            // Online-only mode reads parts directly from TblServerPartVideo.
                            var PartReader = new SqlCommand("Select ServerPartVideoID,ServerStageID ,PartVideoName,PartVideoVisible From TblServerPartVideo where PartVideoVisible='yes' ORDER BY ServerPartVideoID DESC", MySQLConn).ExecuteReader();

                            //While Row Reader
                            while (PartReader.Read())
                            {
                                //Add it if it belongs to the current stage
                                if (int.Parse(PartReader.GetValue(1).ToString()) == GlobalStagID)
                                {
                                    StudList.Add(


                                              new PartVedio
                                              {
                                                  ServerPartVideoID = int.Parse(PartReader.GetValue(0).ToString()),
                                                  ServerStageID = int.Parse(PartReader.GetValue(1).ToString()),
                                                  PartVideoName = PartReader.GetValue(2).ToString()
                                              });

                                }


                            }

                            //Close SQLDataReader
                            PartReader.Close();

                            lstStudentPartVedios.ItemsSource = StudList;





                          
                            // The same list instance backs both views, so both show identical
                            // items.
                            lstQuestionPart.ItemsSource = StudList;
                        }
                        else if (GlobalOnlin == "yes" && GlobalLocal == "yes")
                        {
                            var PartReader = new SqlCommand("Select ServerPartVideoID,ServerStageID ,PartVideoName,PartVideoVisible From TblServerPartVideo where PartVideoVisible='yes' ORDER BY ServerPartVideoID DESC", MySQLConn).ExecuteReader();

                            //While Row Reader
                            while (PartReader.Read())
                            {
                                //Add it if it belongs to the current stage
                                if (int.Parse(PartReader.GetValue(1).ToString()) == GlobalStagID)
                                {
                                    StudList.Add(


                                              new PartVedio
                                              {
                                                  ServerPartVideoID = int.Parse(PartReader.GetValue(0).ToString()),
                                                  ServerStageID = int.Parse(PartReader.GetValue(1).ToString()),
                                                  PartVideoName = PartReader.GetValue(2).ToString()
                                              });

                                }


                            }

                            //Close SQLDataReader
                            PartReader.Close();

                            lstStudentPartVedios.ItemsSource = StudList;





                            
                            lstQuestionPart.ItemsSource = StudList;
                        }
                      

                        // Acts as a flag: it becomes 1 once any alert row is read.
                        int alertFound = 0;

                        List<string> AlertList = new List<string>();


                        // Unlike the part queries, the stage filter here is done by SQL through
                        // the @StageID parameter. The value is passed as a string, so SQL Server
                        // converts it to the column's type.
                        var AlertCmd = new SqlCommand("Select ServerAlertID,ServerStageID,Alert,AlertVisible From TblServerAlert where AlertVisible='yes' and ServerStageID=@StageID", MySQLConn);
                        AlertCmd.Parameters.AddWithValue("@StageID", GlobalStagID.ToString());
                        var AlertReader = AlertCmd.ExecuteReader();
                        while (AlertReader.Read())
                        {

                            alertFound = 1;
                            // Only the alert text (column 2) is kept, and these strings become the
                            // carousel items.
                            AlertList.Add(AlertReader.GetValue(2).ToString());

                        }
                        // The connection is closed once reading is done, and the using block then
                        // disposes it.
                        MySQLConn.Close();

                        // Each alert string is bound as a whole item, which matches
                        // CreateAlertTemplate binding to ".".
                        carouselAlert.ItemsSource = AlertList;



                        // With no alerts for the stage, the alert panel is hidden. This method
                        // never sets it visible again.
                        if (alertFound == 0)
                        {
                            StkAlert.IsVisible = false;
                        }
                    }

                   
                    
                }

            }
            catch (Exception x)
            {
                // Shows a fixed title and message whatever the exception type was. The exception
                // itself is not shown or logged.
                await DisplayAlert("خطأ", "من فضلك تأكد من الاتصال", "ok");
            }

          
        }

        /// <summary>
        /// Each item is bound directly as the image source through the "." path, so items must
        /// convert to an ImageSource, such as a file name or URI string. The fixed height of 250
        /// with AspectFit scales images inside that box without cropping.
        /// </summary>
        static DataTemplate CreateImageTemplate()
        {
            // The factory lambda runs once per displayed item, so each item gets its own Image and
            // StackLayout.
            return new DataTemplate(() =>
            {
                var MyImage = new Image
                {
                    StyleId = "MyImage",
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 250
                };
                MyImage.SetBinding(Image.SourceProperty, ".");

                var stack = new StackLayout();
                stack.Children.Add(MyImage);
                return stack;
            });
        }

        /// <summary>
        /// Builds a bold, centred label whose text is the item itself, which suits the plain
        /// strings in AlertList.
        /// </summary>
        static DataTemplate CreateAlertTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    HeightRequest = 150,
                    FontSize = 14,
                    WidthRequest = 400,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(10)
                };
                label.SetBinding(Label.TextProperty, ".");

                var stack = new StackLayout();
                stack.Children.Add(label);
                return stack;
            });
        }

        /// <summary>
        /// Binds by property name to PartVideoName, so it works for both PartVedio and
        /// ViewPartVedioLocal items. It returns a ViewCell, the cell type a ListView expects,
        /// whereas the other two templates return a bare StackLayout.
        /// </summary>
        static DataTemplate CreatePartVideoTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 23,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "PartVideoName");

                var stack = new StackLayout
                {
                    Spacing = 5,
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                stack.Children.Add(label);

                // The frame wraps the white stack to give each entry a rounded green border, with
                // 10-unit side margins and 5-unit vertical margins between entries.
                var frame = new Frame
                {
                    CornerRadius = 10,
                    BorderColor = Color.Green,
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(5),
                    BackgroundColor = Color.White,
                    Content = stack
                };

                return new ViewCell { View = frame };
            });
        }

       

        /// <summary>
        /// InitializeComponent must come first because it creates the named controls, such as
        /// lblUser and the lists, that PageUpdate sets. Calling PageUpdate earlier would hit unset
        /// fields, and the catch would turn that into the error dialog.
        /// </summary>
        public FrmStudMain()
        {

            InitializeComponent();
            
            // The call is not awaited, but since PageUpdate awaits nothing before its queries
            // finish, page construction waits for the database work.
            PageUpdate();
            
        }
    }
}
