/*
 * Builds the navigation menu and window title for the root page. The constructor asks the global
 * authentication service which of the five section items are enabled and keeps only those in Menu.
 * The exit item is always enabled, so Menu is never empty. GetEnabled then picks the first
 * remaining item as the default page.
 */
namespace AlleTia.Tasks.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Models;
    using Services;
    using Xamarin.Forms;
    using ViewModels.Base;

    /// <summary>
    /// ViewModel для RootPage
    /// </summary>
    public class RootViewModel : BaseViewModel
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public RootViewModel()
        {
            Title = "AlleTia: Задачи v" + Version;
            Icon = "hamburger.png";
            var service = DependencyService.Get<IAuthenticationService>(DependencyFetchTarget.GlobalInstance);
            // Because of this filter, a section the service switches off has no entry at all
            // rather than a disabled one.
            Menu = (new[]
                   {
                       new HomeMenuItem { Title = "Новые", MenuType = MenuType.Idle, IsEnabled = service.IsMenuEnabled(MenuType.Idle), Icon = "sales.png" },
                       new HomeMenuItem { Title = "В работе", MenuType = MenuType.Processing, IsEnabled = service.IsMenuEnabled(MenuType.Processing), Icon = "customers.png" },
                       new HomeMenuItem { Title = "На контроле",MenuType = MenuType.Controlling, IsEnabled = service.IsMenuEnabled(MenuType.Controlling), Icon = "products.png" },
                       new HomeMenuItem { Title = "Согласование", MenuType = MenuType.Approving, IsEnabled = service.IsMenuEnabled(MenuType.Approving), Icon = "about.png" },
                       new HomeMenuItem { Title = "Документы", MenuType = MenuType.Documents, IsEnabled = service.IsMenuEnabled(MenuType.Documents), Icon = "documents.png" },
                       new HomeMenuItem { Title = "Выход", MenuType = MenuType.Exit, IsEnabled = true, Icon = "close.png" }
                   }).Where(item => item.IsEnabled).ToList();
        }
        /// <summary>
        /// версия программы
        /// </summary>
        public string Version
        {
            get
            {
                var version = ThisAssembly.AssemblyFileVersion;
                while (version.EndsWith(".0"))
                    version = version.Substring(0, version.Length - 2);
                return version;
            }
        }
        /// <summary>
        /// Меню
        /// </summary>
        public List<HomeMenuItem> Menu { get; private set; }
        /// <summary>
        /// Получить первый доступный пункт меню
        /// </summary>
        /// <returns></returns>
        public HomeMenuItem GetEnabled()
        {
            // Menu holds only enabled items and always contains the exit item, so this returns the
            // first section the service allowed, or the exit item when it allowed none.
            return Menu.First(item => item.IsEnabled);
        }
    }
}
