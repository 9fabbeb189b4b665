/*
 * Side menu that lists the view model's menu entries and marks the enabled one; picking an entry
 * either logs out or has the root page show that page.
 */
using System;

using Xamarin.Forms;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.ViewModels;
using AlleTia.Tasks.Statics;

namespace AlleTia.Tasks.Pages
{
	public partial class MenuPage : MenuPageXaml
    {
        /// <summary>
        /// Root page that carries out menu choices.
        /// </summary>
        private RootPage m_Root;

        public MenuPage(RootPage root, RootViewModel model)
		{
            m_Root = root;

			InitializeComponent();

            this.BindingContext = model;

            ListViewMenu.ItemsSource = ViewModel.Menu;

            // The entry is preselected before the handler below is attached, so it does not
            // trigger navigation.
            if (ViewModel.GetEnabled().MenuType != MenuType.Exit)
            {
                ListViewMenu.SelectedItem = ViewModel.GetEnabled();
            }
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // A cleared selection gives null, and it is ignored.
                if (ListViewMenu.SelectedItem == null)
                    return;


                HomeMenuItem item = (HomeMenuItem)e.SelectedItem;

				var id = item.MenuType;
				if (id == MenuType.Exit)
				{
					await m_Root.LogoutAsync();
				}
				else
				{
					m_Root.ShowPageAsync(id, false);
				}
			};
        }
	}
}
