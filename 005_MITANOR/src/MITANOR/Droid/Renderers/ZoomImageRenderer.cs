using System.ComponentModel;
using Android.Content;
using MITANOR.Controls;
using MITANOR.Droid.Controls;
using MITANOR.Droid.Renderers;
using MITANOR.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZoomImage), typeof(ZoomImageRenderer))]
namespace MITANOR.Droid.Renderers
{
	/// <summary>
	/// Shows the zoom page's selected image in a ZoomableImageView: its preview, then its full data
	/// when loaded, and its markers; it follows the selected index and the image's changes.
	/// </summary>
	class ZoomImageRenderer : ViewRenderer<ZoomImage, ZoomableImageView>
	{
		private CaseImageItem item;

		public ZoomImageRenderer(Context context) : base(context)
		{
		}

		private CaseImageItem SelectedItem
		{
			get
			{
				var items = Element?.ItemsSource;
				int index = Element?.SelectedIndex ?? -1;
				return items != null && index >= 0 && index < items.Count ? items[index] as CaseImageItem : null;
			}
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ZoomImage> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null && Control == null)
			{
				SetNativeControl(new ZoomableImageView(Context, this));
			}
			Show(SelectedItem);
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if (e.PropertyName == ZoomImage.SelectedIndexProperty.PropertyName || e.PropertyName == ZoomImage.ItemsSourceProperty.PropertyName)
			{
				Show(SelectedItem);
			}
		}

		private async void Show(CaseImageItem next)
		{
			if (next == item)
				return;
			if (item != null)
				item.PropertyChanged -= OnItemPropertyChanged;
			item = next;
			if (item == null)
				return;

			item.PropertyChanged += OnItemPropertyChanged;
			Control.SetMarkersSource(item.MarkersSource);
			Control.SetDrawMarkers(item.DrawMarkers);
			await Control.SetImagePreview(item.ImageDataPreview);
			await Control.SetImage(item.ImageData);
		}

		private async void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var changed = (CaseImageItem)sender;
			switch (e.PropertyName)
			{
				case nameof(CaseImageItem.ImageData):
					await Control.SetImage(changed.ImageData);
					break;
				case nameof(CaseImageItem.ImageDataPreview):
					await Control.SetImagePreview(changed.ImageDataPreview);
					break;
				case nameof(CaseImageItem.DrawMarkers):
					Control.SetDrawMarkers(changed.DrawMarkers);
					break;
				case nameof(CaseImageItem.MarkersSource):
					Control.SetMarkersSource(changed.MarkersSource);
					break;
			}
		}
	}
}
