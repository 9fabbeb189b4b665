/*
 * Loads the view model's data the first time the page appears, not on later appearances.
 */
using System;
using AlleTia.Tasks.Pages.Base;
using AlleTia.Tasks.ViewModels;

namespace AlleTia.Tasks.Pages.Docs
{
    public abstract class DocDetailPageXaml : ModelBoundContentPage<DocDetailViewModel>
    {
        private bool _initialised;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_initialised)
            {
                await ViewModel.LoadData();
                // Set after the await, so a load that throws leaves this false and is retried on
                // the next appearance.
                _initialised = true;
            }
        }
    }
}
