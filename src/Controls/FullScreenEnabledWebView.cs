/*
 * Adds two bindable ICommand properties to the Xamarin.Forms WebView so a page can bind enter and
 * exit actions for full screen. Each CLR property only reads or writes its BindableProperty, so a
 * binding and a direct set share one stored value.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace NewTeacher.Controls
{
    // A web view whose renderer runs these commands when the video enters or leaves full screen.
    public class FullScreenEnabledWebView : WebView
    {
        /// <summary>
        /// No default value is given, so the command stays null until it is bound or set.
        /// </summary>
        public static readonly BindableProperty EnterFullScreenCommandProperty = BindableProperty.Create(nameof(EnterFullScreenCommand), typeof(ICommand), typeof(FullScreenEnabledWebView));

        public static readonly BindableProperty ExitFullScreenCommandProperty = BindableProperty.Create(nameof(ExitFullScreenCommand), typeof(ICommand), typeof(FullScreenEnabledWebView));

        public ICommand EnterFullScreenCommand
        {
            get => (ICommand)GetValue(EnterFullScreenCommandProperty);
            set => SetValue(EnterFullScreenCommandProperty, value);
        }

        public ICommand ExitFullScreenCommand
        {
            get => (ICommand)GetValue(ExitFullScreenCommandProperty);
            set => SetValue(ExitFullScreenCommandProperty, value);
        }
    }
}
