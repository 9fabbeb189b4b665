/*
 * Builds the app's main layout, with a MenuPage as master and, as detail, one cached navigation
 * stack per menu entry. The constructor shows the entry the view model reports as enabled, or a
 * logo page when that entry is Exit. A stack is created on its first visit and asked to reload its
 * root data on later visits. Logout empties the cache and disposes the pages on top of the cached
 * stacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages.Docs;
using AlleTia.Tasks.Pages.Splash;
using AlleTia.Tasks.Pages.Tasks;
using AlleTia.Tasks.Statics;
using AlleTia.Tasks.ViewModels;
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages
{
    public class RootPage : MasterDetailPage
    {
        #region Instance Variables

        /// <summary>
        /// Filled lazily by ShowPageAsync and emptied by LogoutAsync.
        /// </summary>
        private Dictionary<MenuType, MenuNavigationPage> m_Pages;

        #endregion

        #region Constructors

        public RootPage()
        {
            m_Pages = new Dictionary<MenuType, MenuNavigationPage>();
            var root = new RootViewModel();

            Master = new MenuPage(this, root);
            BindingContext = root;

            var enabled = root.GetEnabled().MenuType;

            // When Exit is the enabled entry, the detail is a logo page with showBuy set and no
            // task stack is created.
            if (enabled == MenuType.Exit)
            {
                Detail = new LogoPage(showBuy: true);
            }
            else
            {
                this.ShowPageAsync(enabled);
            }
        }

        #endregion

        #region Methods

        public async Task LogoutAsync()
        {
            await App.LogoutAsync();

            // Collects the top page of each cached stack before the cache is cleared, so those
            // pages can still be disposed afterwards.
            var disposable = m_Pages.Values.Select(p => p.CurrentPage).OfType<IDisposable>().ToArray();

            m_Pages.Clear();

            foreach (var disp in disposable)
            {
                disp.Dispose();
            }
        }

        public void ShowPageAsync(MenuType id, bool update = false)
        {
            // A first visit creates and caches the stack without a reload; a later visit sets
            // update to true so the existing root reloads its data.
            if (!m_Pages.ContainsKey(id))
            {
                // Only these five entries get a page; for any other id nothing is added here.
                switch (id)
                {
                    case MenuType.Idle:
                        m_Pages.Add(id, new MenuNavigationPage(new IdleTasksPage()));
                        break;

                    case MenuType.Processing:
                        m_Pages.Add(id, new MenuNavigationPage(new DoingTasksPage()));
                        break;

                    case MenuType.Controlling:
                        m_Pages.Add(id, new MenuNavigationPage(new ControlTasksPage()));
                        break;

                    case MenuType.Approving:
                        m_Pages.Add(id, new MenuNavigationPage(new ApprovingTasksPage()));
                        break;

                    case MenuType.Documents:
                        m_Pages.Add(id, new MenuNavigationPage(new MyDocsPage()));
                        break;
                }
            }
            else
            {
                update = true;
            }

            var page = m_Pages[id];
            if (page == null) return;

            Detail = page;

            // Outside desktop the menu drawer is closed after switching; on desktop it is left as
            // it was.
            if (Device.Idiom != TargetIdiom.Desktop)
            {
                IsPresented = false;
            }

            // True on every repeat visit, and on a first visit only when the caller passes true.
            if (update)
            {
                page.UpdateRootData();
            }

        }

        #endregion
    }
}
