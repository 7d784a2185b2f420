/*
 * Shows the history page for one case and keeps the favourite toolbar icon in step with that
 * case's favourite flag in the database. The constructor stores the case id on the view model. On
 * appearing, the page reads that id back, looks up the case and draws the matching icon. The
 * favourites toolbar item flips the stored flag and redraws the icon, while the search item opens
 * the search page.
 */
using MITANOR.Entities;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using Xamarin.Forms;

namespace MITANOR.Views
{
    public partial class HistoryView : BaseMITANORView
    {
        public HistoryView(int idCase) : base(new HistoryViewModel())
        {
            InitializeComponent();
            (ViewModel as HistoryViewModel).IdCase = idCase;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The case is read again on each appearance, so the icon matches the flag stored at
            // that moment.
            SetFavouriteIcon();
        }

        private async void ToolbarItemClicked(object sender, EventArgs e)
        {
            if (sender == SearchItem)
            {
                if (CanNavigate())
                {
                    // The page is pushed only when CanNavigate allows it, and without animation.
                    await Navigation.PushAsync(new SearchView(), false);
                }
            }
            else if (sender == FavouritesItem)
            {
                ChangeFavouriteIcon();
            }
        }
        
        private void SetFavouriteIcon()
        {
            CaseItem caseItem = DataBase.Instance.GetCaseItem((ViewModel as HistoryViewModel).IdCase);
            // Only flag values 0 and 1 are handled, so any other value leaves the current icon
            // unchanged.
            if (caseItem.IsFavourite == 0)
            {
                FavouritesItem.Icon = "ic_favourite.png";
            }
            else if (caseItem.IsFavourite == 1)
            {
                FavouritesItem.Icon = "ic_favourite_selected.png";
            }
        }

        private void ChangeFavouriteIcon()
        {
            int idCase = (ViewModel as HistoryViewModel).IdCase;
            DataBase dataBase = DataBase.Instance;
            CaseItem caseItem = dataBase.GetCaseItem(idCase);
            // A flag of 0 is marked favourite and 1 non-favourite, and the icon is set directly
            // rather than read back from the database.
            if (caseItem.IsFavourite == 0)
            {
                dataBase.SetFavouriteCase(idCase);
                FavouritesItem.Icon = "ic_favourite_selected.png";
            }
            else if (caseItem.IsFavourite == 1)
            {
                dataBase.SetNonFavouriteCase(idCase);
                FavouritesItem.Icon = "ic_favourite.png";
            }
        }
    }
}
