/*
 * Login screen: binds a new view model, grows the sign-in button to full scale on appearing, and
 * on tap runs login only through the connectivity check, returning to root on success.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using AlleTia.Tasks.Services;
using AlleTia.Tasks.ViewModels;

namespace AlleTia.Tasks.Pages.Login
{
    public partial class LoginPage : LoginPageXaml
    {
	    readonly IAuthenticationService m_AuthenticationService;

		public LoginPage()
		{
			InitializeComponent();

		    BindingContext = new LoginViewModel();

            m_AuthenticationService = DependencyService.Get<IAuthenticationService>();

			SignInButton.Command = new Command(SignInButtonTapped);
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await SignInButton.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
        }

		async Task<bool> Authenticate()
		{
			var success = false;

			try
			{
				success = await m_AuthenticationService.LoginAsync(ViewModel);
			}
			catch (Exception ex)
			{
				await DisplayAlert("Ошибка", ex.Message, "OK");
			}
			finally
			{
				// Cleared in finally, so the login flag resets whether login succeeds, returns
				// false or throws.
				ViewModel.IsPresentingLoginUI = false;
			}

			return success;
		}

		async void SignInButtonTapped()
		{
			await App.ExecuteIfConnected(async () =>
			{
				// Set before authenticating; Authenticate always clears it.
				ViewModel.IsPresentingLoginUI = true;

				if (await Authenticate())
				{
					App.GoToRoot();
				}
			});
		}
	}
}
