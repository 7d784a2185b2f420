/*
 * Shows a page of useful links backed by an InfoViewModel over a UsefulLinksModel, where tapping a
 * label hands a fixed web address to Device.OpenUri. The constructor builds the page and then
 * attaches one tap recognizer to six labels. The tap handler picks the address by comparing the
 * sender with each label in turn. The action bar icon is reset to the hamburger both when the page
 * appears and on back navigation.
 */
namespace MITANOR.Views
{
	using MITANOR.Controls;
	using MITANOR.Mvvm;
	using MITANOR.ViewModels;
	using System;
	using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

	public partial class UsefulLinksView : BaseMITANORView
	{	
		public UsefulLinksView () : base(new InfoViewModel(new MITANOR.Models.UsefulLinksModel())) 
		{
			// The labels come from the XAML loaded here, so this must run before the recognizer is
			// attached; otherwise the label fields would still be null.
			InitializeComponent ();

			// One recognizer is shared by six labels, so each sender is matched to its own link.
			var tapper = new TapGestureRecognizer();
			tapper.Tapped += Tapper_Tapped;
			Lbl1.GestureRecognizers.Add(tapper);
			Lbl2.GestureRecognizers.Add(tapper);
			Lbl3.GestureRecognizers.Add(tapper);
			Lbl4.GestureRecognizers.Add(tapper);
			Lbl5.GestureRecognizers.Add(tapper);
			Lbl6.GestureRecognizers.Add(tapper);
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
		/// Labels that are not listed fall through and nothing opens.
		/// </summary>
		void Tapper_Tapped(object sender, EventArgs e)
		{
			if (sender == Lbl1)
			{
				Device.OpenUri(new Uri("https://www.hospital.example/"));
			}
			else if (sender == Lbl2)
			{
				Device.OpenUri(new Uri("https://www.hospital.example/clinical-services/cellular-and-molecular-pathology"));
			}
			else if (sender == Lbl3)
			{
				Device.OpenUri(new Uri("http://www.pathsoc.org/"));
			}
			else if (sender == Lbl4)
			{
				Device.OpenUri(new Uri("http://www.londonsarcoma.org/"));
			}
			else if (sender == Lbl5)
			{
				Device.OpenUri(new Uri("http://www.bssr.org.uk"));
			}
			else if (sender == Lbl6)
			{
				Device.OpenUri(new Uri("http://www.essr.org"));
			}
		}
	}
}
