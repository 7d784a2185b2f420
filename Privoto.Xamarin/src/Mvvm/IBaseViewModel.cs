/*
 * Lets a page pass navigation and lifecycle events to its view model.
 */
using Xamarin.Forms;

namespace Privoto.Xamarin.Mvvm
{
    public interface IBaseViewModel
    {
        INavigation Navigation { get; set; }

        void OnAppearing();

        void OnDisappearing();
    }
}
