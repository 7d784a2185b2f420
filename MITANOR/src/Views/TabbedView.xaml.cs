/*
 * Hosts the tabbed home page and hides the side menu whenever the selected tab changes. It sets
 * the hamburger icon on its parent navigation page when shown, and the toolbar opens search or
 * favourites.
 */
namespace MITANOR.Views
{
	using MITANOR.Controls;
	using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

	public partial class TabbedView : TabbedPage
	{
		public TabbedView ()
		{
			InitializeComponent ();
		
			CurrentPageChanged += TabbedView_CurrentPageChanged;
		}

		/// <summary>
		/// Requires App.Instance.MainPage to be a RootPage, otherwise the cast gives null and the
		/// assignment throws.
		/// </summary>
		void TabbedView_CurrentPageChanged(object sender, EventArgs e)
		{
			(App.Instance.MainPage as RootPage).IsPresented = false;
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Requires the parent to be a CustomNavigationPage; the icon is set before the base
		/// handler runs.
		/// </summary>
		protected override void OnAppearing()
		{
			(this.Parent as CustomNavigationPage).IconPath = "ic_hamburger.png";

			base.OnAppearing();
		}

		async void ToolbarItemClicked(object sender, EventArgs e)
		{
			if (sender == SearchItem)
			{
				await Navigation.PushAsync(new SearchView(), false);	
			}
			else if (sender == FavouritesItem)
			{
				await Navigation.PushAsync(new FavouritesView(), false);	
			}
		}
	}
}
