/*
 * Typed view model that creates a new TModel when no model is given.
 */
namespace Privoto.Xamarin.Mvvm
{
    public abstract class BaseViewModel<TModel> : BaseViewModel
        where TModel : BaseModel, new()
    {
        /// <summary>
        /// Hides the base Model, which stays null.
        /// </summary>
        public new TModel Model { get; set; }

        public BaseViewModel()
        {
            Model = new TModel();
        }

        public BaseViewModel(TModel model)
        {
            Model = model;
        }
    }
}
