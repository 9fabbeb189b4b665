/*
 * Wraps one root page in a navigation stack, colors its bar on Android, and can ask that root to
 * reload its data.
 */
using AlleTia.Tasks.Statics;

using Xamarin.Forms;

namespace AlleTia.Tasks.Pages
{
    public class MenuNavigationPage : NavigationPage
    {
        public MenuNavigationPage(Page root)
            : base(root)
        {
            
            if (Device.RuntimePlatform.Equals(Device.Android, System.StringComparison.CurrentCultureIgnoreCase))
            {
                BarBackgroundColor = Palette._001;
                BarTextColor = Color.White;
            }
        }

        /// <summary>
        /// Does nothing when the root page does not implement IRootNavigationPage.
        /// </summary>
        public void UpdateRootData()
        {
            (RootPage as IRootNavigationPage)?.LoadData();
        }
    }
}
