/*
 * Opens the device's map, dialer or mail app from the info screen by building a URI for the
 * current platform and passing it to Device.OpenUri. Place holds the name, address and coordinates
 * that a map link is built from.
 */
using System;
using Privoto.Xamarin.Mvvm;
using MITANOR.Models;
using Xamarin.Forms;
using MITANOR.Mvvm;

namespace MITANOR.ViewModels
{
    public class Place
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public Uri Icon { get; set; }
    }

    class InfoViewModel : BaseMITANORViewModel
    {
        /// <summary>
        /// Uses the model supplied by the caller instead of creating a typed one.
        /// </summary>
        public InfoViewModel(BaseModel model)
        {
            Model = model;
        }

        public void LaunchMapApp(Place place)
        {
            // An ampersand in the name would start a new query parameter in the map URIs, so it is
            // spelled out.
            var name = place.Name.Replace("&", "and");
            // Coordinates as latitude,longitude; iOS and UWP always use them, Android only when
            // the escaped address is blank.
            var latLon = $"{place.Latitude},{place.Longitude}";
            var encodedAddress = Uri.EscapeUriString(place.Address);
            var uri = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    uri = $"http://maps.apple.com/maps?q={name.Replace(' ', '+')}&sll={latLon}";
                    break;
                case Device.Android:
                    // The Android geo URI searches for the address, or for the coordinates if
                    // there is no address, with the place name in parentheses as the label.
                    uri = String.Format("geo:0,0?q={0}({1})",
                            String.IsNullOrWhiteSpace(encodedAddress) ? latLon : encodedAddress,
                            name);
                    break;
                case Device.UWP:
                    uri = $"bingmaps:?cp={latLon}&q={name}";
                    break;
            }
            Device.OpenUri(new Uri(uri));
        }

        public void LaunchDialApp(string nr)
        {
            var uri = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    uri = string.Format("");
                    break;
                case Device.Android:
                    // Android gets a tel: URI with the number exactly as given.
                    uri = string.Format("tel:{0}", nr);
                    break;
                case Device.UWP:
                    uri = string.Format("");
                    break;
            }
            Device.OpenUri(new Uri(uri));
        }

        public void LaunchMailApp(string mail)
        {
            var uri = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    uri = string.Format("");
                    break;
                case Device.Android:
                    // Android gets a mailto: URI with the address exactly as given.
                    uri = string.Format("mailto:{0}", mail);
                    break;
                case Device.UWP:
                    uri = string.Format("");
                    break;
            }
            Device.OpenUri(new Uri(uri));
        }
    }
}
