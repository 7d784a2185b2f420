/*
 * Search page that takes its behaviour from SearchPage, and its constructor only loads the XAML
 * layout.
 */
using MITANOR.Controls;
using MITANOR.Mvvm;

namespace MITANOR.Views
{
    public partial class SearchView : SearchPage
    {
        public SearchView() : base()
        {
            InitializeComponent();
        }
    }
}
