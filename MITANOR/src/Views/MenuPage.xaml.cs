/*
 * Builds the side menu as a fixed list of titles paired with page types and binds it to the list
 * view. The Menu property exposes that list view so the owning page can handle selections. Entries
 * appear in the order they are added here.
 */
namespace MITANOR.Views
{
	using MITANOR.Entities;
	using MITANOR.Mvvm;
	using System.Collections.Generic;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class MenuPage : ContentPage
	{	
		public ListView Menu { get { return MenuListView; } }

		readonly List<MenuItem> data;

		public MenuPage()
		{
			InitializeComponent();

			data = new List<MenuItem>();
			data.Add(new MenuItem { Title = "Home", TargetType = typeof(TabbedView) });
			data.Add(new MenuItem { Title = "About us", TargetType = typeof(AboutUsView) });
			data.Add(new MenuItem { Title = "Find us", TargetType = typeof(FindUsView) });
			data.Add(new MenuItem { Title = "Contact us", TargetType = typeof(ContactUsView) });
			data.Add(new MenuItem { Title = "How to refer a patient", TargetType = typeof(ReferPatientView) });
			data.Add(new MenuItem { Title = "Useful links", TargetType = typeof(UsefulLinksView) });
			MenuListView.ItemsSource = data;
		}
	}
}
