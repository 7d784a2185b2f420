/*
 * Forwards Android lifecycle events to a view model: OnStart calls OnAppearing after the
 * platform's own start, and OnStop calls OnDisappearing after the platform stop. The generic
 * subclass stores its typed view model in the same base property and creates one with new() when
 * no instance is passed in. ViewModel must be set before the activity starts.
 */
using Android.App;
using Android.OS;
using Android.Content;
using System.ComponentModel;
using Privoto.Xamarin.Mvvm;

namespace Privoto.Xamarin.Android
{
    public abstract class BaseActivity : Activity
    {
        protected IBaseViewModel ViewModel { get; set; }

        public BaseActivity() : base()
        {

        }

        public BaseActivity(IBaseViewModel viewModel) : this()
        {
            ViewModel = viewModel;
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel.OnAppearing();
        }

        protected override void OnStop()
        {
            base.OnStop();
            ViewModel.OnDisappearing();
        }
    }

    public abstract class BaseActivity<VM> : BaseActivity where VM : BaseViewModel, new()
    {
        /// <summary>
        /// The base ViewModel typed as VM: it reads and writes the base property, which OnStart and
        /// OnStop call.
        /// </summary>
        public new VM ViewModel
        {
            get { return (VM)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public BaseActivity() : base()
        {
            ViewModel = new VM();
        }

        /// <summary>
        /// This constructor calls the parameterless base constructor, so it does not run the
        /// generic new VM(); it only stores the given instance.
        /// </summary>
        public BaseActivity(VM viewModel)
        {
            ViewModel = viewModel;
        }
    }
}
