/*
 * Abstract model base that adds nothing to BindableBase beyond a protected constructor.
 */
namespace Privoto.Xamarin.Mvvm
{
    public abstract class BaseModel : BindableBase
    {
        protected BaseModel()
        {
        }
    }
}
