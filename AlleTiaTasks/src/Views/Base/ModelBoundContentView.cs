/*
 * Base view with a typed, write-only BindingContext that hides the base property. ViewModel reads
 * the context back and gives null when it is not a TViewModel.
 */
using AlleTia.Tasks.ViewModels.Base;
using Xamarin.Forms;

namespace AlleTia.Tasks.Views.Base
{
    public abstract class ModelBoundContentView<TViewModel> : ContentView where TViewModel : BaseViewModel
    {
        protected TViewModel ViewModel => base.BindingContext as TViewModel;

        public new TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;
                OnPropertyChanged("BindingContext");
            }
        }
    }
}
