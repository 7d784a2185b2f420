/*
 * Shows contact details through an InfoViewModel built on a ContactUsModel. One tap recognizer,
 * made in the constructor, sends each label tap to a branch that starts a map, dialer or mail app.
 * Both appearing and back navigation set the hamburger icon before calling the base handler.
 */
using MITANOR.Controls;
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MITANOR.Views
{
	public partial class ContactUsView : BaseMITANORView
    {
        public ContactUsView() : base(new InfoViewModel(new ContactUsModel()))
        {
            InitializeComponent();

			// One recognizer serves all four labels; the handler tells them apart by sender.
			var tapper = new TapGestureRecognizer();
			tapper.Tapped += Tapper_Tapped;
			Address.GestureRecognizers.Add(tapper);
			PhoneNr.GestureRecognizers.Add(tapper);
			Email1.GestureRecognizers.Add(tapper);
			Feedback.GestureRecognizers.Add(tapper);
        }

		protected override void OnAppearing()
		{
			ChangeActionBarIcon("ic_hamburger.png");
			base.OnAppearing();
		}

		/// <summary>
		/// Returning to this page resets the icon as OnAppearing does, since a pushed page may have
		/// changed it.
		/// </summary>
		protected override void OnBackNavigate()
		{
			ChangeActionBarIcon("ic_hamburger.png");
			base.OnBackNavigate();
		}

        private void Tapper_Tapped(object sender, EventArgs e)
        {
			// Each of the four labels given the recognizer in the constructor matches one branch;
			// the two mail branches differ only in the address passed.
			if (sender == Address)
			{

				// Latitude and longitude are 0.0, so the map app has to go by the address text.
				var place = new Place()
				{
					Name = "",
					Address = "1 Example Road, Sampletown AB1 2CD",
					Latitude = 0.0,
					Longitude = 0.0
				};

				(ViewModel as InfoViewModel).LaunchMapApp(place);
			}
			else if (sender == PhoneNr)
			{
				(ViewModel as InfoViewModel).LaunchDialApp("01234567890");
			}
			else if (sender == Email1)
			{
				(ViewModel as InfoViewModel).LaunchMailApp("enquiries@hospital.example");
			}
			else if (sender == Feedback)
			{
				(ViewModel as InfoViewModel).LaunchMailApp("feedback@hospital.example");
			}
        }
	}
}
