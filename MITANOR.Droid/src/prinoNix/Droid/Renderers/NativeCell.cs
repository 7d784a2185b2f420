using Xamarin.Forms;

namespace prinoNix.Droid.Renderers
{
	sealed partial class NativeCell
	{
		/// <summary>
		/// Lays out the layout's child layouts again, down the whole tree.
		/// </summary>
		void FixChildLayouts(Layout<View> layout)
		{
			foreach (var child in layout.Children)
			{
				var childLayout = child as Layout<View>;
				if (childLayout != null)
				{
					childLayout.ForceLayout();
					FixChildLayouts(childLayout);
				}
			}
		}
	}
}
