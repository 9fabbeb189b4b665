/*
 * Declares an abstract login page built on ModelBoundContentPage with LoginViewModel as the type
 * argument.
 */
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages.Login
{
    public abstract class LoginPageXaml : Base.ModelBoundContentPage<ViewModels.LoginViewModel>
    {
        /// <summary>
        /// Protected and empty, so only subclasses can create this page.
        /// </summary>
        protected LoginPageXaml()
        {
        }
    }
}
