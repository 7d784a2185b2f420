/*
 * Page base that binds itself to a view model, gives it the page's Navigation and forwards
 * appearing and disappearing to it. CanNavigate gates navigation through the shared tap lock.
 */
using Privoto.Xamarin.Interfaces;
using Xamarin.Forms;

namespace Privoto.Xamarin.Mvvm
{
    public class BaseView : ContentPage, ITapLock
    {
        public TapLockVars TapLockVars { get; set; }

        public IBaseViewModel ViewModel { get; set; }

        public BaseView(IBaseViewModel viewModel)
        {
            // A null view model leaves the page unbound, which is why the forwarding calls below
            // use null checks.
            if (viewModel == null) return;
            ViewModel = viewModel;
            BindingContext = ViewModel;
            ViewModel.Navigation = Navigation;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel?.OnDisappearing();
        }

        public bool CanNavigate()
        {
            return this.AcquireTapLock();
        }
    }
}
