/*
 * Launch page whose constructor builds its XAML layout, then hands the running App object to its
 * view model.
 */
using MITANOR.Mvvm;
using MITANOR.ViewModels;

namespace MITANOR.Views
{
    public partial class LaunchView : BaseMITANORView
    {
        public LaunchView(App app) : base(new LaunchViewModel())
        {
            InitializeComponent();
            (ViewModel as LaunchViewModel).App = app;
        }
    }
}
