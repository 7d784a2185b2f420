/*
 * Shows the find-us page through an InfoViewModel over a FindUsModel, and opens the device map app
 * when either address label is tapped. Both labels share one TapGestureRecognizer, so the handler
 * tells them apart by the sender.
 */
namespace MITANOR.Views
{
	using MITANOR.Controls;
	using MITANOR.Mvvm;
	using MITANOR.ViewModels;
	using System;
	using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

	public partial class FindUsView : BaseMITANORView
	{	
		public FindUsView () : base(new InfoViewModel(new MITANOR.Models.FindUsModel()))
		{
			InitializeComponent ();
			
			var tapper = new TapGestureRecognizer();
			tapper.Tapped += Tapper_Tapped;
			Link1.GestureRecognizers.Add(tapper);
			Link2.GestureRecognizers.Add(tapper);
		}
		
		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_hamburger.png");

			base.OnAppearing();
		}

        protected override void OnBackNavigate()
        {
			ChangeActionBarIcon("ic_hamburger.png");

			base.OnBackNavigate();
		}

		/// <summary>
		/// Compares the sender by reference with each label; a tap from any other element does
		/// nothing. The cast matches the InfoViewModel built in the constructor, so it is never
		/// null here.
		/// </summary>
		void Tapper_Tapped(object sender, EventArgs e)
		{
			if (sender == Link1)
			{
				var place = new Place { Name = "", Address = "1 Sample Hill, Exampleton, Sampleshire EX1 2AB", Latitude = 0.0, Longitude = 0.0 };
				(this.ViewModel as InfoViewModel).LaunchMapApp(place);
			}
			else if (sender == Link2)
			{
				var place = new Place { Name = "", Address = "2 Example Street, Sampletown, SA3 4CD", Latitude = 0.0, Longitude = 0.0 };
				(this.ViewModel as InfoViewModel).LaunchMapApp(place);
			}
		}
	}
}
