/*
 * Case detail page that stores the case id on its CaseViewModel and pushes every page without
 * animation. The content buttons and the image tap open the zoom, history, gallery, diagnosis and
 * learning pages once CanNavigate allows. The toolbar opens search or toggles the case's favourite
 * flag in the database. The favourites icon is read from the database each time the page appears
 * and is rewritten on each toggle.
 */
using MITANOR.DAOs;
using MITANOR.Entities;
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MITANOR.Views
{
	public partial class CaseView : BaseMITANORView
    {
        public CaseView(int idCase)
            : base(new CaseViewModel())
        {
            InitializeComponent();

			(ViewModel as CaseViewModel).IdCase = idCase;
        }

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_arrow.png");
			base.OnAppearing();
			SetFavouriteIcon();
		}

		protected override void OnBackNavigate()
		{
			ChangeActionBarIcon("ic_arrow.png");
			base.OnBackNavigate ();
		}


		/// <summary>
		/// Opens ZoomView on the case's images at the carousel's current image.
		/// </summary>
		private async void Tapped (object sender, EventArgs e)
		{
			if(CanNavigate())
			{
				// Push ZoomView
				int idImage = (ViewModel as CaseViewModel).Model.CurrentPage.IdImage;
				// The zoom opens at the image of the carousel page now shown, passing
				// ImageType.All rather than a single category.
				await Navigation.PushAsync(new ZoomView((ViewModel as CaseViewModel).IdCase,idImage,ImageType.All), false);
			}
		}

        async private void Button_Clicked(object sender, EventArgs e)
        {
			if(CanNavigate())
			{
				int idCase = (ViewModel as CaseViewModel).IdCase;

				// The sender is compared with each named button. Radiology and pathology share
				// GalleryView and are told apart only by ImageType.
				if (sender == HistoryButton)
				{
					await (Navigation.PushAsync(new HistoryView(idCase), false));
				}
				else if (sender == RadiologyButton)
				{
					await (Navigation.PushAsync(new GalleryView(idCase, ImageType.Radiology), false));
				}
				else if (sender == PathologyButton)
				{
					await (Navigation.PushAsync(new GalleryView(idCase, ImageType.Pathology), false));
				}
				else if (sender == DiagnosisButton)
				{
					await (Navigation.PushAsync(new DiagnosisView(idCase), false));
				}
				else if (sender == LearningButton)
				{
					await (Navigation.PushAsync(new LearningView(idCase), false));
				}
			}
        }

		async void ToolbarItemClicked(object sender, EventArgs e)
		{
			if (sender == SearchItem) {
				await Navigation.PushAsync(new SearchView(), false);
			}
			else if( sender == FavouritesItem){
				ChangeFavouriteIcon();
			}
		}

		void SetFavouriteIcon()
		{
			DataBase db = DataBase.Instance;
			// IsFavourite is stored as 0 or 1; any other value leaves the icon as it was.
			var caseItem = db.GetCaseItem((ViewModel as CaseViewModel).IdCase);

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
			int idCase = (ViewModel as CaseViewModel).IdCase;
			DataBase db = DataBase.Instance;
			// The database flag and the icon flip together: 0 becomes 1 with the selected icon,
			// and 1 becomes 0 with the plain icon.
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
