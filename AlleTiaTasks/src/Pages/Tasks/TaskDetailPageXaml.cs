/*
 * Loads the task view model's data the first time the page appears, not on later appearances.
 */
using Xamarin.Forms;
using AlleTia.Tasks.ViewModels;
using AlleTia.Tasks.Models;
using AlleTia.Tasks.Pages.Base;

namespace AlleTia.Tasks.Pages.Tasks
{
    public abstract class TaskDetailPageXaml : ModelBoundContentPage<TaskDetailViewModel>
    {
        bool _initialised;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_initialised)
            {
                await ViewModel.LoadData();
                // Set only after the load finishes, once per page instance.
                _initialised = true;
            }
        }
    }
}
