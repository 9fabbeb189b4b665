/*
 * Base page for document lists bound to a DocsViewModel; its root-navigation load runs the view
 * model's data initialisation. MyDocsPage binds a fresh MyDocsViewModel when it is constructed.
 */
using AlleTia.Tasks.Pages.Base;
using AlleTia.Tasks.ViewModels;
using System;
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages.Docs
{
    public abstract class DocsPageXaml : ModelBoundContentPage<DocsViewModel>, IRootNavigationPage
    {
        protected DocsPageXaml()
        {
        }

        async void IRootNavigationPage.LoadData()
        {
            await ViewModel.InitDataCommand();
        }

    }

    public class MyDocsPage: DocsPage
    {
        public MyDocsPage()
        {
            this.BindingContext = new MyDocsViewModel();
        }
    }
}
