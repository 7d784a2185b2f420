/*
 * Shows the images of one case for one image type through a GalleryViewModel, whose IdCase and
 * ImgType are set right after construction. Selecting an image pushes a ZoomView for the same case
 * and type. The toolbar either opens search or toggles the case's favourite flag in the database,
 * and the icon is kept in step with that flag.
 */
namespace MITANOR.Views
{
	using MITANOR.Controls;
	using MITANOR.Entities;
	using MITANOR.Mvvm;
	using MITANOR.ViewModels;
	using System;
	using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

	public partial class GalleryView : BaseMITANORView
	{	
		public GalleryView (int idCase, string imgType) : base(new GalleryViewModel())
		{
			InitializeComponent ();
			
			(this.ViewModel as GalleryViewModel).IdCase = idCase;
			(this.ViewModel as GalleryViewModel).ImgType = imgType;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			SetFavouriteIcon();
		}

		async void GridView_ItemSelected(object sender, EventArgs<object> e)
		{
			if (CanNavigate())
			{
				// Grid items must be a Tuple<int, byte[]> with the image id first; only that id is
				// passed on to ZoomView.
				int idImage = (e.Value as Tuple<int, byte[]>).Item1;
				await Navigation.PushAsync(new ZoomView((this.ViewModel as GalleryViewModel).IdCase, idImage, (this.ViewModel as GalleryViewModel).ImgType), false);
			}
		}

		async void ToolbarItemClicked(object sender, EventArgs e)
		{
			if (sender == SearchItem)
			{
				if (CanNavigate())
					await Navigation.PushAsync(new SearchView(), false);
			}
			else if (sender == FavouritesItem)
			{
				ChangeFavouriteIcon();
			}
		}

		void SetFavouriteIcon()
		{
			var caseItem = DataBase.Instance.GetCaseItem((this.ViewModel as GalleryViewModel).IdCase);
			// IsFavourite is read as 0 or 1; any other value leaves the icon unchanged.
			if (caseItem.IsFavourite == 0)
				FavouritesItem.Icon = "ic_favourite.png";
			else if (caseItem.IsFavourite == 1)
				FavouritesItem.Icon = "ic_favourite_selected.png";
		}

		void ChangeFavouriteIcon()
		{
			int idCase = (this.ViewModel as GalleryViewModel).IdCase;
			var instance = DataBase.Instance;
			CaseItem caseItem = instance.GetCaseItem(idCase);
			// The stored flag, not the current icon, decides the direction of the toggle. For
			// example, a flag of 0 is set to favourite and the icon becomes the selected one.
			if (caseItem.IsFavourite == 0)
			{
				instance.SetFavouriteCase(idCase);
				FavouritesItem.Icon = "ic_favourite_selected.png";
			}
			else if (caseItem.IsFavourite == 1)
			{
				instance.SetNonFavouriteCase(idCase);
				FavouritesItem.Icon = "ic_favourite.png";
			}
		}
	}
}
