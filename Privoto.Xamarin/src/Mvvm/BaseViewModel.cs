/*
 * Base view model that builds three back-navigation commands when it is constructed and then
 * drives whatever Navigation the owning page assigns. Every navigation member dereferences
 * Navigation, so it must be set before any command runs. Subclasses override the lifecycle hooks
 * and the Can methods, which all allow navigation by default.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Privoto.Xamarin.Mvvm
{
    public abstract class BaseViewModel : IBaseViewModel
    {
        public BaseModel Model { get; set; }

        public INavigation Navigation { get; set; }

        public BaseViewModel()
        {
            InitializeCommands();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that the commands exist before the model is
        /// set.
        /// </summary>
        public BaseViewModel(BaseModel model) : this()
        {
            Model = model;
        }
 
        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        public ICommand NavigateBack { get; set; }

        public ICommand NavigateBackModal { get; set; }

        public ICommand NavigateBackHome { get; set; }

        private void InitializeCommands()
        {
            NavigateBack = new RelayCommand(OnNavigateBack, CanNavigateBack);
            NavigateBackModal = new RelayCommand(OnNavigateBackModal, CanNavigateBackModal);
            NavigateBackHome = new RelayCommand(OnNavigateBackHome, CanNavigateBackHome);
        }

        public async Task NavigateTo(Page page)
        {
            await Navigation.PushAsync(page, false);
            // OnClose runs only after the push has completed, so subclasses can react to leaving
            // the page.
            OnClose();
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void OnNavigateBackHome()
        {
            // Keeps removing index 1 until only the root page remains, for example stack A,B,C
            // becomes A,C and then A.
            while (Navigation.NavigationStack.Count > 1)
            {
                Navigation.RemovePage(Navigation.NavigationStack[1]);
            }
        }

        protected virtual async void OnNavigateBack()
        {
            // Awaits the pop, which ends on the UI thread that runs the command.
            await Navigation.PopAsync();
        }

        protected virtual async void OnNavigateBackModal()
        {
            await Navigation.PopModalAsync();
        }

        protected virtual bool CanNavigateBack()
        {
            return true;
        }

        protected virtual bool CanNavigateBackModal()
        {
            return true;
        }

        protected virtual bool CanNavigateBackHome()
        {
            return true;
        }
    }
}
