/*
 * Tabbed counterpart that only sets the typed binding context. Reading goes through ViewModel,
 * which gives null when the context is not a TViewModel.
 */
using AlleTia.Tasks.ViewModels.Base;
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages.Base
{
    public abstract class ModelBoundTabbedPage<TViewModel>: TabbedPage where TViewModel: BaseViewModel
    {
        protected TViewModel ViewModel
        {
            get { return base.BindingContext as TViewModel; }
        }

        new public TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;
                OnPropertyChanged("BindingContext");
            }
        }
    }
}
