/*
 * Diagnosis page for one case: the id is stored on DiagnosisViewModel and list selections are
 * handed to the view model's ItemSelected. The toolbar opens search or toggles the case's
 * favourite flag in the database, using the same icon rules as the case page. Unlike the other
 * views here, it sets no action-bar icon.
 */
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MITANOR.Views
{
	public partial class DiagnosisView : BaseMITANORView
    {
        public DiagnosisView(int idCase)
            : base(new DiagnosisViewModel())
        {
            InitializeComponent();

			(ViewModel as DiagnosisViewModel).IdCase = idCase;
        }

		protected override void OnAppearing()
		{
			
			base.OnAppearing();
			SetFavouriteIcon();
		}

		async void ToolbarItemClicked(object sender, EventArgs e)
		{
			// Search is pushed only when CanNavigate allows, but the favourites toggle runs
			// regardless.
			if(sender == SearchItem && CanNavigate())
			{
				await Navigation.PushAsync(new SearchView(), false);
			}
			else if( sender == FavouritesItem){
				ChangeFavouriteIcon();
			}
		}

		async private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return;
			}

			// The selection is cleared only after the view model finishes. Clearing raises this
			// handler again with null, which the early return ignores.
			await (ViewModel as DiagnosisViewModel).ItemSelected(e.SelectedItem);

           ((ListView)sender).SelectedItem = null;
		}

		void SetFavouriteIcon()
		{
			DataBase db = DataBase.Instance;
			// IsFavourite 0 shows the plain icon and 1 the selected one; other values leave it
			// unchanged.
			var caseItem = db.GetCaseItem((ViewModel as DiagnosisViewModel).IdCase);

			/// Marked as favourites
			if (caseItem.IsFavourite == 0) {
				// Set Non-Favourites image
				FavouritesItem.Icon = "ic_favourite.png";
			} else if (caseItem.IsFavourite == 1) {
				//SET Favourites image
				FavouritesItem.Icon = "ic_favourite_selected.png";
			}
		}

		void ChangeFavouriteIcon()
		{
			int idCase = (ViewModel as DiagnosisViewModel).IdCase;
			DataBase db = DataBase.Instance;
			// Reads the current flag, then writes the opposite to the database and sets the
			// matching icon, e.g. 1 becomes 0 with ic_favourite.png.
			var caseItem = db.GetCaseItem(idCase);

			/// Marked as favourites
			if (caseItem.IsFavourite == 0) {
				// Set is Favourite to TRUE
				db.SetFavouriteCase (idCase);
				// Set Favourites image
				FavouritesItem.Icon = "ic_favourite_selected.png";
			} else if (caseItem.IsFavourite == 1) {
				// SET is Favourite to FALSE
				db.SetNonFavouriteCase(idCase);
				// Set Non-Favourites image
				FavouritesItem.Icon = "ic_favourite.png";
			}
		}
	}
}
