/*
 * Builds the exam page in code: a header with a timer, a counter and an end button, a question
 * card with an image, four radio choices and a text entry, and back, skip and next buttons.
 */
using FFImageLoading.Forms;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using InputKit = Plugin.InputKit.Shared.Controls;

namespace NewTeacher.FStudent
{
    public partial class FrmExamVedio : ContentPage
    {
        StackLayout StkLay;
        Label lblStopwatch, lblCount;
        Button BtnEnd, BtnLast, BtnSkip, BtnNext;
        HtmlLabel lblTypQuestion, lblQuestion;
        CachedImage QuestioImage;
        StackLayout stkRadio, stkAnswer;
        InputKit.RadioButton Chk1, Chk2, Chk3, Chk4;
        Entry TxtAnswer;

        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            ControlTemplate = (ControlTemplate)Application.Current.Resources["PageWithGradient"];

            #region Header
            lblStopwatch = new Label
            {
                Text = "00.00.00",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Green,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Frame frmStopwatch = new Frame
            {
                CornerRadius = 80,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = lblStopwatch
            };

            lblCount = new Label
            {
                Text = "0",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Frame frmCount = new Frame
            {
                CornerRadius = 100,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                HeightRequest = 60,
                WidthRequest = 60,
                Content = lblCount
            };

            BtnEnd = new Button
            {
                CornerRadius = 20,
                Text = "إنهاء الامتحان",
                HeightRequest = 50,
                WidthRequest = 80,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Orange,
                TextColor = Color.White,
                BorderColor = Color.Black
            };
            BtnEnd.Clicked += BtnEnd_Clicked;
            Frame frmEnd = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = BtnEnd
            };

            StackLayout stkHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 80,
                BackgroundColor = Color.FromHex("#931B7E"),
                Children = { frmStopwatch, frmCount, frmEnd }
            };
            #endregion Header

            #region Question
            lblTypQuestion = new HtmlLabel
            {
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            lblQuestion = new HtmlLabel
            {
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            QuestioImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                WidthRequest = 300,
                DownsampleToViewSize = true
            };

            Chk1 = new InputKit.RadioButton();
            Chk2 = new InputKit.RadioButton();
            Chk3 = new InputKit.RadioButton();
            Chk4 = new InputKit.RadioButton();
            InputKit.RadioButtonGroupView grpRadio = new InputKit.RadioButtonGroupView
            {
                VerticalOptions = LayoutOptions.Start
            };
            grpRadio.Children.Add(Chk1);
            grpRadio.Children.Add(Chk2);
            grpRadio.Children.Add(Chk3);
            grpRadio.Children.Add(Chk4);
            grpRadio.Children.Add(new Label());
            stkRadio = new StackLayout
            {
                Children = { grpRadio }
            };

            TxtAnswer = new Entry
            {
                WidthRequest = 300,
                Placeholder = "اكتب اجابتك هنا"
            };
            stkAnswer = new StackLayout
            {
                BackgroundColor = Color.FromHex("#D7D6D6"),
                Children = { TxtAnswer }
            };

            StackLayout stkQuestion = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children = { lblTypQuestion, lblQuestion, QuestioImage, stkRadio, stkAnswer }
            };
            Frame frmQuestion = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Green,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = stkQuestion
            };
            #endregion Question

            #region Buttons
            BtnLast = new Button
            {
                CornerRadius = 20,
                Text = "السابق",
                HeightRequest = 50,
                WidthRequest = 80,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                BorderColor = Color.Black
            };
            BtnLast.Clicked += BtnLast_Clicked;
            Frame frmLast = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = BtnLast
            };

            BtnSkip = new Button
            {
                CornerRadius = 20,
                Text = "تخطى",
                HeightRequest = 50,
                WidthRequest = 80,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Yellow,
                TextColor = Color.Black,
                BorderColor = Color.Black
            };
            BtnSkip.Clicked += BtnSkip_Clicked;
            Frame frmSkip = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = BtnSkip
            };

            BtnNext = new Button
            {
                CornerRadius = 20,
                Text = "التالى",
                HeightRequest = 50,
                WidthRequest = 80,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.Green,
                TextColor = Color.White,
                BorderColor = Color.Black
            };
            BtnNext.Clicked += BtnNext_Clicked;
            Frame frmNext = new Frame
            {
                CornerRadius = 20,
                BorderColor = Color.Black,
                Margin = new Thickness(10, 5, 10, 5),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Content = BtnNext
            };

            StackLayout stkButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { frmLast, frmSkip, frmNext }
            };
            #endregion Buttons

            StkLay = new StackLayout
            {
                FlowDirection = FlowDirection.RightToLeft,
                Children = { stkHeader, frmQuestion, stkButtons }
            };
            ScrollView scroll = new ScrollView
            {
                Content = StkLay
            };
            Content = new StackLayout
            {
                Children = { scroll }
            };
        }
    }
}
