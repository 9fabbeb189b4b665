/*
 * A splash page that binds to a view model at construction. The view model's title is a fixed
 * caption plus a shortened product version, and its busy flag comes from the page's showBuy
 * argument.
 */
using AlleTia.Core;
using AlleTia.Tasks.Statics;
using AlleTia.Tasks.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlleTia.Tasks.Pages.Splash
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoPage : ContentPage
    {

        public LogoPage(bool showBuy = false)
        {
            InitializeComponent();
            BindingContext = new LogoViewModel(showBuy);
        }
    }
    public class LogoViewModel : BaseViewModel
    {
        public LogoViewModel(bool busy)
        {
            Title = "AlleTia: Задачи v" + Version;
            IsBusy = busy;
        }

        public string Version
        {
            get
            {
                return ProductInfo.SatelliteContractVersion.TrimEnd(".0".ToCharArray());
            }
        }

        public Command LinkClickCommand
        {
            get
            {
                return new Command<string>((url) =>
                {
                    Device.OpenUri(new Uri(url));
                });
            }
        }
    }
}
