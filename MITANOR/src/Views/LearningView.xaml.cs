/*
 * Shows one case's learning points as HTML in a web view, with toolbar items for search and for
 * toggling the case's favourite flag. Each time the page appears, the case is read from the
 * database once, and that record drives both the favourite icon and the HTML. Changes to the
 * stored learning points therefore appear on the next appearance.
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

	public partial class LearningView : BaseMITANORView
	{	
		public LearningView (int idCase) : base(new LearningViewModel())
		{
			InitializeComponent ();
			
			(this.ViewModel as LearningViewModel).IdCase = idCase;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			SetFavouriteIcon();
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
			var caseItem = DataBase.Instance.GetCaseItem((this.ViewModel as LearningViewModel).IdCase);
			if (caseItem.IsFavourite == 0)
				FavouritesItem.Icon = "ic_favourite.png";
			else if (caseItem.IsFavourite == 1)
				FavouritesItem.Icon = "ic_favourite_selected.png";

			// Reuses the record just fetched, so the icon and the text come from the same read.
			SetWebViewHtmlSource(caseItem);
		}

		void SetWebViewHtmlSource(CaseItem caseItem)
		{
			// Prepended to the stored HTML. It loads a bundled font from an Android asset URL,
			// sets the body size, and lets long words wrap inside paragraphs.
			var head = "<style type=\"text/css\">@font-face {font-family: MyFont; src: url('file:///android_asset/AlteHaasGroteskRegular.ttf') format('truetype');} body{font-family: MyFont; font-size: 20px;} p{margin-block-end: 0; overflow-wrap: break-word;}</style>";
			
			HtmlWebViewSource htmlSource = new HtmlWebViewSource();
			htmlSource.BindingContext = this;
			htmlSource.Html = head + caseItem.LearningPoints;
			web.Source = htmlSource;
		}

		void ChangeFavouriteIcon()
		{
			int idCase = (this.ViewModel as LearningViewModel).IdCase;
			var instance = DataBase.Instance;
			CaseItem caseItem = instance.GetCaseItem(idCase);
			// The direction comes from the stored flag; values other than 0 or 1 change neither
			// the database nor the icon.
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
