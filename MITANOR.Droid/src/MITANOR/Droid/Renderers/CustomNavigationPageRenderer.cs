using System.ComponentModel;
using Android.App;
using Android.Content;
using MITANOR.Controls;
using MITANOR.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomNavigationPage), typeof(CustomNavigationPageRenderer))]
namespace MITANOR.Droid.Renderers
{
	/// <summary>
	/// Sets the activity's action-bar icon to the drawable that the page's IconPath names, when the
	/// page comes on screen and whenever IconPath changes.
	/// </summary>
	class CustomNavigationPageRenderer : NavigationRenderer
	{
		public CustomNavigationPageRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				UpdateIcon();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == CustomNavigationPage.IconPathProperty.PropertyName)
			{
				UpdateIcon();
			}
		}

		private void UpdateIcon()
		{
			((Activity)Context).ActionBar.SetIcon(ResourceManager.GetDrawableByName(((CustomNavigationPage)Element).IconPath));
		}
	}
}
