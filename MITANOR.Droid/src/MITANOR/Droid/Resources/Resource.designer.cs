// The app's resource ids, as aapt numbers the files in Resources/.
namespace MITANOR.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int active_marker = 2130837504;
			public const int ic_arrow = 2130837505;
			public const int ic_celblue = 2130837506;
			public const int ic_celgrey = 2130837507;
			public const int ic_favourite = 2130837508;
			public const int ic_favourite_selected = 2130837509;
			public const int ic_hamburger = 2130837510;
			public const int ic_launcher = 2130837511;
			public const int ic_xblue = 2130837512;
			public const int ic_xgrey = 2130837513;
			public const int logo = 2130837514;
			public const int marker = 2130837515;
			public const int transparent_image = 2130837516;
		}

		public partial class Style
		{
			public const int Theme_Newtheme = 2130903040;
		}
	}
}
