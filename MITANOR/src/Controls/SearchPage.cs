using MITANOR.Entities;
using MITANOR.Interfaces;
using MITANOR.Mvvm;
using Xamarin.Forms;

namespace MITANOR.Controls
{
	/// <summary>
	/// The search page: a search bar over the stored cases whose title or tags hold the text;
	/// choosing one opens it.
	/// </summary>
	public class SearchPage : BaseMITANORView
	{
		private readonly ListView results;

		public SearchPage() : base(App.Container.Resolve<ISearchViewModel>())
		{
			var searchBar = new SearchBar { Placeholder = "Search cases and tags" };
			searchBar.TextChanged += (sender, e) => results.ItemsSource = SearchViewModel.Search(e.NewTextValue ?? "");

			results = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
			results.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(CaseItem.Title));
			results.ItemSelected += async (sender, e) =>
			{
				if (e.SelectedItem is CaseItem caseItem && CanNavigate())
				{
					results.SelectedItem = null;
					await SearchViewModel.OpenCase(caseItem.IdCase);
				}
			};

			Content = new StackLayout { Children = { searchBar, results } };
		}

		private ISearchViewModel SearchViewModel => (ISearchViewModel)ViewModel;

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_arrow.png");
			base.OnAppearing();
		}
	}
}
