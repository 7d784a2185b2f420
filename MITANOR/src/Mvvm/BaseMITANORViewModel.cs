using System.Linq;
using System.Threading.Tasks;
using Privoto.Xamarin.Mvvm;
using Xamarin.Forms;

namespace MITANOR.Mvvm
{
	/// <summary>
	/// A view model that loads its model with UpdateModel on its first appearing, and again on
	/// the next appearing after SetPagesToUpdate marked it.
	/// </summary>
	internal interface IUpdatableViewModel
	{
		bool NeedsUpdate { get; set; }

		Task UpdateModel();
	}

	public abstract class BaseMITANORViewModel : BaseViewModel, IUpdatableViewModel
	{
		public bool NeedsUpdate { get; set; } = true;

		public override async void OnAppearing()
		{
			base.OnAppearing();
			await UpdateIfNeeded(this);
		}

		public virtual Task UpdateModel()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Marks the view models of the pages in the navigation page's stack (and of the tabs of a
		/// tabbed page there) to reload on their next appearing; null touches none.
		/// </summary>
		public static void SetPagesToUpdate(Page page)
		{
			if (page == null)
				return;

			var pages = page.Navigation.NavigationStack.SelectMany(p => p is TabbedPage tabbed ? tabbed.Children.ToList() : new[] { p }.ToList());
			foreach (var view in pages.OfType<BaseView>())
			{
				if (view.ViewModel is IUpdatableViewModel viewModel)
					viewModel.NeedsUpdate = true;
			}
		}

		internal static async Task UpdateIfNeeded(IUpdatableViewModel viewModel)
		{
			if (viewModel.NeedsUpdate)
			{
				viewModel.NeedsUpdate = false;
				await viewModel.UpdateModel();
			}
		}
	}

	public abstract class BaseMITANORViewModel<TModel> : BaseViewModel<TModel>, IUpdatableViewModel
		where TModel : BaseModel, new()
	{
		public bool NeedsUpdate { get; set; } = true;

		public override async void OnAppearing()
		{
			base.OnAppearing();
			await BaseMITANORViewModel.UpdateIfNeeded(this);
		}

		public virtual Task UpdateModel()
		{
			return Task.CompletedTask;
		}
	}
}
