using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using MITANOR.Models;
using MITANOR.Controls;
using MITANOR.Entities;

namespace MITANOR.Views
{
	public partial class FavouritesView : BaseMITANORView
	{
		public FavouritesView ()
			: base(new FavouritesViewModel())
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_arrow.png");
			base.OnAppearing ();
		}

		/// <summary>
		/// The model is reloaded before the base handler so cases unmarked in other views disappear
		/// on return.
		/// </summary>
		protected override async void OnBackNavigate()
		{
			ChangeActionBarIcon("ic_arrow.png");
			await (ViewModel as FavouritesViewModel).UpdateModel();
			base.OnBackNavigate ();
		}

		async void ToolbarItemClicked(object sender, EventArgs e)
		{
			if(CanNavigate() && sender == SearchItem){
				await Navigation.PushAsync(new SearchView(), false);
			}
		}

		/// <summary>
		/// The selection is cleared, so the same row can be tapped again; the cleared selection
		/// raises this with null, which opens nothing.
		/// </summary>
		async private void ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return;
			}

			int idCase = (e.SelectedItem as FavouritesCaseCellData).IdCase;
			((ListView)sender).SelectedItem = null;

			await (Navigation.PushAsync(new CaseView(idCase), false));
		}
	}
}
