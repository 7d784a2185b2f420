/*
 * Master-detail shell whose menu switches the detail area between navigation pages. Each detail
 * page it leaves is cached, so returning to a menu entry reuses that page and its stack instead of
 * building a new one.
 */
using MITANOR.Controls;
using MITANOR.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MITANOR
{
	public class RootPage : MasterDetailPage
	{
		private Views.MenuPage menuPage;
		private List<Page> pages;

		public RootPage()
		{
			pages = new List<Page>();

			menuPage = new Views.MenuPage();
			menuPage.Menu.ItemSelected += Menu_ItemSelected;
			Master = menuPage;
			Detail = new CustomNavigationPage(new TabbedView())
			{
				IconPath = "ic_hamburger.png",
			};
		}

		void Menu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as Views.MenuItem;

			if (item == null)
				return;

			// Picking the entry already shown skips switching, but still clears the selection and
			// closes the menu.
			if ((Detail as CustomNavigationPage).CurrentPage.GetType() != item.TargetType)
			{
				if (!pages.Contains(Detail))
				{
					pages.Add(Detail);
				}

				// Reuse the cached navigation page whose root is the entry's target
				var page = pages.FirstOrDefault(x => (x as NavigationPage)?.RootPage.GetType() == item.TargetType);
				if (page != null)
				{
					Detail = page;
				}
				else
				{
					// A target type not yet cached is created through its parameterless
					// constructor.
					var newPage = (Page)Activator.CreateInstance(item.TargetType);
					Detail = new CustomNavigationPage(newPage)
					{
						IconPath = "ic_hamburger.png",
					};
				}
			}

			menuPage.Menu.SelectedItem = null;
			IsPresented = false;
		}
	}
}
