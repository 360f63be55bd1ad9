/*
 * Builds the sign-up page in code: four pickers linked by selection handlers, six entries, a red
 * alert label, a sign-up button and a busy indicator. They are laid out right-to-left over a
 * background image. Static helpers create the pickers, the rounded icon frames and the white field
 * frames, so every row shares one style. The fields are assigned in InitializeComponent and must
 * be set before any of the wired handlers reads them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MagicGradients;
using Plugin.InputKit.Shared.Controls;

namespace NewTeacher.FStudent
{
    public partial class FrmStudentSinUP : ContentPage
    {
        /// <summary>
        /// Each picker's SelectedIndexChanged is wired in InitializeComponent. A change of stage
        /// reloads the groups through LoadGroub.
        /// </summary>
        Picker CmbGover, CmbCenter, CmbStage, CmbGroub;
        Entry TxtUserName, TxtEmail, TxtPhon, TxtFatherPhon, TxtPassword, TxtConfirm;
        /// <summary>
        /// lblAlert sits under the confirm field inside confirmGroup. It starts with no text.
        /// </summary>
        Label lblAlert;
        Button BtnLogin;
        /// <summary>
        /// Waiter sits in its own StackLayout below the ScrollView, outside the scrolled form.
        /// </summary>
        ActivityIndicator Waiter;

        /// <summary>
        /// Builds the whole page in code. Field order runs from governorate through group, then
        /// name, contacts and passwords, matching the order the student fills them in.
        /// </summary>
        private void InitializeComponent()
        {
            var mainColor = Color.FromRgb(30, 10, 55);

            BackgroundImageSource = LoadImage("NewTeacher.FImages.login.jpg");
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, false);
            FlowDirection = FlowDirection.RightToLeft;

            var title = new Label
            {
                Text = "تسجيل اشتراك",
                TextColor = mainColor,
                FontSize = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 20, 0, 20)
            };
            Grid.SetRow(title, 0);

            CmbGover = CreatePicker(mainColor);
            CmbGover.SelectedIndexChanged += CmbGover_SelectedIndexChanged;

            CmbCenter = CreatePicker(mainColor);
            CmbCenter.SelectedIndexChanged += OnCmbCenter;

            CmbStage = CreatePicker(mainColor);
            CmbStage.SelectedIndexChanged += (sender, e) => LoadGroub();

            CmbGroub = CreatePicker(mainColor);
            CmbGroub.SelectedIndexChanged += CmbGroub_SelectedIndexChanged;

            TxtUserName = new Entry
            {
                Placeholder = "اسم الطالب",
                PlaceholderColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                TextColor = mainColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };

            TxtEmail = new Entry
            {
                Placeholder = "البريد الاكترونى",
                PlaceholderColor = mainColor,
                TextColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                Keyboard = Keyboard.Email,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };

            TxtPhon = new Entry
            {
                Placeholder = "تليفون الطالب",
                PlaceholderColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Telephone,
                TextColor = mainColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };

            TxtFatherPhon = new Entry
            {
                Placeholder = "تليفون ولى الامر",
                PlaceholderColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Telephone,
                TextColor = mainColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };

            TxtPassword = new Entry
            {
                Placeholder = "الرقم السرى",
                PlaceholderColor = mainColor,
                TextColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                IsPassword = true,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };

            TxtConfirm = new Entry
            {
                Placeholder = "تأكيد تارقم السرى",
                PlaceholderColor = mainColor,
                TextColor = mainColor,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
                IsPassword = true,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };
            TxtConfirm.Completed += TxtConfirm_Completed;
            TxtConfirm.TextChanged += TxtConfirm_TextChanged;

            lblAlert = new Label
            {
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var separator = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                Padding = new Thickness(0),
                Children =
                {
                    new Grid
                    {
                        Children =
                        {
                            new BoxView
                            {
                                BackgroundColor = Color.Black,
                                HeightRequest = 1,
                                WidthRequest = 150,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center
                            }
                        }
                    }
                }
            };

            var confirmGroup = new StackLayout
            {
                Children =
                {
                    CreateFieldFrame(new Thickness(10, 4, 10, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateIcon("NewTeacher.FImages.lock.jpg", true), TxtConfirm }
                    }),
                    lblAlert
                }
            };
            Grid.SetRow(confirmGroup, 3);

            var emailRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Opacity = 0.8,
                Children = { CreateIcon("NewTeacher.FImages.email.png", false), TxtEmail }
            };

            var form = new StackLayout
            {
                Children =
                {
                    WrapInStack(CreateFieldFrame(new Thickness(8, 4, 8, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2),
                        Children = { CreateIcon("NewTeacher.FImages.book.jpg", true), CmbGover }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(8, 4, 8, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2),
                        Children = { CreateIcon("NewTeacher.FImages.book.jpg", true), CmbCenter }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(8, 4, 8, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2),
                        Children = { CreateIcon("NewTeacher.FImages.book.jpg", true), CmbStage }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(8, 0, 8, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2),
                        Children = { CreateIcon("NewTeacher.FImages.book.jpg", true), CmbGroub }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(8, 4, 8, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(2),
                        Children = { CreateIcon("NewTeacher.FImages.avatar.png", true), TxtUserName }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(10, 4, 10, 4), 1, emailRow)),
                    WrapInStack(CreateFieldFrame(new Thickness(10, 4, 10, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateIcon("NewTeacher.FImages.phon.jpg", true), TxtPhon }
                    })),
                    WrapInStack(CreateFieldFrame(new Thickness(10, 4, 10, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateIcon("NewTeacher.FImages.phon.jpg", true), TxtFatherPhon }
                    })),
                    separator,
                    WrapInStack(CreateFieldFrame(new Thickness(10, 4, 10, 4), 0.8, new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { CreateIcon("NewTeacher.FImages.lock.jpg", true), TxtPassword }
                    })),
                    confirmGroup
                }
            };
            Grid.SetRow(form, 1);

            BtnLogin = new Button
            {
                Margin = new Thickness(40, 25, 40, 0),
                BackgroundColor = Color.Black,
                CornerRadius = 30,
                Padding = new Thickness(10),
                Text = "اشتراك",
                FontSize = 30,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Orange,
                BorderColor = Color.White,
                BorderWidth = 1
            };
            Grid.SetRow(BtnLogin, 2);
            BtnLogin.Clicked += BtnSignUp_Clicked;

            var grid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { title, form, BtnLogin }
            };

            Waiter = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.Red
            };
            Grid.SetRow(Waiter, 0);

            Content = new StackLayout
            {
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.Start,
                            Children = { grid }
                        }
                    },
                    new StackLayout { Children = { Waiter } }
                }
            };
        }

        private static ImageSource LoadImage(string resource)
        {
            // The cast assumes ClassImages yields an ImageSource; no service provider is passed,
            // so ProvideValue must not need one.
            return (ImageSource)new ClassImages { source = resource }.ProvideValue(null);
        }

        /// <summary>
        /// All four pickers share this style: large bold text in the caller's colour, filling the
        /// row, with the same 20-unit right margin the entries use.
        /// </summary>
        private static Picker CreatePicker(Color textColor)
        {
            return new Picker
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Picker)),
                TextColor = textColor,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 20, 0)
            };
        }

        private static Frame CreateIcon(string resource, bool aspectFill)
        {
            var image = new Image
            {
                Source = LoadImage(resource),
                Margin = new Thickness(0)
            };
            // When false, the image keeps the default AspectFit, as the email icon does.
            if (aspectFill)
                image.Aspect = Aspect.AspectFill;

            // A 40x30 frame with radius 30 rounds the icon's corners.
            return new Frame
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                WidthRequest = 40,
                CornerRadius = 30,
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                Content = image
            };
        }

        /// <summary>
        /// Opacity is 1 only for the email field; every other field passes 0.8.
        /// </summary>
        private static Frame CreateFieldFrame(Thickness margin, double opacity, View content)
        {
            // Every field frame is white with a black border and a corner radius of 30. Only the
            // margin, opacity and content change from call to call.
            return new Frame
            {
                Margin = margin,
                BackgroundColor = Color.White,
                BorderColor = Color.Black,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 30,
                Opacity = opacity,
                Content = content
            };
        }

        private static StackLayout WrapInStack(View view)
        {
            // Gives each field frame its own StackLayout inside the form.
            return new StackLayout { Children = { view } };
        }
    }
}
