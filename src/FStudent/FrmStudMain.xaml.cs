/*
 * Implements the student's main tabbed page: it stores the login values passed to the constructor,
 * locks or unlocks features by the account's active status, and rotates two carousels on a timer.
 * Every 3.5-second tick hops to the main thread to re-apply the active check, advance both
 * carousel positions and refresh the notification count from ChekServerNotifi.count. The rest is
 * tap and selection handlers that either switch to another tab or push a new page, usually after
 * briefly showing and hiding the shared loading overlay. The timer starts in the constructor,
 * restarts in OnAppearing and stops in OnDisappearing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.Connectivity;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using System.Timers;
using System.Net.Http;

using Xamarin.Forms.PlatformConfiguration;
namespace NewTeacher.FStudent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class FrmStudMain : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so tim_Elapsed must marshal any
        /// control access to the main thread.
        /// </summary>
        private Timer tim;
        int GlobalStagID;
        string GlobalUserName;
        /// <summary>
        /// Static, so it is shared across all instances; each new FrmStudMain overwrites it with
        /// its own ID.
        /// </summary>
        public static int GlobalID;
        string GlobalActive;
        string GlobalLocal;
        string GlobalOnlin;
        /// <summary>
        /// Static copy of the Active value from the most recent constructor call, readable without
        /// a page instance.
        /// </summary>
        public static string GlobalMessage;
        public FrmStudMain(int ID, int StagID, string name, string Active, string local, string onlin)
        {
            // Must run first: chekActive, lblCount, carouselView and carouselAlert are all
            // controls created by the markup.
            InitializeComponent();
            GlobalStagID = StagID;
            GlobalUserName = name;
            GlobalID = ID;
            GlobalActive = Active;
            GlobalLocal = local;
            GlobalOnlin = onlin;
            // Android-only setting that moves the tab bar to the bottom; other platforms ignore
            // it.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            GlobalMessage= GlobalActive;
            // Applies the lock state once before the first tick, so the page never shows enabled
            // controls for an inactive account.
            chekActive();
            tim = new Timer();
          
            tim.Interval = 3500;
            tim.Elapsed += tim_Elapsed;
            tim.Start();
            // Seeds the badge immediately; otherwise it would show its markup value until the
            // first tick, 3.5 s later.
            lblCount.Text = ChekServerNotifi.count.ToString();
            
            List<string> L1 = new List<string>
            {
                "Image1.jpg",
                "Image2.jpg",
                "SplashScreen.png"


            };
            // Three items, matching the 0–2 range that tim_Elapsed cycles SlidePosition through.
            carouselView.ItemsSource = L1;
        
            Load();
            // Only the alert carousel gets a template set in code; carouselView's item display
            // comes from the markup.
            carouselAlert.ItemTemplate = CreateAlertTemplate();
            PageUpdate();
        }
        /// <summary>
        /// Looks up an embedded resource named "SoundEffect." plus the file name in App's assembly;
        /// GetManifestResourceStream returns null when no resource has that name.
        /// </summary>
        Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream("SoundEffect." + filename);
            return stream;
        }
        private async void Load()
        {
            var assembly = IntrospectionExtensions.GetTypeInfo(typeof(App)).Assembly;
            string localFilePath = "Image4.png";
            string resourceID = "SoundEffect.Image4.png";
        }
        /// <summary>
        /// Both branches set the same nine controls to opposite states, so the result depends only
        /// on GlobalActive. It compares against one fixed literal, and any other value, including
        /// null, unlocks everything. Tab 2 to Tab 4 are locked, but the first tab stays usable.
        /// </summary>
        private void chekActive()
        {
            if (GlobalActive == "غير نشط")
            {
                FrmActive.IsVisible = true;
                StkActive.IsVisible = true;
                
               
                BtnBook.IsEnabled=false;
                BtnStudentVidew.IsEnabled=false;
                exam.IsEnabled=false;
                profil.IsEnabled=false;
                Tab2.IsEnabled=false;
                Tab3.IsEnabled = false;
                Tab4.IsEnabled = false;


            }
            else
            {
                FrmActive.IsVisible = false;
                StkActive.IsVisible = false;
              
                BtnBook.IsEnabled=true;
                BtnStudentVidew.IsEnabled=true;
                exam.IsEnabled=true;
                profil.IsEnabled=true;
                Tab2.IsEnabled=true;
                Tab3.IsEnabled = true;
                Tab4.IsEnabled = true;


            }
            
        }
        /// <summary>
        /// Wraps at 3, so the main carousel shows positions 1, 2, 0, 1, … with one step per tick, a
        /// full loop every 10.5 s.
        /// </summary>
        int SlidePosition=0;
        /// <summary>
        /// Wraps at 5: positions 1, 2, 3, 4, 0, … on the alert carousel, a full loop every 17.5 s.
        /// </summary>
        int SlidePositionAlert=0;
        /// <summary>
        /// Fixed value passed to FrmPay on every pay tap.
        /// </summary>
        private string ChkFawry = "yes";

        protected void tim_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer ticks on a pool thread: the count is read there and the page is changed on the main thread.
            string count = ChekServerNotifi.count.ToString();
            Device.BeginInvokeOnMainThread(() =>
            {
             chekActive();
                // Both counters only change inside this main-thread callback, so ticks never race
                // on them.
                SlidePosition++;
                 SlidePositionAlert++;
                // البوستر الاول/////
                if (SlidePosition == 3)
                {
                    SlidePosition = 0;
                    
                }
                /// الاشعارات 
                    if (SlidePositionAlert == 5)
                    {
                        SlidePositionAlert = 0;
                        
                    }
                carouselView.Position = SlidePosition;
            carouselAlert.Position = SlidePositionAlert;
            lblCount.Text = count;
            });
        }

        // The timer runs only while the page is shown.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            tim.Start();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            tim.Stop();
        }

     
        /// <summary>
        /// Switches tabs without navigation; the button is disabled by chekActive for inactive
        /// accounts.
        /// </summary>
        private void BtnStudentVidew_Clicked(object sender, EventArgs e)
        {
            try
            {
                
                   this.CurrentPage = Tab2;
                
            }
            catch (Exception)
            {
             
            }
        }
        /// <summary>
        /// Goes to the same tab as BtnExam_Clicked.
        /// </summary>
        private void BtnBook_Clicked(object sender, EventArgs e)
        {
            this.CurrentPage = Tab3;

        }
        /// <summary>
        /// Goes to the same tab as BtnQustion_Clicked.
        /// </summary>
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            try
            {
               

                this.CurrentPage = Tab4;

                
            }
            catch (Exception)
            {

                
            }
        }
        /// <summary>
        /// Handlers from here to OnItemSelected are wired from markup and do nothing when raised.
        /// </summary>
        private void profil_Clicked(object sender, EventArgs e)
        {


        }

        private void exam_Clicked(object sender, EventArgs e)
        {

        }

        private void Button_Clicked(object sender, EventArgs e)
        {

        }

        private async void ImageButton_Clicked_1(object sender, EventArgs e)
        {

        }

        private async void ImageButton_Clicked_2(object sender, EventArgs e)
        {

        }

        private async void ImageButton_Clicked_3(object sender, EventArgs e)
        {

        }

        private void BtnPart_Pressed(object sender, EventArgs e)
        {

        }


        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Each pass runs Init, Show, a short delay and Hide on the loading overlay before pushing
        /// the next page; this order recurs in the handlers below.
        /// </summary>
        private async void lstStudentPartVedios_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // A PartVedio cast, so the list must be bound to PartVedio items; any other item
                // type throws and lands in the catch.
                PartVedio item = (PartVedio)e.SelectedItem;

                int IDPart = item.ServerPartVideoID;
                ///التحميل
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                
                //////2
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                await Task.Delay(100);
                //////3   
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                await this.Navigation.PushAsync(new StudentVedioUnits(GlobalID, GlobalStagID, IDPart, GlobalOnlin, GlobalLocal));
                // Clearing the selection lets the same row be tapped again. Clearing raises
                // ItemSelected again with a null item, which throws on ServerPartVideoID and is
                // absorbed by the catch.
                lstStudentPartVedios.SelectedItem = null;
            }
            catch (Exception)
            {
                lstStudentPartVedios.SelectedItem = null;
            }

        }

        private async void BtnPay_Clicked(object sender, EventArgs e)
        {
            // Disabled across the awaits so a second tap cannot push a second FrmPay; PushAsync
            // completes once the page is shown, not when it closes.
            BtnPay.IsEnabled = false;
            ///التحميل
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                //////2
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
           await Task.Delay(2000);
                //////3   
          
           DependencyService.Get<ILodingPageService>().HideLoadingPage();
            await this.Navigation.PushAsync(new FrmPay(GlobalID, ChkFawry));
            BtnPay.IsEnabled = true;
        }

        private void BtnExam_Clicked(object sender, EventArgs e)
        {
            

                    this.CurrentPage = Tab3;
            
        }
        private void BtnQustion_Clicked(object sender, EventArgs e)
        {


this.CurrentPage = Tab4;

        }

        private async void BtnLevel_Clicked(object sender, EventArgs e)
        {

            // Locks the profile control during the push, the same double-tap guard the other
            // buttons use.
            profil.IsEnabled = false;
            ///التحميل
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                //////2
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
           await Task.Delay(100);
                //////3   
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            await this.Navigation.PushAsync(new FrmStudentReport(GlobalID,GlobalStagID,GlobalOnlin,GlobalLocal));
            profil.IsEnabled = true;
        }
        private void BtnProfile_Clicked(object sender, EventArgs e)
        {
            
            // Not awaited, so nothing stops repeated taps from stacking several profile pages.
            this.Navigation.PushAsync(new FrmSudProfile(GlobalID,GlobalStagID));

        }

        private void btn2_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new FrmStudentNptifi(GlobalID));

        }

        private async void lstQuestionPart_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The list holds a different item type per mode: PartVedio when GlobalOnlin is
                // exactly "yes", ViewPartVedioLocal otherwise. Both branches push FrmLessonQustion
                // with the same arguments.
                if (GlobalOnlin == "yes")
                {
                    PartVedio item = (PartVedio)e.SelectedItem;
                    int IDPart = item.ServerPartVideoID;

                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                    await Task.Delay(2000);
                    //////3   
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await this.Navigation.PushAsync(new FrmLessonQustion(GlobalID, IDPart));
                }
                else
                {

                    // If the mode and the bound item type disagree, this cast throws and the catch
                    // only clears the selection.
                    ViewPartVedioLocal item = (ViewPartVedioLocal)e.SelectedItem;
                    int IDPart = item.ServerPartVideoID;

                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                    await Task.Delay(2000);
                    //////3   
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    await this.Navigation.PushAsync(new FrmLessonQustion(GlobalID, IDPart));
                }
                // As in lstStudentPartVedios_ItemSelected, the reset re-raises the event with a
                // null item, which the catch absorbs.
                lstQuestionPart.SelectedItem = null;
            }
            catch (Exception)
            {
                lstQuestionPart.SelectedItem = null;
            }
        }

        private async void BtnStudent_Clicked(object sender, EventArgs e)
        {
            // Same guard as BtnPay: re-enabled only after the push finishes.
            BtnStudent.IsEnabled = false;
            ///التحميل
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            //////2
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            await Task.Delay(100);
            //////3   
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
          
            await this.Navigation.PushAsync(new FrmSudProfile(GlobalID, GlobalStagID));
            BtnStudent.IsEnabled = true;
        }

        private async void BtnLast_Clicked(object sender, EventArgs e)
        {
            BtnLast.IsEnabled = false;
            ///التحميل
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            //////2
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            await Task.Delay(100);
            //////3   
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            await this.Navigation.PushAsync(new FrmLastExamMonth(GlobalID, GlobalStagID));
            BtnLast.IsEnabled = true;
        }

        private async void BtnNew_Clicked(object sender, EventArgs e)
        {
         
            BtnNew.IsEnabled = false;
            ///التحميل
            DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
            //////2
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            await Task.Delay(100);
            //////3   
            DependencyService.Get<ILodingPageService>().HideLoadingPage();
            // Maps the mode flag to the exam source name: "yes" gives "online", and any other
            // value, including null, gives "local".
            string Type="";
            if (GlobalOnlin == "yes")
            {
                   Type = "online";

            }
            else
            {
                Type ="local";

            }

            // Passes the exam source name built above, so FrmNewExamMonth gets the same mode that
            // lstQuestionPart_ItemSelected keys its item type on.
            await this.Navigation.PushAsync(new FrmNewExamMonth(GlobalID,GlobalStagID,Type));
            
         
            BtnNew.IsEnabled = true;
        }
    }
}
