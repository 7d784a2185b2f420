/*
 * Patient referral page backed by an InfoViewModel over a ReferPatientModel. It sets the hamburger
 * icon on the enclosing navigation bar whenever it appears or is returned to, and a tap opens an
 * external web address in the device browser.
 */
using MITANOR.Controls;
using MITANOR.Models;
using MITANOR.Mvvm;
using MITANOR.ViewModels;
using System;
using Xamarin.Forms;

namespace MITANOR.Views
{
    public partial class ReferPatientView : BaseMITANORView
    {
        public ReferPatientView() : base(new InfoViewModel(new ReferPatientModel()))
        {
            InitializeComponent();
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

        private void ChangeActionBarIcon(string path)
        {
            // This does nothing when the page's direct parent is not a CustomNavigationPage.
            CustomNavigationPage customNavigationPage = Parent as CustomNavigationPage;
            if (customNavigationPage != null)
            {
                customNavigationPage.IconPath = path;
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            Uri uri = new Uri("http://www.referral-service.example");
            Device.OpenUri(uri);
        }
    }
}
