using System;
using Xamarin.Forms;
using MITANOR;
using MITANOR.Views;
using System.Collections.Generic;

namespace MITANOR.Controls
{
    /// <summary>
    /// Displays the menu items in the Master page
    /// </summary>
    public class MenuItem
    {
        public string Title {
            get;
            set;
        }

        /// <summary>
        /// Type of the page this entry opens, which is kept separate from the shown title.
        /// </summary>
        public Type TargetType {
            get;
            set;
        }
    }

    /// <summary>
    /// Define the View cell design of the items that will be displayed in the ListView.
    /// </summary>
    public class MenuCell : TextCell
    {
        public MenuCell ()
        {
            //Define menu cell
            TextColor = Color.FromHex("FFFFFF");
        }
    }

    /// <summary>
    /// action of item selected in the menu
    /// </summary>
    public class MenuListView : ListView
    {
        public MenuListView()
        {
            // Entries appear in the order they are added, so Home stays first.
            var data = new List<MenuItem>();

            data.Add(new MenuItem
            {
                Title="Home",
                TargetType=typeof(TabbedView)
            });


            data.Add(new MenuItem
            {
                Title="About us",
                TargetType=typeof(AboutUsView)
            });

            data.Add(new MenuItem
            {
                Title="Find us",
                TargetType=typeof(FindUsView)
            });

            data.Add(new MenuItem
            {
                Title="Contact us",
                TargetType=typeof(ContactUsView)
            });

            data.Add(new MenuItem
            {
                Title="How to refer a patient",
                TargetType=typeof(ReferPatientView)
            });

             ItemsSource = data;
             VerticalOptions = LayoutOptions.Start;
             HorizontalOptions = LayoutOptions.Start;

            // Transparent so the page's blue background shows behind the white MenuCell text; an
            // opaque colour here would hide it.
            BackgroundColor=Color.Transparent;

            SeparatorVisibility = SeparatorVisibility.None;

             //Define template for displaying each item
             var cell = new DataTemplate(typeof(MenuCell));
             // "Title" must match the MenuItem property name exactly, because a mismatched path
             // leaves every row blank without an error.
             cell.SetBinding(TextCell.TextProperty, "Title");
             ItemTemplate = cell;
        }
    }



    /// <summary>
    /// Acciones del menu
    /// </summary>
	public class MenuPage : ContentPage
	{
        /// <summary>
        /// List of items in the manu
        /// </summary>
        /// <value>The menu.</value>
        public ListView Menu { get; set; }


		public MenuPage ()
		{
            BackgroundColor = Color.FromHex("037AFF");
			Icon = "transparent_image.png";
            Title = "menu"; //The Title property must be set.			

            Menu = new MenuListView();

            var content = new StackLayout
            {
                BackgroundColor =Color.Transparent, Spacing =0,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				Children = {
                    Menu
				}
			};

            var footer=new StackLayout
            {                    
                Padding=new Thickness(20,0,0,0),
                BackgroundColor =Color.Transparent, Spacing =0,
				VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
				Children = {
                    new Image
                    {
                        // The string is taken as a file name, so logo.png has to be present in
                        // each platform project.
                        Source ="logo.png",
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                    }
				}
            };
             

            // The footer is added after the list, so the logo sits below the menu entries.
            content.Children.Add(footer);
            	
			Content = content;
		}
	}
}
