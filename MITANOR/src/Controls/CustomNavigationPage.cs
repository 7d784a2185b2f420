using Xamarin.Forms;

namespace MITANOR.Controls
{
	/// <summary>
	/// A navigation page whose action bar shows the icon named by IconPath.
	/// </summary>
	public class CustomNavigationPage : NavigationPage
	{
		public CustomNavigationPage(Page root) : base(root)
		{
		}

		public static readonly BindableProperty IconPathProperty =
			BindableProperty.Create(nameof(IconPath), typeof(string), typeof(CustomNavigationPage));

		public string IconPath
		{
			get { return (string)GetValue(IconPathProperty); }
			set { SetValue(IconPathProperty, value); }
		}
	}
}
