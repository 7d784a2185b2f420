using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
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
	/// when loaded, and its markers; it follows the selected index and the image's changes. A
	/// horizontal drag that the image can't pan turns to the next or previous image.
	/// </summary>
	class ZoomImageRenderer : ViewRenderer<ZoomImage, ZoomableImageView>
	{
		/// <summary>
		/// How far in dp a finger moves before its drag counts as a swipe.
		/// </summary>
		const int SWIPE_SLOP = 8;

		private CaseImageItem item;
		private float downX;
		private float downY;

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

		/// <summary>
		/// Takes a one-finger horizontal drag from the image when the image can pan no further that
		/// way, never while zooming. An unzoomed image pans neither way, whatever border flags it
		/// kept from its last zoom.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			var action = ev.Action & MotionEventActions.Mask;
			if (action == MotionEventActions.Down)
			{
				downX = ev.GetX();
				downY = ev.GetY();
				return false;
			}

			float dx = ev.GetX() - downX;
			bool atBorder = !Control.IsZoomed || (dx > 0 ? Control.IsTouchingLeftBorder : Control.IsTouchingRightBorder);
			return action == MotionEventActions.Move && ev.PointerCount == 1 && Control.TouchMode != TouchMode.Zooming && atBorder
				&& Math.Abs(dx) > SWIPE_SLOP * Resources.DisplayMetrics.Density && Math.Abs(dx) > Math.Abs(ev.GetY() - downY);
		}

		/// <summary>
		/// The rest of a drag taken from the image: when the finger lifts, a drag to the left shows
		/// the next image and one to the right the previous, staying inside the images.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent ev)
		{
			if ((ev.Action & MotionEventActions.Mask) == MotionEventActions.Up && Element?.ItemsSource != null)
			{
				int index = Element.SelectedIndex + (ev.GetX() < downX ? 1 : -1);
				if (index >= 0 && index < Element.ItemsSource.Count)
				{
					Element.SelectedIndex = index;
				}
			}
			return true;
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
