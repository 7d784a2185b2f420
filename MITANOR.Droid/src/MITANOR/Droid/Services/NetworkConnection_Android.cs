using Android.Content;
using Android.Net;
using MITANOR.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(MITANOR.Droid.Services.NetworkConnection_Android))]
namespace MITANOR.Droid.Services
{
	/// <summary>
	/// Whether the phone has a network, as the connectivity service last said.
	/// </summary>
	public class NetworkConnection_Android : INetworkConnection
	{
		public bool IsConnected { get; private set; }

		public void CheckNetworkConnection()
		{
			var manager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
			var info = manager.ActiveNetworkInfo;
			IsConnected = info != null && info.IsConnected;
		}
	}
}
