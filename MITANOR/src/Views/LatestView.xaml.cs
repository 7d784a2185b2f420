/*
 * Shows the latest-cases page through an ILatestViewModel resolved from the app container. It
 * resets the action bar icon to the hamburger when the page is shown or returned to. The button
 * opens the case on the model's current page.
 */
namespace MITANOR.Views
{
	using MITANOR.Controls;
	using MITANOR.Mvvm;
	using MITANOR.ViewModels;
	using System;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	public partial class LatestView : BaseMITANORView
	{	
		public LatestView() : base(App.Container.Resolve<MITANOR.Interfaces.ILatestViewModel>())
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_hamburger.png");

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		protected override void OnBackNavigate()
		{
			ChangeActionBarIcon("ic_hamburger.png");

			base.OnBackNavigate();
		}

		async void BtnClicked(object sender, EventArgs e)
		{
			if (CanNavigate())
			{
				// Requires the resolved view model to be a LatestViewModel; the case id comes from
				// whichever page is currently shown.
				int idCase = (this.ViewModel as LatestViewModel).Model.CurrentPage.IdCase;
				await Navigation.PushAsync(new CaseView(idCase), false);
			}
		}
	}
}
