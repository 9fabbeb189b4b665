/*
 * Content page typed to one view model. The binding context is stored on the base page and read
 * back with an as-cast, so a context of any other type reads as null.
 */
using AlleTia.Tasks.ViewModels.Base;
using Xamarin.Forms;

namespace AlleTia.Tasks.Pages.Base
{
    public abstract class ModelBoundContentPage<TViewModel>: ContentPage where TViewModel: BaseViewModel
    {

        protected TViewModel ViewModel
        {
            get { return base.BindingContext as TViewModel; }
        }
        public new TViewModel BindingContext
        {
            get { return ViewModel; }
            set
            {
                base.BindingContext = value;
                OnPropertyChanged("BindingContext");
            }
        }

    }
}
