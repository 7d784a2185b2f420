using System.Linq;
using MITANOR.Controls;
using Privoto.Xamarin.Mvvm;

namespace MITANOR.Mvvm
{
	/// <summary>
	/// Base of the app's pages: sets the action-bar icon of the navigation page that holds it, and
	/// tells the page when the user comes back to it after a page pushed over it was popped.
	/// </summary>
	public class BaseMITANORView : BaseView
	{
		private bool covered;

		public BaseMITANORView(IBaseViewModel viewModel) : base(viewModel)
		{
		}

		protected void ChangeActionBarIcon(string path)
		{
			CustomNavigationPage customNavigationPage = Parent as CustomNavigationPage;
			// Outside a CustomNavigationPage the icon is left as it is.
			if (customNavigationPage != null)
			{
				customNavigationPage.IconPath = path;
			}
		}

		protected virtual void OnBackNavigate()
		{
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (covered)
			{
				covered = false;
				OnBackNavigate();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Still in the stack but no longer on top: a page was pushed over this one.
			var stack = Navigation.NavigationStack;
			covered = stack.Contains(this) && stack.Last() != this;
		}
	}
}
