/*
 * About-us page bound to an InfoViewModel over AboutUsModel, which shows the hamburger icon
 * whenever it appears or is navigated back to.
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
	public partial class AboutUsView : BaseMITANORView
    {
        public AboutUsView() : base(new InfoViewModel(new AboutUsModel()))
        {
            InitializeComponent();


			var tapper = new TapGestureRecognizer();
			tapper.Tapped += Tapper_Tapped;
        }

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Recomputed on every size change to keep the web view at 16:9, e.g. a width of 320
			// gives a height of 180.
			webView.HeightRequest = webView.Width * 9 / 16;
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

        private void Tapper_Tapped(object sender, EventArgs e)
        {
            
        }
	}
}
